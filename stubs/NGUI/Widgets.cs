// Stand-in for NGUI, written from the game's calls: the widgets (UIWidget, UISprite, UILabel, UITexture), UIPanel and UIFont.
// Nothing is drawn: they keep their state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	int mDepth;
	Material mMaterial;
	Texture mTexture;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public Texture mainTexture
	{
		get { return mMaterial != null && mMaterial.mainTexture != null ? mMaterial.mainTexture : mTexture; }
		set
		{
			mTexture = value;
			if (mMaterial != null)
				mMaterial.mainTexture = value;
		}
	}

	public void MakePixelPerfect() {}
}

public class UISprite : UIWidget
{
	string mSpriteName = "";
	float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	string mText = "";
	int mLineWidth;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

	// The printed size in units of the font size: about half a unit a character, one a line.
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

public class UITexture : UIWidget
{
	Shader mShader;

	public Shader shader
	{
		get { return material != null ? material.shader : mShader; }
		set
		{
			mShader = value;
			if (material != null)
				material.shader = value;
		}
	}
}

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	Vector4 mClipRange;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
}

public class UIFont : MonoBehaviour
{
	public int dynamicFontSize = 16;
	public float pixelSize = 1f;
}
