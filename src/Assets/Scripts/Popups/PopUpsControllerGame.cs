using System.Collections;
using UnityEngine;

// The popup manager of the level scene: panels from game events, the way out of the level,
// the in-level tutorial overlay, and a second sound source for the cards' wood sounds.
public class PopUpsControllerGame : PopUpsControllerBase
{
	public TutorialPanelManager tutorialPanel;
	public AudioSource fakeAudioSource;	// plays while enableFakeAudio is set (the main source if unset)

	[HideInInspector]
	public bool enableFakeAudio;

	private bool _leaving;

	public override AudioSource Audio_Source
	{
		get
		{
			if (enableFakeAudio && fakeAudioSource != null)
			{
				// the second source follows the sound setting of the main one
				fakeAudioSource.mute = audioSource != null && audioSource.mute;
				return fakeAudioSource;
			}
			return audioSource;
		}
	}

	public void ShowPanel(GameEventArgs gea)
	{
		Open(gea.panel_id, null, gea);
	}

	// A shop opened mid-level (undo, joker, booster without cash) or over a paused popup: the level pauses
	// until the shop closes (BuyCash.CloseMe unpauses it).
	public override void ShowAdditionalPanel(string panel_id)
	{
		if (!LevelModel.Instance.is_paused)
			LevelModel.Instance.PauseLevel(true);
		base.ShowAdditionalPanel(panel_id);
	}

	public void GoToMap()
	{
		Leave("MapScene");
	}

	public void GoToPromo()
	{
		Leave("Promo");
	}

	// leaves the level behind the waiting overlay, once
	private void Leave(string scene)
	{
		if (_leaving)
			return;
		_leaving = true;
		StartCoroutine(LeaveIE(scene));
	}

	private IEnumerator LeaveIE(string scene)
	{
		if (waiting != null)
			waiting.FadeIn();
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(scene);
	}

	protected override void Dress(GameObject panel, ClickSenderEvent cse, GameEventArgs gea)
	{
		base.Dress(panel, cse, gea);

		// "end_booster": extra time or extra cards, as the game event says
		EndBoosterPopUp endBooster = panel.GetComponent<EndBoosterPopUp>();
		if (endBooster != null && gea != null)
			endBooster.DressMe(gea.type, gea.resume, gea.game_succes);

		// "wild_cards": the collected wild cards
		WildCardsPanel wildCards = panel.GetComponent<WildCardsPanel>();
		if (wildCards != null)
			wildCards.DressMe();

		// "friendpassed": the player and the friend the Result panel found passed
		FriendPassedDialog friendPassed = panel.GetComponent<FriendPassedDialog>();
		if (friendPassed != null)
		{
			friendPassed.pop_ups_controller = this;
			friendPassed.user1 = PlayerModel.Instance.player;
			Result result = (cse != null && cse.clicked_game_object != null) ? cse.clicked_game_object.GetComponent<Result>() : null;
			if (result != null)
				friendPassed.user2 = result.passedFriend;
		}
	}
}
