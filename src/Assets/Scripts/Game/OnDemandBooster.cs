/*
 * Shows one in-game booster slot: its icon, a price tip while the slot is held, and a
 * zoom-and-sparkle effect. Setting ItemName picks the icon once and hides the slot for
 * booster_locked. It also records the full icon scale as maxSize and 0.65 of it as normalSize.
 * ShowAction tweens the icon to maxSize and 20 units up. When that tween completes, iTween calls
 * ZoomFinished, which flickers the highlight for about a second and then tweens the icon back to
 * normalSize at the origin.
 */
using System.Collections;
using UnityEngine;

public class OnDemandBooster : MonoBehaviour
{
	
	public GameObject tip_pf;
	public GameObject quantity_field_go;
	public UISprite icon;
	public UISprite particles;
	public UISprite highlight;
	
	private string _item_name;
	private QuantityField _quantity_field;
	private GameObject _tip_go;
	private Vector3 maxSize;
	private Vector3 normalSize;
	
	private bool inited;
	
	public QuantityField Quantity_field
	{
		get
		{
			// Looks the component up again on every read.
			this._quantity_field = quantity_field_go.GetComponent<QuantityField>();
			return this._quantity_field;
		}
	}
	
	public string ItemName
	{
		set
		{
			this._item_name = value;
			
			// booster_locked deactivates the slot, but UpdateIcon still runs for it.
			if(value == "booster_locked")
			{
				NGUITools.SetActive(gameObject, false);
			}
			
			UpdateIcon();
		}
	}
	
	void Start()
	{
		ClickSender btn = gameObject.GetComponent<ClickSender>();
		btn.MouseHold += OnMouseHold;
	}
	
	public void ShowAction()
	{
		Hashtable settings = new Hashtable();
		settings.Add("scale", maxSize);
		settings.Add("time", 0.5f);
		settings.Add("islocal", true);
		settings.Add("easetype", iTween.EaseType.easeInOutCirc);
	    // oncomplete names the method as a string on the oncompletetarget object, so renaming
	    // ZoomFinished breaks the callback.
	    settings.Add("oncomplete", "ZoomFinished");
		settings.Add("oncompletetarget", gameObject);
	    iTween.ScaleTo(icon.gameObject, settings);

        settings = new Hashtable();
        settings.Add("position", new Vector3(0,20,0)*AppConfig.Instance.dialogsMulty);
		settings.Add("time", 0.5f);
		settings.Add("islocal", true);
		settings.Add("easetype", iTween.EaseType.easeInOutCirc);
	    iTween.MoveTo(icon.gameObject, settings);
	}
	
	private void ZoomFinished()
	{
		StartCoroutine(ContinueAnimation());
	}
	
	private IEnumerator ContinueAnimation()
	{
		particles.transform.localPosition = icon.transform.localPosition;
		particles.enabled = true;

		this.highlight.transform.localPosition = icon.transform.localPosition;
		// The highlight is centred on the icon and made 15 percent larger than its current scale.
		highlight.transform.localScale = icon.transform.localScale*1.15f;
		highlight.enabled = true;

		// Ten steps of 0.1 seconds give about one second of random highlight alpha between 0.6 and
		// 1.
		for(int y = 0; y < 10; y++)
		{			
			yield return new WaitForSeconds(0.1f);
			this.highlight.alpha = UnityEngine.Random.Range(0.6f, 1f);

		}
		
		particles.enabled = false;
		highlight.enabled = false;		
	    Hashtable settings = new Hashtable();
		settings.Add("scale", normalSize);
		settings.Add("time", 0.5f);
		settings.Add("islocal", true);
		settings.Add("easetype", iTween.EaseType.easeInOutCirc);
	    iTween.ScaleTo(icon.gameObject, settings);

		settings = new Hashtable();
        settings.Add("position", new Vector3(0,0,0));
		settings.Add("time", 0.5f);
		settings.Add("islocal", true);
		settings.Add("easetype", iTween.EaseType.easeInOutCirc);
	    iTween.MoveTo(icon.gameObject, settings);
	}
	
	private void OnMouseHold(ClickSenderEvent cse)
	{
		// The first hold event builds the tip from the item library, with text, price and info
		// keyed by the item name. While the tip exists, only an event whose action is "up" removes
		// it.
		if(this._tip_go == null)
		{
			this._tip_go = NGUITools.AddChild(gameObject, tip_pf);
			TipPrice tip_price = this._tip_go.GetComponent<TipPrice>();
			ItemVO item = AppModel.Instance.items_library[this._item_name];
            string text = TextUtil.Instance.GetText("booster_"+item.name);
			string price = "" + item.price;
            string info = TextUtil.Instance.GetText("info_"+item.name);
			tip_price.DressMe(text, price, info, new Vector3(0, 60, 0));
			tip_price.ShowIcon("cash");
		}
		else
		if(cse.action == "up")
		{
			this.HideTip();
		}
	}
	
	private void HideTip()
	{
		Destroy(this._tip_go);
		this._tip_go = null;
	}
	
	private void UpdateIcon()
	{
		// Runs once; later ItemName sets store the new name but keep the first icon.
		if(this.inited)
			return;
		
		// A name not in this list leaves boss empty, so the sprite name becomes booster_icon_ with
		// nothing after it.
		string boss = string.Empty;
		if(_item_name == "change_open_card")			boss = "wizard";
		if(_item_name == "show_x_cards")					boss = "goblin";
		if(_item_name == "strike_cards")					boss = "dwarf";
		if(_item_name == "remove_selected_card")	boss = "elf";
		if(_item_name == "vertical_explosives")		boss = "viking";
		if(_item_name == "horizontal_explosives")	boss = "dragon";
			
		icon.spriteName = "booster_icon_"+boss;
		
		if(_item_name == "booster_locked")
		{
			icon.spriteName = _item_name;
		}
		
		icon.MakePixelPerfect();
		
		// maxSize is the pixel-perfect scale. normalSize is 0.65 of it, except for the locked
		// icon, which keeps full size.
		this.maxSize = this.icon.transform.localScale;
		
		if( this._item_name != "booster_locked")
			this.icon.transform.localScale *= 0.65f;
		
		this.normalSize = this.icon.transform.localScale;
		
		this.inited = true;
	}
	
}
