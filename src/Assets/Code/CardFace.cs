/*
 * Draws a playing card face on NGUI sprites, using a face string and a suit index from 0 to 3.
 * SetFace stores the face and picks a random suit. It then calls ApplyColor, which picks sprite
 * names (black or red variants, or a joker layout) and lays out the corner symbols. The other
 * methods change the same sprites afterwards: they dim or tint them, switch the wild and uncovered
 * overlays, fade the card, add a wood overlay, and assign draw depths. ApplyColor reads _my_face,
 * so a face must be set before a suit is applied.
 */
using UnityEngine;

public class CardFace : MonoBehaviour
{
	
	public UISprite num_front_bg;
	
	public UISprite face_num_big;
	
	public UISprite face_num_small_left;
	
	public UISprite face_num_small_right;
	
	public UISprite color_right;
	
	public UISprite color_left;
	
	public UISprite wild;
	
	public UISprite uncovered_pf;
	
	public GameObject card_wood_pf;
	
	[HideInInspector]
	public CardWood cardWood;
	
	[HideInInspector]
	public Card card;
	
	public int min_depth;
	
	public int max_depth;
	
	
	private string _my_face;
	private int _my_color;
	
	// Enabled Face control by calling the method below
	private bool is_enabled = true;
	
	
	private UISprite jo_head;
	
	private bool is_red;
	
	
	public void SetFace(string face)
	{
		NGUITools.SetActive(wild.gameObject, false);
		NGUITools.SetActive(uncovered_pf.gameObject, false);
		_my_face = face;
		string[] color_names = {"color_pik", "color_trefl", "color_karo", "color_kier"};
		// Range over 0 to 3.99 floored gives each suit index 0, 1, 2 or 3.
		int my_color = Mathf.FloorToInt(UnityEngine.Random.Range(0.0f, 3.99f));
		ApplyColor(my_color);
	}
	
	public void ActivateFace()
	{
		is_enabled = true;
		
		// Only red faces change alpha here, because is_red is set only in the red branch of
		// ApplyColor.
		if(is_red)
		{
			color_right.alpha = 1.0f;
			color_left.alpha = 1.0f;
			face_num_small_right.alpha = 1.0f;
			face_num_small_left.alpha = 1.0f;
			face_num_big.alpha = 1.0f;
			wild.alpha = 1.0f;
			num_front_bg.alpha = 1.0f;
		}
	}
	
	public void DeactivateFace()
	{
		is_enabled = false;

		if(is_red)
		{
			// 0.7 matches the grey level DimMe uses for tinting.
			float dim_value = 0.7f;
			color_right.alpha = dim_value;
			color_left.alpha= dim_value;
			face_num_small_right.alpha = dim_value;
			face_num_small_left.alpha = dim_value;
			face_num_big.alpha = dim_value;
			wild.alpha = dim_value;
			num_front_bg.alpha = dim_value;
		}
	}
	
	
	public void ApplyColor(int color)
	{
		_my_color = color;
		string[] color_names = {"color_pik", "color_trefl", "color_karo", "color_kier"};

		if(color_right != null && color_left != null)
		{
			color_right.spriteName = color_names[_my_color];
			color_left.spriteName = color_names[_my_color];
			
			color_right.MakePixelPerfect();
			color_left.MakePixelPerfect();
		}
		
		if(face_num_big != null)
		{
			// Indices 0 and 1 use black sprites, 2 and 3 red ones; a joker takes this branch
			// whatever its suit.
			if(_my_color == 0 || _my_color == 1 || _my_face == "JO")	// BLACK for PIK and TREFL
			{
				face_num_big.spriteName = _my_face;
				if(_my_face != "JO")
				{
					face_num_small_right.spriteName = _my_face+"_small";
					face_num_small_left.spriteName = _my_face+"_small";
					// The number background is hidden for black faces unless the wild overlay is
					// showing.
					if(!wild.gameObject.activeInHierarchy)
						num_front_bg.enabled = false;
				}
				else
				{
					color_right.enabled = false;
					color_left.enabled = false;
					face_num_small_right.enabled = false;
					face_num_small_left.enabled = false;
					
					// The joker head is cloned from the small left number only once, so the
					// position offsets below are applied a single time; with dialogsMulty 2 the
					// head sits at y 44 and the big number and background move down 20.
					if(jo_head == null)
					{
						GameObject jo_head_go = NGUITools.AddChild(gameObject, face_num_small_left.gameObject);
						jo_head = jo_head_go.GetComponent<UISprite>();
						jo_head.spriteName = "jo_head";
						jo_head.depth = face_num_small_left.depth;
						jo_head.enabled = true;
						jo_head.MakePixelPerfect();
						jo_head.transform.localPosition = new Vector3(0, 22, 0) * AppConfig.Instance.dialogsMulty;
						face_num_big.transform.localPosition += new Vector3(0, -10, 0) * AppConfig.Instance.dialogsMulty;
						num_front_bg.transform.localPosition += new Vector3(0, -10, 0) * AppConfig.Instance.dialogsMulty;
					}
					
					num_front_bg.enabled = true;
					num_front_bg.MakePixelPerfect();
				}
			}
			else	// RED for KARO and KIER
			{
				is_red = true;
				face_num_big.spriteName = _my_face+"_red";
				face_num_small_right.spriteName = _my_face+"_red_small";
				face_num_small_left.spriteName = _my_face+"_red_small";
			}
			
			face_num_big.MakePixelPerfect();
			
			
			face_num_small_right.MakePixelPerfect();
			face_num_small_left.MakePixelPerfect();
		}
		
		// With dialogsMulty 1 the offsets are (24, 43): color_right goes top-right, color_left
		// bottom-left, small right number bottom-right, small left number top-left.
		float x_off = 24 * AppConfig.Instance.dialogsMulty;
		float y_off = 43 * AppConfig.Instance.dialogsMulty;
		
		color_right.transform.localPosition = new Vector3(x_off, y_off, 0);
		color_left.transform.localPosition = new Vector3(-x_off, -y_off, 0);
		
		face_num_small_right.transform.localPosition = new Vector3(x_off, -y_off, 0);
		face_num_small_left.transform.localPosition = new Vector3(-x_off, y_off, 0);

	}
	
	public void FadeAway(float delay)
	{
		// Reuses a TweenAlpha already on the card to fade it to 0 over one second after the delay;
		// without one, the finish handler runs at once.
		TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
		if(tween != null)
		{
			tween.duration = 1.0f;
			tween.delay = delay;
			tween.to = 0;
			tween.onFinished += OnAlphaFinished;
			tween.enabled = true;
		}
		else
			OnAlphaFinished(null);
	}
	
	public void TurnWood(int pieces)
	{
		if(cardWood == null)
		{
			// The wood overlay is created once, as a sibling under the card's parent.
			GameObject cardWood_go = NGUITools.AddChild(transform.parent.gameObject, card_wood_pf);
			cardWood = cardWood_go.GetComponent<CardWood>();
		}
		
		// pieces must not exceed the length of cardWood.woods; the first pieces entries are shown.
		for(int idx = 0; idx < pieces; idx++)
		{
			cardWood.woods[idx].enabled = true;
		}
	}
	
	
	private void OnAlphaFinished(UITweener tween)
	{
		
	}
	
	public void WildMode(bool b)
	{
		// Suit 3 is applied first, so the red sprites are set before the wild overlay and
		// background are switched.
		ApplyColor(3);
		
		NGUITools.SetActive(wild.gameObject, b);
		
		num_front_bg.enabled = b;
		
		if(b)
		{
			num_front_bg.MakePixelPerfect();
		}

		face_num_big.enabled = !b;
	}
	
	/// <summary>
	/// Uncovers part of card.
	/// </summary>
	public void UncoverPartOfCard(bool b)
	{
		NGUITools.SetActive(uncovered_pf.gameObject, b);
	}
	
	public void DimMe(bool b)
	{
		Debug.Log("[DimMe] b = " + b);
		if(b)
		{
			Color c = new Color(0.7f, 0.7f, 0.7f, 1.0f);
			// A 0.01 second tween sets the tint almost at once, on the root and on each sprite
			// separately.
			TweenColor tween = TweenColor.Begin(gameObject, 0.01f, c);
			tween = TweenColor.Begin(face_num_big.gameObject, 0.01f, c);
			tween = TweenColor.Begin(color_right.gameObject, 0.01f, c);
			tween = TweenColor.Begin(color_left.gameObject, 0.01f, c);
			tween = TweenColor.Begin(face_num_small_right.gameObject, 0.01f, c);
			tween = TweenColor.Begin(face_num_small_left.gameObject, 0.01f, c);
			tween = TweenColor.Begin(num_front_bg.gameObject, 0.01f, c);
			tween = TweenColor.Begin(wild.gameObject, 0.01f, c);
		}
		else
		{
			TweenColor tween = TweenColor.Begin(gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(face_num_big.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(color_right.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(color_left.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(face_num_small_right.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(face_num_small_left.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(num_front_bg.gameObject, 0.01f, Color.white);
			tween = TweenColor.Begin(wild.gameObject, 0.01f, Color.white);
		}
	}
	
	#region Getters & Setters
	
	public string getFace()
	{
		return _my_face;
	}
	
	public int getColor()
	{
		return _my_color;
	}
	
	public void SetDepth(int my_depth)
	{
		// Layering from back to front: jo_head at my_depth, background at +1, symbols at +2,
		// uncovered overlay at +3, woods at +3 and up; with my_depth 10 the woods start at 13.
		wild.depth = my_depth + 2;
		wild.MakePixelPerfect();
		
		color_right.depth = my_depth + 2;
		color_left.depth = my_depth + 2;
		face_num_big.depth = my_depth + 2;
		
		face_num_small_right.depth = my_depth + 2;
		face_num_small_left.depth = my_depth + 2;
		num_front_bg.depth = my_depth + 1;
		
		uncovered_pf.depth = my_depth + 3;
		uncovered_pf.MakePixelPerfect();
		
		if(cardWood != null)
		{
			for(int i = 0; i < cardWood.woods.Length; i++)
			{
				cardWood.woods[i].depth = my_depth + 3 + i;
			}
		}
		
		if(jo_head != null)
		{
			jo_head.depth = num_front_bg.depth - 1;
		}
		
		min_depth = my_depth;
		// max_depth records the top of the fixed layers, not of the wood pieces.
		max_depth = min_depth + 3;
	}
	
	#endregion Getters & Setters
}
