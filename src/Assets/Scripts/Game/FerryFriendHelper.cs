using UnityEngine;
using System.Collections;


// A friend sails in to help (Game.ShowFriendHelper adds it below the screen and hands it the Deck): the friend
// adds the level's extra cards (AppConfig.FRIEND_HELPER[level].cards_add) to the deck, sails away and is removed.
public class FerryFriendHelper : MonoBehaviour
{
	public UILabel cards_label;

	[HideInInspector]
	public Deck deck;

	void Start()
	{
		if(cards_label != null)
		{
			cards_label.text = string.Empty;
		}
		StartCoroutine(HelpIE());
	}

	private IEnumerator HelpIE()
	{
		Vector3 hidden = transform.localPosition;
		Vector3 shown = hidden + new Vector3(0f, 250f * AppConfig.Instance.dialogsMulty, 0f);

		TweenPosition.Begin(gameObject, 0.8f, shown).method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(1f);

		AddCards();
		yield return new WaitForSeconds(1.5f);

		TweenPosition.Begin(gameObject, 0.8f, hidden).method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(0.8f);

		Destroy(gameObject);
	}

	private void AddCards()
	{
		int level = LevelModel.Instance.current_level;
		if(deck == null || !AppConfig.Instance.FRIEND_HELPER.ContainsKey(level))
		{
			return;
		}

		int quantity = AppConfig.Instance.FRIEND_HELPER[level].cards_add;
		if(quantity < 1)
		{
			return;
		}

		// the level adds them as it adds a booster's cards (Game.AddBoosters): the deck's counter back, the
		// end-level buttons away
		GameEventArgs gea = new GameEventArgs();
		gea.type = AppConfig.Instance.FRIEND_BOOST_EXTRA_CARDS;
		gea.int_data = quantity;
		AppModel.Instance.Updated(gea);
		LevelModel.Instance.has_friend_helped = true;

		if(cards_label != null)
		{
			cards_label.text = "+" + quantity;
		}
	}
}
