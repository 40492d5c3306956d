// Stand-in for the Unity engine: assets and plain components (textures, materials, sound, colliders, renderers,
// the touch keyboard). Nothing is drawn or played: they keep their state. A texture is blank, of the size its image has.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, DXT1 = 10, BGRA32 = 14 }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Every name gives a new shader here, while Unity's Shader.Find gives null for a shader it
		/// does not have.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The format and mipmap flag are ignored here, while Unity creates the texture with them.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {}

		/// <summary>
		/// Does nothing here, while in Unity it uploads the texture's changed pixels to the
		/// graphics card.
		/// </summary>
		public void Apply() {}

		// Takes the image's size from a PNG or JPEG header; the pixels are not kept.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
				if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
			return false;
		}

		// A blank (transparent) PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
				z.Write(new byte[(width * 4 + 1) * height], 0, (width * 4 + 1) * height);
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BigEndian(byte[] data, int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		static void WriteBigEndian(byte[] data, int at, int value)
		{
			for (int i = 0; i < 4; i++)
				data[at + i] = (byte)(value >> (24 - 8 * i));
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteBigEndian(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteBigEndian(chunk, data.Length + 8, (int)~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool loop;
		public float volume = 1f;
		public float time;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) {}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	// The device's keyboard: it stays open until Type puts the user's text in and closes it as done.
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard open;
		public string text;
		public bool done;
		public bool wasCanceled;
		public bool active { get { return open == this; } set { if (!value && open == this) open = null; } }
		public static TouchScreenKeyboard Open(string text) { return open = new TouchScreenKeyboard { text = text }; }

		// Not Unity's: the user types text on the open keyboard and is done. False when none is open.
		public static bool Type(string text)
		{
			if (open == null)
				return false;
			open.text = text;
			open.done = true;
			open = null;
			return true;
		}
	}
}

namespace UnityEditor
{
	// Stand-in for the Unity editor's namespace, which the editor tool imports and uses nothing of.
	public static class EditorApplication {}
}
