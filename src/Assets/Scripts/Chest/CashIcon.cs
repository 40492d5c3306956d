/*
 * Keeps a label showing the player's cash by subscribing to PlayerModel.DataUpdate while enabled
 * and unsubscribing when disabled.
 */
using AssemblyCSharp;

using UnityEngine;

public class CashIcon : MonoBehaviour
{
	public UILabel label;

	void OnEnable()
	{
		PlayerModel.Instance.DataUpdate += this.UpdateCash;
		this.UpdateCash();
	}

	public void UpdateCash()
	{
		this.label.text = PlayerModel.Instance.player.cash.ToString();
	}

	private void OnDisable()
	{
		PlayerModel.Instance.DataUpdate -= this.UpdateCash;
	}
}
