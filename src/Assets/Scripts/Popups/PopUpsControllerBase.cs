using UnityEngine;

// A scene's popup manager: opens the scene's panels by name, owns the waiting overlay and the shared UI sound.
// Showing a panel activates it, hands it what it shows (Dress) and sends it the "Show" message.
// Panels close themselves (they deactivate their own GameObject), so opening one never hides another:
// the callers that replace their own panel hide it themselves (Tutorial, GameOver, Result).
public class PopUpsControllerBase : MonoBehaviour
{
	public GameObject[] panels;		// the scene's popups, each known by its GameObject name
	public WaitingManager waiting;	// the "please wait" overlay
	public AudioSource audioSource;	// the shared UI sound source (this object's own AudioSource if unset)

	public virtual AudioSource Audio_Source
	{
		get { return audioSource; }
	}

	protected virtual void Awake()
	{
		if (audioSource == null)
			audioSource = GetComponent<AudioSource>();
		// the scene's controller answers the server failures reported through AppConfig
		AppConfig.Instance.popupsController = this;
	}

	public void ShowPanel(string panel_id)
	{
		Open(panel_id, null, null);
	}

	public void ShowPanel(ClickSenderEvent cse)
	{
		Open(cse.panel_id, cse, null);
	}

	// a panel opened from inside another popup (the shops), over it
	public virtual void ShowAdditionalPanel(string panel_id)
	{
		Open(panel_id, null, null);
	}

	// how many of the scene's popups are open now
	public int ActivatedPopUps()
	{
		int count = 0;
		if (panels != null)
		{
			foreach (GameObject panel in panels)
			{
				if (panel != null && panel.activeSelf)
					count++;
			}
		}
		return count;
	}

	protected GameObject FindPanel(string panel_id)
	{
		if (panels != null && !string.IsNullOrEmpty(panel_id))
		{
			foreach (GameObject panel in panels)
			{
				if (panel != null && panel.name == panel_id)
					return panel;
			}
		}
		return null;
	}

	protected void Open(string panel_id, ClickSenderEvent cse, GameEventArgs gea)
	{
		GameObject panel = FindPanel(panel_id);
		if (panel == null)
		{
			Debug.LogWarning("[PopUpsController] no panel named " + panel_id);
			return;
		}
		NGUITools.SetActive(panel, true);
		Dress(panel, cse, gea);
		panel.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
	}

	// Hands a panel the data of the event that opens it; the panels of one scene only are dressed by its controller.
	protected virtual void Dress(GameObject panel, ClickSenderEvent cse, GameEventArgs gea)
	{
		// the friends picker (panel "invite"): an invite, or the gift named by the event's id
		SelectFriendsDialog friends = panel.GetComponent<SelectFriendsDialog>();
		if (friends != null)
		{
			string gift = (cse != null && !string.IsNullOrEmpty(cse.id)) ? cse.id : "invite";
			if (friends.pop_ups_controller == null)
				friends.pop_ups_controller = this;
			friends.forGift = gift;
			friends.DressMe(gift);
		}
	}
}
