using UnityEngine;

// The deck's save-card slot (Deck.Slot_cs), open when the "save_card" booster is on (Deck.SaveCardMode).
// A click on the empty slot puts the open card aside in it; a click on the slot holding a card lays that card
// back on the open slot. The Deck moves the cards, then the slot tells the level: SaveCardMove with type
// "save" or "use" (Game keeps its undo history from it).
public class DeckSlot : MonoBehaviour
{
	public delegate void SendEvent(GameEventArgs event_data);
	public event SendEvent SaveCardMove;

	[HideInInspector]
	public Deck deck;

	// the card put aside, null while the slot is empty
	[HideInInspector]
	public Card card;

	private bool _active = false;

	public void Activate()
	{
		_active = true;
		NGUITools.SetActive(gameObject, true);
	}

	private void OnClick()
	{
		Clicked();
	}

	// a click on the slot or on the card lying in it
	public void Clicked()
	{
		if(!_active || deck == null || LevelModel.Instance.is_paused)
		{
			return;
		}
		deck.SaveSlotClicked();
	}

	// moved_card: the card that went into the slot ("save") or out of it ("use")
	public void SendMove(string type, Card moved_card)
	{
		if(SaveCardMove != null)
		{
			GameEventArgs gea = new GameEventArgs();
			gea.type = type;
			gea.selected_card = moved_card;
			SaveCardMove(gea);
		}
	}
}
