// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf
{
	// Reads AMF0 envelopes. AMF3 values come back as null, bool, int, double, string, DateTime (UTC),
	// byte[] (ByteArray), string (XML), Amf3Array and Amf3Object.
	public class AmfParser
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private class Traits
		{
			public string ClassName;
			public bool Externalizable;
			public bool Dynamic;
			public string[] Names;
		}

		private Stream _stream;
		private List<string> _strings = new List<string>();
		private List<object> _objects = new List<object>();
		private List<Traits> _traits = new List<Traits>();

		public AmfParser(Stream stream)
		{
			_stream = stream;
		}

		public byte ReadByte()
		{
			int value = _stream.ReadByte();
			if (value < 0)
				throw new EndOfStreamException("AMF data ended early");
			return (byte)value;
		}

		public short ReadInt16()
		{
			return (short)((ReadByte() << 8) | ReadByte());
		}

		public uint ReadUInt32()
		{
			uint value = 0;
			for (int i = 0; i < 4; i++)
				value = (value << 8) | ReadByte();
			return value;
		}

		public double ReadDouble()
		{
			long bits = 0;
			for (int i = 0; i < 8; i++)
				bits = (bits << 8) | ReadByte();
			return BitConverter.Int64BitsToDouble(bits);
		}

		public byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[count];
			int done = 0;
			while (done < count)
			{
				int read = _stream.Read(bytes, done, count - done);
				if (read <= 0)
					throw new EndOfStreamException("AMF data ended early");
				done += read;
			}
			return bytes;
		}

		public string ReadUtf()
		{
			return Encoding.UTF8.GetString(ReadBytes((ushort)ReadInt16()));
		}

		// Header or body value: by its length when known, so the whole value is always consumed.
		// Reference tables start fresh for each one.
		public object ReadAmf0Value(uint length)
		{
			if (length == 0 || length == 0xFFFFFFFF)
			{
				_strings.Clear();
				_objects.Clear();
				_traits.Clear();
				return ReadAmf0Value();
			}
			if (length > int.MaxValue)
				throw new InvalidDataException("AMF value length too large");
			return new AmfParser(new MemoryStream(ReadBytes((int)length))).ReadAmf0Value();
		}

		// AMF0 strict arrays come back as an Amf3Array with only dense entries.
		public object ReadAmf0Value()
		{
			byte marker = ReadByte();
			// Only these AMF0 types are read in this stub; anonymous and typed objects, ECMA
			// arrays, dates, references and the other types that the AMF0 format defines throw
			// NotSupportedException instead of being decoded.
			switch (marker)
			{
				case 0x00:
					return ReadDouble();
				case 0x01:
					return ReadByte() != 0;
				case 0x02:
					return ReadUtf();
				case 0x05:
				case 0x06:
					return null;
				case 0x0A:
					Amf3Array array = new Amf3Array();
					uint count = ReadUInt32();
					for (uint i = 0; i < count; i++)
						array.DenseArray.Add(ReadAmf0Value());
					return array;
				case 0x11:
					return ReadAmf3Value();
			}
			throw new NotSupportedException("AMF0 marker 0x" + marker.ToString("X2") + " not supported");
		}

		public object ReadAmf3Value()
		{
			byte marker = ReadByte();
			// AMF3 vectors and dictionaries, which the format defines with markers above 0x0C,
			// throw NotSupportedException here instead of being decoded.
			switch (marker)
			{
				case 0x00:
				case 0x01:
					return null;
				case 0x02:
					return false;
				case 0x03:
					return true;
				case 0x04:
					int number = ReadU29();
					return (number & 0x10000000) != 0 ? number - 0x20000000 : number;
				case 0x05:
					return ReadDouble();
				case 0x06:
					return ReadString();
				case 0x07:
				case 0x08:
				case 0x09:
				case 0x0A:
				case 0x0B:
				case 0x0C:
					return ReadReferenced(marker);
			}
			throw new NotSupportedException("AMF3 marker 0x" + marker.ToString("X2") + " not supported");
		}

		private object ReadReferenced(byte marker)
		{
			int header = ReadU29();
			if ((header & 1) == 0)
			{
				int index = header >> 1;
				if (index >= _objects.Count)
					throw new InvalidDataException("AMF3 object reference out of range");
				return _objects[index];
			}
			header >>= 1;
			object value;
			switch (marker)
			{
				case 0x08:
					value = Epoch.AddMilliseconds(ReadDouble());
					break;
				case 0x09:
					return ReadArray(header);
				case 0x0A:
					return ReadObject(header);
				case 0x0C:
					value = ReadBytes(header);
					break;
				default:
					value = Encoding.UTF8.GetString(ReadBytes(header));
					break;
			}
			_objects.Add(value);
			return value;
		}

		private Amf3Array ReadArray(int denseCount)
		{
			Amf3Array array = new Amf3Array();
			_objects.Add(array);
			for (string key = ReadString(); key.Length > 0; key = ReadString())
				array.AssociativeArray[key] = ReadAmf3Value();
			for (int i = 0; i < denseCount; i++)
				array.DenseArray.Add(ReadAmf3Value());
			return array;
		}

		// header is the U29O value without its inline-object bit.
		private Amf3Object ReadObject(int header)
		{
			Traits traits;
			if ((header & 1) == 0)
			{
				int index = header >> 1;
				if (index >= _traits.Count)
					throw new InvalidDataException("AMF3 traits reference out of range");
				traits = _traits[index];
			}
			else
			{
				traits = new Traits();
				traits.Externalizable = (header & 2) != 0;
				traits.Dynamic = (header & 4) != 0;
				traits.Names = new string[header >> 3];
				traits.ClassName = ReadString();
				for (int i = 0; i < traits.Names.Length; i++)
					traits.Names[i] = ReadString();
				_traits.Add(traits);
			}
			// This stub throws on externalizable objects, even though the format allows them,
			// because only the class's own reader can decode their body.
			if (traits.Externalizable)
				throw new NotSupportedException("AMF3 externalizable class " + traits.ClassName + " not supported");

			Amf3Object obj = new Amf3Object();
			_objects.Add(obj);
			foreach (string name in traits.Names)
				obj[name] = ReadAmf3Value();
			if (traits.Dynamic)
			{
				for (string key = ReadString(); key.Length > 0; key = ReadString())
					obj[key] = ReadAmf3Value();
			}
			return obj;
		}

		private string ReadString()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
			{
				int index = header >> 1;
				if (index >= _strings.Count)
					throw new InvalidDataException("AMF3 string reference out of range");
				return _strings[index];
			}
			int length = header >> 1;
			if (length == 0)
				return string.Empty;
			string value = Encoding.UTF8.GetString(ReadBytes(length));
			_strings.Add(value);
			return value;
		}

		private int ReadU29()
		{
			int value = 0;
			for (int i = 0; i < 3; i++)
			{
				byte b = ReadByte();
				value = (value << 7) | (b & 0x7F);
				if ((b & 0x80) == 0)
					return value;
			}
			return (value << 8) | ReadByte();
		}
	}
}
