/*
 * Drives one card of a card-game table as an NGUI object. It builds its face from a CardFace
 * child, counts how many cards lie over it, and switches between active (collider on, white body)
 * and inactive (collider off, grey body). Obstacles (wax, infected, sand, ice, wood, cobweb) and
 * cure or goal markers are cloned in as child objects. While wax, infected, sand, ice or wood is
 * set, Activate does nothing. SetDepth lays out sprite depths from a base and records max_depth,
 * which the cure, disappear and match animations use to draw above the card. Move, fall, fade,
 * disappear and shake effects run on NGUI tweeners or iTween, and their completion callbacks
 * report back to TableWithCards or LevelModel. AddCardFace must run before any method that looks
 * up CardFace through _card_face.
 */
#region inc

using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#endregion

public class Card : MonoBehaviour
{
	#region prefabs
	/// <summary>
	/// References set in the inspector. Most are prefabs cloned under this card with
	/// NGUITools.AddChild. card_front_pf and highlight are instead used in place: they are
	/// recoloured, re-depthed and toggled directly.
	/// </summary>
	public UISprite card_front_pf;
	public CardFace card_face_cont_pf;
	public Goal goal_cont_pf;
	public WaxAnim wax_anim_cont_pf;
	public Wax wax_cont_pf;
	public CardDisapAnim card_disap_anim;
	public CardMatchAnim card_match_anim;
	public GameObject wax_cure_cont_pf;
	public GameObject infected_anim_cont_pf;
	public GameObject infected_cont_pf;
	public GameObject infected_cure_cont_pf;
	public GameObject sand_anim_cont_pf;
	public GameObject sand_cont_pf;
	public GameObject sand_cure_cont_pf;
	public GameObject ice_cont_pf;
	public GameObject ice_cure_cont_pf;
	public GameObject cobweb_anim_cont_pf;
	public GameObject cobweb_cont_pf;
	public GameObject knife_anim_cont_pf;
	public UISprite highlight;
    public GameObject key_pf;
    public GameObject viewfinder_pf;
    public GameObject flying_points_pf;
	#endregion

	/// <summary>
	/// Raised by OnClick with this card as the argument. Despite the name, it fires on a click, not
	/// on hover.
	/// </summary>
	public delegate void SendClick(Card this_card);
	public event SendClick MouseOver;

	#region gameobjects
	/// <summary>
	/// Created by AddCardFace. Every method that lazily fetches CardFace goes through this field,
	/// so AddCardFace has to come first.
	/// </summary>
	GameObject _card_face;		// number and color
	/// <summary>
	/// Cached CardFace. Most methods fill it on first use. Only AddCardFace, ApplyColor and
	/// ApplyFace also set its back-reference to this card.
	/// </summary>
	CardFace _card_face_cs;
	/// <summary>
	/// Fetched in InitCard, or lazily by ShowFace. DimMe reads it without a fallback.
	/// </summary>
	CardBody _card_body;		// card background
	/// <summary>
	/// Holds the sprite of whichever goal, wax cure or ice cure marker was added last. SetDepth
	/// re-layers it when _goal, _wax_cure or _ice_cure is set.
	/// </summary>
	UISprite _cure;				// wax and Infected cure sprite
	UISprite _obstacle;			// wax sprite
	/// <summary>
	/// One slot shared by all obstacle kinds. Each Turn* call overwrites it with the newest
	/// container, and each Cure* call destroys whatever it points to.
	/// </summary>
	GameObject _obstacle_cont;	// wax, infected, sand or ice container

	GameObject _ice_cure_go;
	GameObject _wax_cure_go;
    GameObject _key_go;
    GameObject _viewfinder_go;
	#endregion

	#region vars
	/// <summary>
	/// Set only by Activate, when all of its conditions pass. Cleared by Deactivate.
	/// </summary>
	public bool activated;

	/// <summary>
	/// Not set in this file. When true, OnClick raises nothing, and the cure, wood and CardDisap
	/// methods return without effect.
	/// </summary>
	public bool killed;

	/// <summary>
	/// Used to call ReinitCard after the move-in animation, and to reach the pop-up controller's
	/// audio source for sounds. Each sound call checks it for null first.
	/// </summary>
	[HideInInspector]
	public TableWithCards table;

	[HideInInspector]
	public int id;

	public List<int> childs_ids;

	/// <summary>
	/// iks and igrek are the local x and y that StartAnimation tweens the card to. z is always 0
	/// there.
	/// </summary>
	public float iks;

	public float igrek;

	/// <summary>
	/// Base z rotation in degrees. ShakeMe swings around it and ends back on it.
	/// </summary>
	public float rot;

	public int depth; 

	[HideInInspector]
	public int iceCured;

	/// <summary>
	/// Written by ShowFace, except when ShowFace refuses to hide an uncovered card and returns
	/// early.
	/// </summary>
	public bool face_visible;

	/// <summary>
	/// Enabled only while the card is active. NGUI finds click targets by collider, so OnClick
	/// reaches only active cards.
	/// </summary>
	public BoxCollider bc;

	// if number of cards over it bigger than zero, card is inactive
	private int _over_cards;
	/// <summary>
	/// Raised by AddCoveringCard and lowered by UncoverCard. Nothing clamps it, so it goes below
	/// zero if a card is uncovered more times than it was covered.
	/// </summary>
	public int Over_cards { get { return _over_cards; } }

	/// <summary>
	/// Obstacle and cure flags. _wax, _infected, _sand, _ice and _wood block Activate, but _cobweb
	/// does not. SetDepth reads all of them to decide which extra sprites to re-layer.
	/// </summary>
	bool _goal;
	bool _wax_cure;
	bool _wax;
	bool _infected_cure;
	bool _infected;
	bool _sand_cure;
	bool _sand;
	bool _ice_cure;
	bool _ice;
	bool _cobweb;
	public bool _ib_mode;
	bool _wood;

	bool _wild;
	int _wood_stage;
	/// <summary>
	/// Copied by GetMainProperties and SetMainProperties. SetMainProperties restores only this
	/// flag, not highlight.enabled.
	/// </summary>
	bool _highlight_mode;
    bool _key;
    /// <summary>
    /// Set by StartAnimation. When that card's tween finishes, the level is unpaused once.
    /// </summary>
    bool _last_card;

    /// <summary>
    /// Written by SetDepth. min_depth is the base depth passed in and prev_min_depth is the base
    /// before that call. max_depth is the highest depth any card part uses, and delta_depth is max
    /// minus min.
    /// </summary>
    public int min_depth;
    public int max_depth;
    public int delta_depth;
    public int prev_min_depth;
	#endregion

	#region MonoBehaviour callbacks

	void Start()
	{
		// The coroutine is needed because InitCard waits for the end of the frame before sizing
		// anything.
		StartCoroutine(InitCard());
	}

	/// <summary>
	/// Runs after the end of the first frame, so whatever other code does to the card during that
	/// frame happens first. It sizes the collider, moves its centre to z = -1, caches the body, and
	/// makes the main sprites pixel-perfect.
	/// </summary>
	private IEnumerator InitCard()
	{
        yield return new WaitForEndOfFrame();

        // Base hit box is 70 by 110 units, scaled by dialogsMulty. For example, a multiplier of 2
        // gives 140 by 220.
        bc.size = new Vector3(70, 110, 1)*AppConfig.Instance.dialogsMulty;
        Vector3 c_position = bc.center;
        c_position.z = -1;
        bc.center = c_position;

        _card_body = card_front_pf.GetComponent<CardBody>();
		card_front_pf.MakePixelPerfect();
		card_face_cont_pf.face_num_big.MakePixelPerfect();
		card_face_cont_pf.color_right.MakePixelPerfect();
		card_face_cont_pf.wild.MakePixelPerfect();
		card_face_cont_pf.uncovered_pf.MakePixelPerfect();
	}

	#endregion
    #region key

    /// <summary>
    /// IsKeyMode and Key both return _key, as last set by KeyMode.
    /// </summary>
    public bool IsKeyMode()
    {
        return _key;
    }

    public bool Key
    {
        get { return _key; }
    }

	#endregion

	#region wood
	/// <summary>
	/// True from TurnWood or AddWood until CureAllWood, or until CureWood(1).
	/// </summary>
	public bool IsWoodMode()
	{
		return _wood;
	}

	#endregion

	#region key
	/// <summary>
	/// Every call with true clones a new key icon. false destroys the icon only if key mode is on.
	/// _key is set before SetDepth so that SetDepth includes the key sprite when re-layering at the
	/// current base depth.
	/// </summary>
	public void KeyMode(bool b)
    {
        if (b)
        {
            _key_go = NGUITools.AddChild(gameObject, key_pf);
        }
        else
        {
            if (_key)
            {
                Destroy(_key_go);
            }
        }

        _key = b;

        SetDepth(min_depth);
    }
    #endregion

	#region wild
	/// <summary>
	/// The flag is read by GrayMe and BlackMe, which also tint the wild sprite when it is set.
	/// </summary>
	public void WildMode(bool b)
	{
		_wild = b;

		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		_card_face_cs.WildMode(b);
	}

	public bool Wild()
	{
		return _wild;
	}

    /// <summary>
    /// Creates the viewfinder only when none exists and removes it only when one does, so repeated
    /// calls with the same value do nothing.
    /// </summary>
    public void ViewfinderMode(bool b)
    {
        if (b && _viewfinder_go == null)
        {
            _viewfinder_go = NGUITools.AddChild(gameObject, viewfinder_pf);
            _viewfinder_go.transform.localPosition += new Vector3(0f, 0f, -1f);
        }
        else if (!b && _viewfinder_go != null)
        {
            Destroy(_viewfinder_go);
            // Unity's Destroy takes effect only after the current frame, so clearing the reference
            // lets a call with true in the same frame create a new one.
            _viewfinder_go = null;
        }
    }
	#endregion

	#region show part = for step 1
	/// <summary>
	/// Forwards to CardFace. CardDisap also uses this to turn the partial view off before flying
	/// away.
	/// </summary>
	public void UncoverPartMode(bool b)
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		_card_face_cs.UncoverPartOfCard(b);
	}
	#endregion

	#region add card face
	/// <summary>
	/// Clones the face prefab under the card and sets its face text. On a second call, _card_face
	/// points to the new child, but the cached _card_face_cs stays on the first face, so later
	/// calls still go to that one.
	/// </summary>
	public void AddCardFace(string face)
	{
		_card_face = NGUITools.AddChild(gameObject, card_face_cont_pf.gameObject);
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}
		_card_face_cs.SetFace(face);
	}
    #endregion

	#region color
	/// <summary>
	/// Recolours the existing face without creating one, so AddCardFace must already have run.
	/// </summary>
	public void ApplyColor(int color)
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}

		_card_face_cs.ApplyColor(color);
	}
	#endregion
	 
	#region face
	public void ApplyFace(string face)
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}
    	
		_card_face_cs.SetFace(face);
	}
	#endregion

	#region activate deactivate
	/// <summary>
	/// Succeeds only if no card lies over this one and no blocking obstacle is set. For example,
	/// with Over_cards at 1, or with wax still on, the call changes nothing. It never deactivates,
	/// and it ignores killed and cobweb.
	/// </summary>
	public void Activate()
	{
		if(_over_cards<1 && !_wax && !_infected  && !_sand && !_ice && !_wood)
		{
			activated = true;
			bc.enabled = true;
			card_front_pf.color = Color.white;
            if (_card_face_cs != null)
            {
                _card_face_cs.ActivateFace();
            }
		}
	}

	/// <summary>
	/// Unconditional. Turns off the collider, greys the body to 0.55, and drops any highlight.
	/// </summary>
	public void Deactivate()
	{
		activated = false;
		bc.enabled = false;
		card_front_pf.color = new Color(0.55f, 0.55f, 0.55f);
		TurnHighlight(false);
        if (_card_face_cs != null)
        {
            _card_face_cs.DeactivateFace();
        }
    }
	#endregion

	#region show hide
	/// <summary>
	/// Unless firstInit is set, a request to hide an uncovered card (Over_cards below 1) only turns
	/// off the highlight and returns. Showing always goes through and swaps the body sprite between
	/// the front and back backgrounds.
	/// </summary>
	public void ShowFace(bool b, bool firstInit=false)
	{
		if(!firstInit)
		if(Over_cards<1 && !b)
		{
			highlight.enabled = false;
			return;
		}

		face_visible = b;
		highlight.enabled = false;
		if(_card_body==null)
		{
			_card_body = card_front_pf.GetComponent<CardBody>();
		}

		if(b)
		{
			_card_body.ShowCard("card_front_bg");
			if(_card_face.gameObject!=null)
			{
				NGUITools.SetActive(_card_face.gameObject ,true);
			}
		}
		else
		{
			_card_body.ShowCard("card_back_bg");
			if(_card_face.gameObject!=null)
			{
				NGUITools.SetActive(_card_face.gameObject ,false);
			}
		}
	}
	#endregion

	#region gray
	/// <summary>
	/// Tweens of 0.01 s act as an almost instant colour change. GrayMe touches only the big number,
	/// the right colour mark, the body and, for wild cards, the wild sprite.
	/// </summary>
	public void GrayMe(bool b = true)
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		if(b)
		{
			TweenColor tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , Color.gray);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , Color.gray);
			tw = TweenColor.Begin(card_front_pf.gameObject, 0.01f , Color.gray);
			if(_wild)
			{
				tw = TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f , Color.gray);
			}
		}
		else{
			TweenColor tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(card_front_pf.gameObject, 0.01f , Color.white);
			if(_wild)
			{
				tw = TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f , Color.white);
			}
		}
	}
	#endregion

	#region black
	/// <summary>
	/// Like GrayMe, but uses a darker grey of 0.3 and also covers the left colour mark, both small
	/// numbers and the number background. false resets all of them to white.
	/// </summary>
	public void BlackMe(bool b = true)
	{
		Color col = new Color(0.3f, 0.3f, 0.3f, 1f);

		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		if(b)
		{
			TweenColor tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , col);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , col);
			tw = TweenColor.Begin(card_front_pf.gameObject, 0.01f , col);
			
			tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , col);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , col);
			tw = TweenColor.Begin(_card_face_cs.color_left.gameObject, 0.01f , col);
			
			tw = TweenColor.Begin(_card_face_cs.face_num_small_right.gameObject, 0.01f , col);
			tw = TweenColor.Begin(_card_face_cs.face_num_small_left.gameObject, 0.01f , col);
			
			tw = TweenColor.Begin(_card_face_cs.num_front_bg.gameObject, 0.01f , col);

			if(_wild)
			{
				tw = TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f , col);
			}
		}
		else{
			
			TweenColor tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(card_front_pf.gameObject, 0.01f , Color.white);
			
			tw = TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_face_cs.color_left.gameObject, 0.01f , Color.white);
			
			tw = TweenColor.Begin(_card_face_cs.face_num_small_right.gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_face_cs.face_num_small_left.gameObject, 0.01f , Color.white);
			
			tw = TweenColor.Begin(_card_face_cs.num_front_bg.gameObject, 0.01f , Color.white);
			if(_wild)
			{
				tw = TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f , Color.white);
			}
		}
	}
	#endregion

	#region click events
	/// <summary>
	/// NGUI click message. It goes out only to subscribers, and only while the card is not killed.
	/// </summary>
	private void OnClick()
	{
		if(MouseOver!=null && !killed)
		{
			MouseOver(this);
		}
	}

	/// <summary>
	/// Returns the new count and always deactivates the card. For example, two cards placed on top
	/// give 2, and the card then needs two UncoverCard calls.
	/// </summary>
	public int AddCoveringCard()
	{
		_over_cards++;
		Deactivate();

		return _over_cards;
	}

	/// <summary>
	/// For example, a count of 2 going to 1 changes nothing. 1 going to 0 shows the face and tries
	/// Activate. The face is shown even when an obstacle then keeps the card inactive.
	/// </summary>
	public void UncoverCard()
	{
		_over_cards--;
		if(_over_cards<1)
		{
			ShowFace(true, false);
			Activate();
		}
	}
	#endregion	

	#region get_card_values
	/// <summary>
	/// Both getters read straight from CardFace and need the face to exist.
	/// </summary>
	public string getFace()
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		
		return _card_face_cs.getFace();
	}
	
	public int getColor()
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		return _card_face_cs.getColor();
	}
	#endregion

	#region highlight
	/// <summary>
	/// Stores the flag and toggles the sprite. Turning it on also resizes the sprite to its atlas
	/// size.
	/// </summary>
	public void TurnHighlight(bool b)
	{
		_highlight_mode = b;
		highlight.enabled = b;

		if (b)
		{
			highlight.MakePixelPerfect();
		}
	}
	#endregion

	#region copy_main_properties
	/// <summary>
	/// Snapshots only face, colour and the highlight flag. Obstacles, cures and position are not
	/// included.
	/// </summary>
	public MainCardProperties GetMainProperties()
	{
		if(_card_face_cs==null)
		{
            _card_face_cs = _card_face.GetComponent<CardFace>();
        }

		MainCardProperties mcp = new MainCardProperties();
		mcp.color = _card_face_cs.getColor();
		mcp.face = _card_face_cs.getFace();
		mcp.highlight_mode = _highlight_mode;

		return mcp;
	}

	/// <summary>
	/// Applies the face first and then the colour. The highlight flag is stored, but the highlight
	/// sprite is not turned on or off.
	/// </summary>
	public void SetMainProperties(MainCardProperties mcp)
	{
        if (_card_face_cs == null)
        {
            _card_face_cs = _card_face.GetComponent<CardFace>();
        }

		_card_face_cs.SetFace(mcp.face);
		_card_face_cs.ApplyColor(mcp.color);
		_highlight_mode = mcp.highlight_mode;
	}
	#endregion

	#region move in animation

	/// <summary>
	/// Tweens from the current local position to (iks, igrek, 0) after the delay, using the
	/// configured duration. Without a TweenPosition component, it finishes at once with a null
	/// tween, which skips the last-card unpause.
	/// </summary>
	public void StartAnimation(float delay, bool last_card=false)
	{
		_last_card = last_card;

		Vector3 here = transform.localPosition;
		Vector3 start_position = new Vector3(iks, igrek, 0);

		TweenPosition tp = gameObject.GetComponent<TweenPosition>();
		if(tp!=null)
		{
			tp.duration = AppConfig.Instance.Start_single_card_animation_duration;
			tp.delay = delay;
			tp.method = UITweener.Method.EaseIn;
			tp.from = here;
			tp.to = start_position;
			// The handler unsubscribes itself, so running the animation again does not stack
			// callbacks.
			tp.onFinished += OnFinishedTransitionIn;
			
			// Reset puts the tweener back at its start, so it replays from the new from value even
			// if it ran before.
			tp.Reset();
			tp.enabled = true;
		}
		else{
			OnFinishedTransitionIn(null);
		}
	}

	/// <summary>
	/// Unpausing happens only on the tween path and only for the card flagged as last. ReinitCard
	/// is called on both paths.
	/// </summary>
	public virtual void OnFinishedTransitionIn(UITweener tween)
	{
		if(tween!=null)
		{
			tween.onFinished -= OnFinishedTransitionIn;
			
			if(_last_card)
			{
				LevelModel.Instance.PauseLevel(false);
				_last_card = false;
			}
		}

		table.ReinitCard(gameObject);

	}
	#endregion

	#region move cards out animation

	/// <summary>
	/// Drops the card one screen height below where it is, over 1 s, then deactivates the object.
	/// For example, local y 100 on a 768-pixel-high screen ends at -668. Without a TweenPosition
	/// the card is left where it is and stays active.
	/// </summary>
	public void FallDown(float delay)
	{
		Vector3 here = transform.localPosition;
		Vector3 end_position = transform.localPosition;
		end_position.y -= Screen.height;

		TweenPosition tp = gameObject.GetComponent<TweenPosition>();
		if(tp!=null)
		{
			tp.duration = 1f;
			tp.delay = delay;
			tp.method = UITweener.Method.EaseIn;
			tp.from = here;
			tp.to = end_position;
			tp.onFinished += OnFallDownFinished;
			
			tp.Reset();
			tp.enabled = true;
		}
		else{
			OnFallDownFinished(null);
		}
	}

	private  void OnFallDownFinished(UITweener tween)
	{
		if(tween!=null)
		{
			tween.onFinished -= OnFallDownFinished;
			NGUITools.SetActive(gameObject, false);
		}
	}
	#endregion
	
	#region fade away
	/// <summary>
	/// The face fades through its own FadeAway. The body's TweenAlpha goes to 0 over 1 s and then
	/// deactivates the object. Without a TweenAlpha, nothing is hidden here.
	/// </summary>
	public void FadeAway(float delay=0f)
	{
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		_card_face_cs.FadeAway(delay);

		TweenAlpha ta = gameObject.GetComponent<TweenAlpha>();
		if(ta!=null)
		{
			ta.duration = 1f;
			ta.delay = delay;			
			ta.to = 0;
			ta.onFinished += OnAlphaFinished;
			
			ta.enabled = true;
		}
		else{
			OnAlphaFinished(null);
		}
	}
	
	private  void OnAlphaFinished(UITweener tween)
	{
		if(tween!=null)
		{
			tween.onFinished -= OnAlphaFinished;
			NGUITools.SetActive(gameObject, false);
		}
	}
	#endregion

	#region goal
	/// <summary>
	/// Only true is handled. It stores the goal sprite in _cure, so SetDepth puts it at the face's
	/// top depth and adds one to max_depth.
	/// </summary>
	public void turnGoal(bool b)
	{
		if(b)
		{
			_goal = true;
			GameObject goal_container = NGUITools.AddChild(gameObject, goal_cont_pf.gameObject);

			_cure = goal_container.GetComponent<Goal>().goal_pf.GetComponent<UISprite>();
		}
	}
	public bool Goal()
	{
		return _goal;
	}
	#endregion

	#region wood
	/// <summary>
	/// Hands the piece count to CardFace and deactivates the card if it was active.
	/// </summary>
	public void TurnWood(int pieces, bool b = true)
	{
		if(!killed)
		{
			_wood = true;

			if(_card_face_cs==null)
			{
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}		

			_card_face_cs.TurnWood(pieces);

			if(activated) Deactivate();
		}
	}

	/// <summary>
	/// pieces counts from 1, so AddWood(3) animates woods[2] in. The card is deactivated if it was
	/// active.
	/// </summary>
	public void AddWood(int pieces)
	{
		if(!killed)
		{
			_wood = true;

			AddWoodDo(pieces-1);

			if(activated) Deactivate();
		}
	}
	
	/// <summary>
	/// Clears _wood at once, plays the break sound with enableFakeAudio set around it, then runs
	/// KillWoodAnim after the delay. Invoke looks the method up by its string name, so renaming
	/// KillWoodAnim stops this silently.
	/// </summary>
	public void CureAllWood(float delay = 0.01f)
	{
		if(_wood && !killed)
		{			
			if(table!=null)
			if(table._pop_ups_controller!=null)
			if(table._pop_ups_controller.Audio_Source!=null)
			{
				table._pop_ups_controller.enableFakeAudio = true;
				table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-break"));
				table._pop_ups_controller.enableFakeAudio = false;
			}

			_wood = false;			
			
			Invoke("KillWoodAnim", delay);
			
		}
	}
	
	/// <summary>
	/// Only piece 1 clears _wood. For example, with three pieces, CureWood(3) and CureWood(2)
	/// remove sprites but leave the card blocked. CureWood(1) unblocks it, and the Activate inside
	/// CureWoodAnim can then succeed.
	/// </summary>
	public void CureWood(int piece)
	{
		if(_wood && !killed)
		{			
			if(piece==1)
			{
				_wood = false;
			}

			CureWoodAnim(piece);
		}
	}
	
	/// <summary>
	/// Removes woods[piece-1] with an animation, plays the sound, and then tries Activate, which
	/// stays a no-op while _wood is still set.
	/// </summary>
	private void CureWoodAnim(int piece)
	{
		RemoveWood(piece-1);
		
		if(table!=null)
		if(table._pop_ups_controller!=null)
		if(table._pop_ups_controller.Audio_Source!=null)
		{
			table._pop_ups_controller.enableFakeAudio = true;
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-break"));
			table._pop_ups_controller.enableFakeAudio = false;
		}

		Activate();
	}
	/// <summary>
	/// Removes every index from 0 up to the level's quantity_of_wood_pieces minus 1. Indexes past
	/// the woods array are logged by RemoveWood and skipped.
	/// </summary>
	private void KillWoodAnim()	// kill all wood pieces
	{
		for(int i=0; i<LevelModel.Instance.level.quantity_of_wood_pieces; i++)
		{		
			CureWoodAnim(i+1);	
		}
		
		Activate();
	}
	#endregion

	#region wax
	/// <summary>
	/// true clones the marker and points _cure at it. false only hides the marker object and does
	/// not destroy it.
	/// </summary>
	public void TurnWaxCure(bool b)
	{
		if(b)
		{
			_wax_cure = true;
			_wax_cure_go = NGUITools.AddChild(gameObject, wax_cure_cont_pf);
			_cure = _wax_cure_go.GetComponent<WaxCure>().wax_cure_pf;
		}
		else{
			_wax_cure = false;
			if(_wax_cure_go!=null)
			NGUITools.SetActive(_wax_cure_go, false);
		}
	}
	public bool Wax_cure()
	{
		return _wax_cure;
	}

	/// <summary>
	/// Adds the wax container and deactivates the card. The new sprite gets its depth at the next
	/// SetDepth call.
	/// </summary>
	public void TurnWax(bool b)
	{
		if(b)	
		{
			_wax = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, wax_cont_pf.gameObject);

			Wax wax_container = _obstacle_cont.GetComponent<Wax>();
			_obstacle = wax_container.wax_pf;
			_obstacle.MakePixelPerfect();

			Deactivate();
		}
	}
	
	/// <summary>
	/// Destroys the current obstacle container, then spawns the cure animation at max_depth and
	/// plays a sound. Errors in that block are reported through SendStats_error and do not stop the
	/// Activate at the end.
	/// </summary>
	public void CureWax()
	{
		if(!killed)
		{
			_wax = false;
			
			Destroy(_obstacle_cont);
			
			try{
				if(gameObject!=null)
				if(wax_anim_cont_pf.gameObject!=null)
				{
					GameObject wax_cure_anim = NGUITools.AddChild(gameObject, wax_anim_cont_pf.gameObject);
					wax_cure_anim.GetComponent<WaxAnim>().SetDepth(max_depth);	
				}
				
				if(table!=null)
				if(table._pop_ups_controller!=null)
				if(table._pop_ups_controller.Audio_Source!=null)
				{
					table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));
				}
			}
			catch(Exception err)
			{
				AppModel.Instance.SendStats_error("Card", "[Card] [CureWax] error [" + err.Message + "]");
			}
			
			Activate();
		}
	}
	#endregion
	
	#region infected
	/// <summary>
	/// Only sets the flag. Unlike the wax and ice cures, no marker sprite is created.
	/// </summary>
	public void TurnInfectedCure(bool b)
	{
		if(b)
		{
			_infected_cure = true;
		}
		else{
			_infected_cure = false;
		}
	}
	public bool Infected_cure()
	{
		return _infected_cure;
	}
	
	/// <summary>
	/// The container sits in the card's lower-right, at (30, -30) scaled by dialogsMulty. A
	/// multiplier of 1.5, for example, gives (45, -45).
	/// </summary>
	public void TurnInfected(bool b)
	{
		if(b)
		{
			_infected = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, infected_cont_pf);
            _obstacle_cont.transform.localPosition = new Vector3(30*AppConfig.Instance.dialogsMulty, -30*AppConfig.Instance.dialogsMulty, 0);
			_obstacle = _obstacle_cont.GetComponent<Infected>().infected_pf.GetComponent<UISprite>();
			Deactivate();
		}
	}
	
	/// <summary>
	/// The cure animation is placed at the same corner offset, pulled to z = -1 and drawn at
	/// max_depth. Then Activate is tried.
	/// </summary>
	public void CureInfected()
	{
		if(!killed)
		{
			_infected = false;
			
			Destroy(_obstacle_cont);

            GameObject infected_anim_cont = NGUITools.AddChild(gameObject, infected_anim_cont_pf);

            infected_anim_cont.transform.localPosition = new Vector3(30*AppConfig.Instance.dialogsMulty, -30*AppConfig.Instance.dialogsMulty, 0);
			Vector3 infected_anim_position = infected_anim_cont.transform.localPosition;
			infected_anim_position.z = -1;
			infected_anim_cont.transform.localPosition = infected_anim_position;
			
			UISprite infected_anim_sprite = infected_anim_cont.GetComponent<InfectedAnim>().animSprite.GetComponent<UISprite>();
			infected_anim_sprite.depth = max_depth;
			
			Activate();
		}
	}
	#endregion
	
	#region card disap
	/// <summary>
	/// A score of 0 becomes 20, and jo forces 100. Without moveToTable, it goes straight to the
	/// finish with slow set to true. Otherwise the card turns face down and flies with iTween to a
	/// random point, and the finish runs through oncomplete with slow set to false.
	/// </summary>
	public void CardDisap(bool moveToTable=false, int score=0, bool jo=false)
	{
		if(!killed)
		{
            if(score==0) score = 20;
                    
            if (jo)
            {
                score = 100;
            }

			if(!moveToTable)
			{
				Hashtable sparams = new Hashtable();
                sparams.Add("slow", true);
                sparams.Add("score", score);
				CardDisapAnimFinished(sparams);
			}
			else
			{
				// _card_face_cs is used here with no lazy fetch, so it must already be cached.
				_card_face_cs.UncoverPartOfCard(false);
				ShowFace(false);
				
				Hashtable hash = new Hashtable();
				
				// random where
				Vector3 destination;
				destination = new Vector3();
				
				destination.z = transform.localPosition.z;	// let the cards fly in right order
				// x is within ±35% of screen width. y is between 30% and 80% of y_range above the
				// current y. For example, with a height of 1000, pixelSize 1 and y 0, y_range is
				// 800 and the target y falls between 240 and 640.
				float x_range = Screen.width*0.35f*AppConfig.Instance.pixelSize;
				destination.x = UnityEngine.Random.Range(-x_range, x_range);
				
				float y_range =  Screen.height*0.8f*AppConfig.Instance.pixelSize;
				destination.y = UnityEngine.Random.Range(transform.localPosition.y + y_range*0.3f, transform.localPosition.y+y_range*0.8f);
                if (jo)
                {
                    destination.x = -30 * AppConfig.Instance.dialogsMulty;
                    destination.y = Screen.height * 0.5f * AppConfig.Instance.pixelSize;
                }
				
				hash.Add("position", destination);			
				hash.Add("islocal", true);
				hash.Add("easetype", iTween.EaseType.linear);				

                hash.Add("speed", 630f);
                if (jo)
                {
                    hash["speed"] = 430f;
                }

				// iTween calls the finish by its method name on this object and passes the sparams
				// table.
				hash.Add("oncomplete", "CardDisapAnimFinished");
				hash.Add("oncompletetarget", gameObject);
				
				Hashtable sparams = new Hashtable();
				sparams.Add("slow", false);
                sparams.Add("score", score);
				
				hash.Add("oncompleteparams", sparams);
				
				iTween.MoveTo(gameObject, hash);

                // The jo card flies more slowly, to a fixed point, and also grows to 1.3× over 0.3
                // s.
                if (jo)
                {
                    hash = new Hashtable();
                    hash.Add("scale", new Vector3(1.3f, 1.3f, 1f));
                    hash.Add("time", 0.3f);
                    iTween.ScaleTo(gameObject, hash);
                }
			}
		}
	}
	#endregion

	#region card disap anim finished

	/// <summary>
	/// Spawns the disappear animation one depth above the card's top part. It runs at speed 8 on
	/// the in-place path. After positioning, it is moved under the card's parent, so hiding this
	/// card does not hide it. The score text starts 40 units above the card and rises a further 60,
	/// both scaled, over 0.7 s.
	/// </summary>
	private void CardDisapAnimFinished(Hashtable sparams) 
	{
		GameObject card_disap = NGUITools.AddChild(gameObject, card_disap_anim.gameObject);

		CardDisapAnim cda = card_disap.GetComponent<CardDisapAnim>();
		cda.animSprite.depth = max_depth+1;
		cda.card = this;
		if((bool)sparams["slow"])	cda.SetSpeed(8);
		
		Vector3 card_disap_position = card_disap.transform.localPosition;
		card_disap_position.z = -1;
		card_disap.transform.localPosition = card_disap_position;

		card_disap.transform.parent = gameObject.transform.parent;

        GameObject points = NGUITools.AddChild(gameObject, flying_points_pf);
        points.transform.localPosition += new Vector3(0f, 40f * AppConfig.Instance.dialogsMulty, 0f);
        points.GetComponent<FlyingPoints>().DressMe(sparams["score"].ToString());
        TweenPosition tp = TweenPosition.Begin(points, 0.7f, points.transform.localPosition + new Vector3(0f, 60f * AppConfig.Instance.dialogsMulty, 0f));
	}
	
	#endregion

	#region match anim

	/// <summary>
	/// Same layout as CardDisapAnimFinished. Rotation is reset after reparenting, so the effect is
	/// not tilted with the card. The score text shows LevelModel's scoreLastAdded and is a child of
	/// the animation object.
	/// </summary>
	public void CardMatchAnim()
	{
		GameObject match_anim = NGUITools.AddChild(gameObject, card_match_anim.gameObject);
		
		CardMatchAnim cma = match_anim.GetComponent<CardMatchAnim>();
		cma.animSprite.depth = max_depth+1;
		cma.card = this;
		
		Vector3 card_disap_position = match_anim.transform.localPosition;
		card_disap_position.z = -1;
		match_anim.transform.localPosition = card_disap_position;
		
		match_anim.transform.parent = gameObject.transform.parent;
        match_anim.transform.localRotation = Quaternion.identity;

        GameObject points = NGUITools.AddChild(match_anim, flying_points_pf);
        points.transform.localPosition += new Vector3(0f, 40f * AppConfig.Instance.dialogsMulty, 0f);
        points.GetComponent<FlyingPoints>().DressMe(LevelModel.Instance.scoreLastAdded.ToString());
        TweenPosition tp = TweenPosition.Begin(points, 0.7f, points.transform.localPosition + new Vector3(0f, 60f * AppConfig.Instance.dialogsMulty, 0f));
	}

	#endregion

	#region sand
	
	/// <summary>
	/// Sand cure is only a flag. No sprite is added.
	/// </summary>
	public void TurnSandCure(bool b)
	{
		_sand_cure = b;
	}
	public bool Sand_cure()
	{
		return _sand_cure;
	}
	
	/// <summary>
	/// Adds the sand container and deactivates the card.
	/// </summary>
	public void TurnSand(bool b)
	{
		if(b)
		{
			_sand = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, sand_cont_pf);
			_obstacle = _obstacle_cont.GetComponent<Sand>().sand_pf.GetComponent<UISprite>();
			Deactivate();
		}
	}
	
	/// <summary>
	/// Replaces the sand with its cure animation at max_depth, posts a deactivate_cure event to
	/// LevelModel, and then tries Activate.
	/// </summary>
	public void CureSand()
	{
		if(!killed)
		{
			_sand = false;
			
			Destroy(_obstacle_cont);
			
			// show sand_cur_anim
			GameObject sand_cure_anim = NGUITools.AddChild(gameObject, sand_anim_cont_pf);
			
			Vector3 sand_cure_anim_position = sand_cure_anim.transform.localPosition;
			sand_cure_anim_position.z = -1;
			sand_cure_anim.transform.localPosition = sand_cure_anim_position;
			
			UISprite sand_cure_anim_sprite = sand_cure_anim.GetComponent<SandAnim>().animSprite.GetComponent<UISprite>();
			sand_cure_anim_sprite.depth = max_depth;
			
			GameEventArgs gea = new GameEventArgs();
			gea.action = "deactivate_cure";	// only for tutorial
			gea.action_value = AppConfig.BOOST_CURE_ALL_SAND;	// only for tutorial1
			LevelModel.Instance.Updated(gea);
			
			Activate();
		}
	}

	#endregion

	#region ice
	
	/// <summary>
	/// Each call with true clones a marker and raises LevelModel's iceCures by one. false only
	/// hides the marker and leaves the counter as it is.
	/// </summary>
	public void TurnIceCure(bool b)
	{
		if(b)
		{
			_ice_cure = true;
			_ice_cure_go = NGUITools.AddChild(gameObject, ice_cure_cont_pf);
			_cure = _ice_cure_go.GetComponent<IceCure>().ice_cure_pf.GetComponent<UISprite>();

			LevelModel.Instance.iceCures++;
		}
		else
		{
			_ice_cure = false;

			if(_ice_cure_go!=null)
			{
				NGUITools.SetActive(_ice_cure_go ,false);
			}
		}
	}
	public bool Ice_cure()
	{
		return _ice_cure;
	}
	
	public void TurnIce(bool b)
	{
		if(b)
		{
			_ice = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, ice_cont_pf);
			_obstacle = _obstacle_cont.GetComponent<Ice>().ice_pf.GetComponent<UISprite>();

			Deactivate();
		}
	}
	/// <summary>
	/// _obstacle_cont must hold the ice container. "all" plays the animation and always succeeds.
	/// Any other value, including the empty default, asks Ice.Cure(1) and animates only on success.
	/// On failure the card stays iced and inactive.
	/// </summary>
	public void CureIce(string cure_progress="", bool tutorial=false)
	{
        Debug.Log("[Card] [CureIce] cure_progress = " + cure_progress);

		if(!killed)
		{
			Ice ice = _obstacle_cont.GetComponent<Ice>();

			bool success = false;

			if(cure_progress=="all")
			{
				ice.CureAnim();
				success = true;
			}
			else
			{
				success = ice.Cure(1);

				if(success)
				{
					ice.CureAnim();
				}
			}
			
			Debug.Log("Card - cured ice " + success + " | tutorial = " + tutorial);
			
			// Cleared before the check and restored on failure, so that Activate further down sees
			// the right value.
			_ice = false;
			if(!success)
			{
				_ice = true;
				Deactivate();
			}
			// The event and Activate come only outside tutorial mode. In tutorial mode, Activate
			// is tried whether or not the cure succeeded.
			if(!tutorial)
			if(success)
			{
				GameEventArgs gea = new GameEventArgs();
				gea.action = "deactivate_cure";	// only for tutorial
				gea.action_value = AppConfig.BOOST_CURE_ALL_FROZEN;	// only for tutorial1
				LevelModel.Instance.Updated(gea);
				
				Activate();
			}
            if (tutorial)
            {
                Activate();
            }
		}
	}

	#endregion

	#region cobweb

	/// <summary>
	/// Re-layers at once so the cobweb sprite gets a depth. The card is not deactivated, because
	/// cobweb does not block Activate.
	/// </summary>
	public void TurnCobweb(bool b)
	{
		if(b)
		{
			_cobweb = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, cobweb_cont_pf);
			_obstacle = _obstacle_cont.GetComponent<Cobweb>().cobweb_pf.GetComponent<UISprite>();
			SetDepth(min_depth);
		}
	}

	/// <summary>
	/// Does nothing unless a cobweb is present.
	/// </summary>
	public void CureCobweb()
	{
		if(!killed && _cobweb)
		{
			StartCoroutine(CureCobwebIE());
		}
	}

	/// <summary>
	/// A knife animation is placed at (-20, -30) scaled by dialogsMulty, at z = -5 and twice its
	/// size. After 0.2 s the cobweb is removed, its animation plays at max_depth with a sound, and
	/// Activate is tried.
	/// </summary>
	IEnumerator CureCobwebIE()
	{
		GameObject knife_anim_cont = NGUITools.AddChild(gameObject, knife_anim_cont_pf);
		Vector3 pos = knife_anim_cont.transform.localPosition;
        pos.x -= 20f * AppConfig.Instance.dialogsMulty;
        pos.y -= 30f * AppConfig.Instance.dialogsMulty;
        pos.z = -5;
		knife_anim_cont.transform.localPosition = pos;
		knife_anim_cont.transform.localScale *= 2f;

		yield return new WaitForSeconds(0.2f);
		_cobweb = false;
		Destroy(_obstacle_cont);
		
		GameObject cobweb_anim_cont = NGUITools.AddChild(gameObject, cobweb_anim_cont_pf);
		pos = cobweb_anim_cont.transform.localPosition;
		pos.z = -1;
		cobweb_anim_cont.transform.localPosition = pos;
		
		UISprite cobweb_sprite = cobweb_anim_cont.GetComponent<CobwebAnim>().animSprite.GetComponent<UISprite>();
		cobweb_sprite.depth = max_depth;

		if(table!=null)
		if(table._pop_ups_controller!=null)
		if(table._pop_ups_controller.Audio_Source!=null)
		{
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("cobweb"));
		}

		Activate();
	}

	public bool Cobweb()
	{
		return _cobweb;
	}

	#endregion

	#region color dimming
	/// <summary>
	/// Tints the card object and body to 0.7 grey and lets CardFace dim itself. _card_body is read
	/// without a fallback, so InitCard or ShowFace must have run first.
	/// </summary>
	public void DimMe(bool b)
	{
		if(b)
		{
			Color col = new Color(0.7f, 0.7f, 0.7f, 1f);
			TweenColor tw = TweenColor.Begin(gameObject, 0.01f , col);
			tw = TweenColor.Begin(_card_body.gameObject, 0.01f, col);
			
			if(_card_face_cs==null)
			{
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}		
			_card_face_cs.DimMe(true);
		}
		else{
			TweenColor tw = TweenColor.Begin(gameObject, 0.01f , Color.white);
			tw = TweenColor.Begin(_card_body.gameObject, 0.01f, Color.white);
			
			if(_card_face_cs==null)
			{
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}		
			_card_face_cs.DimMe(false);
		}
	}
	#endregion	

	#region shake card
	/// <summary>
	/// Chains five rotation tweens through onFinished: rot-10 (0.1 s), rot+20 (0.2 s), rot-20 (0.2
	/// s), rot+15 (0.1 s), then rot (0.1 s), for 0.7 s in total. For rot = 5 that is 5 → -5 → 25 →
	/// -15 → 20 → 5.
	/// </summary>
	public void ShakeMe()
	{
		float rotate_angle = rot - 10;
		TweenRotation ti = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rotate_angle));
		ti.onFinished += ShakeMe2;
	}
	
	private void ShakeMe2(UITweener ui_tween)
	{
		float rotate_angle = rot + 20;
		
		// NGUI's TweenRotation.Begin reuses the existing tweener on this object. Each step removes
		// its own handler, so it doesn't fire again when the next step finishes.
		ui_tween.onFinished -= ShakeMe2;
		TweenRotation ti = TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 0f, rotate_angle));
		ti.onFinished += ShakeMe3;
	}
	private void ShakeMe3(UITweener ui_tween)
	{
		float rotate_angle = rot - 20;
		
		ui_tween.onFinished -= ShakeMe3;
		TweenRotation ti = TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 0f, rotate_angle));
		ti.onFinished += ShakeMe4;
	}
	private void ShakeMe4(UITweener ui_tween)
	{
		float rotate_angle = rot + 15;
		
		ui_tween.onFinished -= ShakeMe4;
		TweenRotation ti = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rotate_angle));
		ti.onFinished += ShakeMeBack;
	}
	private void ShakeMeBack(UITweener ui_tween)
	{
		ui_tween.onFinished -= ShakeMeBack;
		TweenRotation ti = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rot));
	}
	#endregion

	#region depths

    /// <summary>
    /// Layers from my_depth: highlight at my_depth, body at +1, and face parts from +2 up. Each
    /// obstacle, wax decoration, goal or wax cure, and key then adds one to max_depth. For example,
    /// SetDepth(10) with a face top of 14 and wax gives max_depth 16 and delta_depth 6.
    /// </summary>
    public void SetDepth(int my_depth)
    {
        prev_min_depth = min_depth;

        UISprite us = card_front_pf.GetComponent<UISprite>();
        us.depth = my_depth+1;
		highlight.depth = my_depth;
		
		if(_card_face_cs==null)
		{
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
				
		_card_face_cs.SetDepth(my_depth+2);

		min_depth = my_depth;
		max_depth = _card_face_cs.max_depth;

		if(_wax_cure || _goal)
		{
			_cure.depth = _card_face_cs.max_depth;
			max_depth++;
		}
		if(_ice_cure)
		{
			// The ice cure marker goes one below the highlight, behind every other part of the
			// card.
			_cure.depth = min_depth - 1;
		}
		
		if(_wax || _infected || _sand || _ice || _cobweb )
		{
			_obstacle.depth = _card_face_cs.max_depth;
			max_depth++;
            
            if (_wax)
            {
                Wax wax = _obstacle.transform.parent.GetComponent<Wax>();

                // The wax circle sits one above the wax sprite, and the four decorations share its
                // depth.
                wax.wax_circle.depth = _card_face_cs.max_depth + 1;
                wax.wax_decor_b.depth = _card_face_cs.max_depth;
                wax.wax_decor_t.depth = _card_face_cs.max_depth;
                wax.wax_decor_l.depth = _card_face_cs.max_depth;
                wax.wax_decor_r.depth = _card_face_cs.max_depth;
                max_depth++;
            }
		}


        if (_key)
        {
            KeyIcon key_icon = _key_go.GetComponent<KeyIcon>();
            key_icon.key_sprite.depth = _card_face_cs.max_depth;

            max_depth++;
        }
        

        delta_depth = max_depth - min_depth;

        card_front_pf.MakePixelPerfect();
    }

	#endregion

	#region add wood

	/// <summary>
	/// num counts from 0. Out-of-range values are logged and skipped after the sound has already
	/// played. The piece appears transparent and 10 scaled units higher, then slides back down to
	/// its place while fading in over 0.5 s.
	/// </summary>
	private void AddWoodDo(int num)
	{
		if(table!=null)
		if(table._pop_ups_controller!=null)
		if(table._pop_ups_controller.Audio_Source!=null)
		{
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-repair"));
		}

		if(num >= _card_face_cs.cardWood.woods.Length)
		{
			AppModel.Instance.SendStats_error("Card", "[Card] [AddWood] Error. Num [" + num + "] is not found in woods.");
			return;
		}

		_card_face_cs.cardWood.woods[num].enabled = true;
		_card_face_cs.cardWood.woods[num].alpha = 0f;
		
		Vector3 pos_ = _card_face_cs.cardWood.woods[num].transform.localPosition;
		_card_face_cs.cardWood.woods[num].transform.localPosition += new Vector3(0, 10, 0) * AppConfig.Instance.dialogsMulty;
		
		Hashtable sparams = new Hashtable();
		sparams.Add("position", pos_);
		sparams.Add("time", 0.5f);
		sparams.Add("isLocal", true);
		sparams.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.MoveTo(_card_face_cs.cardWood.woods[num].gameObject, sparams);	
		
		TweenAlpha.Begin(_card_face_cs.cardWood.woods[num].gameObject, 0.5f, 1f);
	}
	

	#endregion

	#region remove wood
	/// <summary>
	/// The reverse of AddWoodDo. From full opacity, the piece slides 10 scaled units down and fades
	/// out over 0.5 s. Then iTween calls RemoveFinished on the wood container with the index.
	/// </summary>
	private void RemoveWood(int num)
	{
		if(num >= _card_face_cs.cardWood.woods.Length)
		{
			AppModel.Instance.SendStats_error("Card", "[Card] [RemoveWood] Error. Num [" + num + "] is not found in woods.");
			return;
		}

		_card_face_cs.cardWood.woods[num].enabled = true;
		_card_face_cs.cardWood.woods[num].alpha = 1f;
		
		Hashtable sparams = new Hashtable();
		sparams.Add("position", _card_face_cs.cardWood.woods[num].transform.localPosition - 
            new Vector3(0, 10, 0) * AppConfig.Instance.dialogsMulty);
		
		sparams.Add("time", 0.5f);
		sparams.Add("isLocal", true);
		sparams.Add("easetype", iTween.EaseType.easeOutCirc);
		sparams.Add("oncomplete", "RemoveFinished");
		sparams.Add("oncompletetarget", _card_face_cs.cardWood.gameObject);
		sparams.Add("oncompleteparams", num);
		iTween.MoveTo(_card_face_cs.cardWood.woods[num].gameObject, sparams);	
		
		TweenAlpha.Begin(_card_face_cs.cardWood.woods[num].gameObject, 0.5f, 0f);
	}
	#endregion

	#region update

	private void OnDisable() 
	{
	}


	#endregion	
}
