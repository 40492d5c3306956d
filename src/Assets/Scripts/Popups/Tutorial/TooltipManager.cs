using UnityEngine;

// A booster's tooltip, on the tooltip prefab beside its TipPrice: title, price with its currency, description,
// placed over the pressed button (offset and size are the callers' layout numbers).
public class TooltipManager : MonoBehaviour
{
	public void Init(Transform anchor, string title, string currency, string price, string description, float offset, float size)
	{
		TipPrice tip = GetComponent<TipPrice>();
		tip.DressMe(title, price, description, anchor.localPosition + new Vector3(0f, offset + size, 0f) * AppConfig.Instance.dialogsMulty);
		tip.ShowIcon(currency == "coins" ? "coin" : currency);
	}
}
