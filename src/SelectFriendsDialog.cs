/*
 * Shows a popup that lists friends as checkbox boxes, lets the user filter them by first-name
 * prefix with the touch-screen keyboard, and passes the checked ids to
 * FacebookController.SendGift. DressMe starts ShowIE, which slides the panel in, fills
 * friendstoShow and starts the ShowFriends coroutine, which builds one copy of defFriendBox per
 * id. While searchMode is on, Update polls the keyboard and calls UpdateFriendsList, which
 * refilters friendstoShow and restarts ShowFriends. searchClickAllowed stays false while a build
 * runs, so search toggling and keyboard polling wait for it to finish.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class SelectFriendsDialog : MonoBehaviour
{
	public PopUpsControllerBase pop_ups_controller;
	public UILabel title;
	public UILabel description;
	public UILabel searchText;
	public UILabel searchTextTitle;
	public GameObject scrollBar;
	public GameObject friendsListArea;
	public UIGrid grid;
	public UICheckbox selectAllCheckbox;
	public UILabel selectAllLabel;
	public ClickSender closeButton;
	public ClickSender sendButton;
	public FriendBoxManager defFriendBox;
	public GameObject topArrow;
	public GameObject bottomArrow;
	[HideInInspector]
	public string forGift; // FOR wich gift we open this dialog
	[HideInInspector]
	public bool autoselectAll;

	private bool gridInited = false;
	private List<FriendBoxManager> friendsBoxes;
	private bool searchMode = false;
	private bool searchClickAllowed;
	private string originalSearchText;
	/// <summary>
	/// Update switches this between "|" and empty every searchPostfixChangeDelta seconds to draw a
	/// blinking caret after the typed text.
	/// </summary>
	private string searchPostfix = string.Empty;
	private float searchLastTimePostfixChange;
	private float searchPostfixChangeDelta = 0.5f;
	private TouchScreenKeyboard keyboard;
	private List<string> friendstoShow;
	/// <summary>
	/// Longer lists are shuffled and trimmed to this count by RandomizeFriendsList.
	/// </summary>
	private int maxFriends = 50; // Max friends that show in one page
	private string _gift_type;
	
	public void Start()
	{
		this.selectAllLabel.text = TextUtil.Instance.GetText("text_selectAll");
		this.closeButton.MouseClick += CloseMe;
		this.sendButton.MouseClick += this.Send;
		this.InitSpecialElements();
	}

	void OnEnable()
	{
		
	}
	
	private IEnumerator ShowIE()
	{
		// The panel starts half a screen to the right (scaled by pixelSize) and, after one frame,
		// iTween moves it to the centre over 0.2 s; z stays at -30.
		this.transform.localPosition = new Vector3((Screen.width * 0.5f) * AppConfig.Instance.pixelSize, 0, -30f);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -30f));
		settings.Add("islocal", true);
		settings.Add("time", 0.2f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.gameObject, settings);
		
		this.SetAllFriendsToShow();
		this.searchText.text = TextUtil.Instance.GetText("text_searchBox");
		this.autoselectAll = true;
		
		// With no facebook friends the list is filled but no boxes are built.
		if (PlayerModel.Instance.facebook_friends != null && PlayerModel.Instance.facebook_friends.Count > 0)
		{
			if (this.friendsBoxes != null && this.friendsBoxes.Count > 0)
				this.CleanFriendsList();
			this.StartCoroutine(ShowFriends());
		}

		this.selectAllLabel.MakePixelPerfect();
	}

	public void DressMe(string gift_type)
	{
		// ShowIE runs only up to its first yield here, so _gift_type is set before ShowFriends and
		// OnSelectAll read it.
		this.StartCoroutine(ShowIE());

		this._gift_type = gift_type;
		// Any non-empty type other than "invite" gets the gift wording; empty or "invite" gets the
		// invite wording.
		if (this._gift_type != string.Empty && this._gift_type != "invite")
		{
			this.title.text = TextUtil.Instance.GetText("label_sendGift");
			this.description.text = TextUtil.Instance.GetText("info_sendGift");
			this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_sendToAll"));
		}
		else
		{
			this.title.text = TextUtil.Instance.GetText("label_invite");
			this.description.text = TextUtil.Instance.GetText("info_invite");
			this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"));
		}
		
		this.searchText.text = TextUtil.Instance.GetText("text_searchBox");
	}
	
	private void Send(ClickSenderEvent cse)
	{
		this.DoAction("Send");
	}
	
	/// <summary>
	/// "Send" sends the checked friends; "StartSearch" toggles search mode, but only when no list
	/// build is running; any other value does nothing.
	/// </summary>
	public void DoAction(string actionType = "")
	{
		if (actionType == "Send")
		{
			if (this.friendsBoxes == null || this.friendsBoxes.Count == 0)
			{
				Debug.LogWarning("[SelectFriendsDialog] [DoAction] this.initedFriends NOT inited or COUNT = 0");
				return;
			}
			// Send to all friends
			// Check if any friends selected
			List<string> selectedFriends = new List<string>();
			// Ids are collected in display order.
			foreach (FriendBoxManager fbm in this.friendsBoxes)
			{
				if (fbm.checkbox.isChecked)
					selectedFriends.Add(fbm.friendData.user_id);
			}
			if (selectedFriends.Count > 0)
				this.SendToFriends(selectedFriends);
			else
				Debug.LogWarning("Select at least one friend");
		}

		if (actionType == "StartSearch" && this.searchClickAllowed)
		{
			if(!this.searchMode)
			{
				// EnableSearch 
				this.searchMode = true;
				this.EnableSearchMode();
				
			}
			else
			{
				// Close search;
				this.searchMode = false;
				this.DisableSearchMode();
			}
			// Only the select-all checkbox is reset here; individual boxes are left to their own
			// state.
			this.selectAllCheckbox.isChecked = false;
		}
	}
	
	private void SendToFriends(List<string> ids)
	{
		// Ids are comma-joined, e.g. ["12","34"] becomes "12,34".
		FacebookController.Instance.SendGift(string.Join(",", ids.ToArray()), this.forGift);
		this.CloseMe();
	}
	
	private void CloseMe(ClickSenderEvent cse = null)
	{
		// The click sound plays only when a controller with an audio source is assigned.
		if (pop_ups_controller != null && pop_ups_controller.Audio_Source)
			pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));

		this.autoselectAll = true;
		
		NGUITools.SetActive(this.gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
	
	private IEnumerator ShowFriends()
	{
		// Blocks search toggling and keyboard polling until the build completes at the end.
		this.searchClickAllowed = false;

		UIScrollBar bar = this.scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = this.scrollBar.GetComponent<UIPanel>();
		// The scroll bar is hidden while boxes are built and fades in at the end.
		barPanel.alpha = 0;
		NGUITools.SetActive(this.defFriendBox.gameObject, false);

		// The flag keeps cell sizes from being multiplied again on every rebuild, which would
		// compound the scale.
		if (!gridInited)
		{
			gridInited = true;
			this.grid.cellWidth *= AppConfig.Instance.dialogsMulty;
			this.grid.cellHeight *= AppConfig.Instance.dialogsMulty;
		}
		// If the shuffle throws, the error is logged and the untrimmed list is shown.
		if (this.friendstoShow.Count > maxFriends)
		{
			try
			{
				RandomizeFriendsList();
			}
			catch (Exception e)
			{
				Debug.LogError("[RandomizeFriendsList] Exception " + e.Message);
			}
		}

		yield return new WaitForEndOfFrame();

		this.CleanFriendsList();
		this.friendsBoxes = new List<FriendBoxManager>();
		int counter = 0;
		for (int i = 0; i < this.friendstoShow.Count; i++)
		{
			GameObject go = Instantiate(this.defFriendBox.gameObject) as GameObject;
			go.transform.parent = this.grid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			FriendBoxManager man = go.GetComponent<FriendBoxManager>();
			// Ids come from facebook_friends keys, so this lookup finds each one unless the
			// dictionary changed since filtering.
			man.friendData = PlayerModel.Instance.facebook_friends[this.friendstoShow[i]];
			man.Init();
			this.friendsBoxes.Add(man);
			NGUITools.SetActive(go, true);
			
			counter++;
			// Every six boxes the grid is laid out and the coroutine waits a frame, e.g. 14
			// friends wait after boxes 6 and 12, and the last two are laid out below.
			if (counter >= 6)
			{
				this.grid.repositionNow = true;
				bar.scrollValue = 0.001f;
				yield return new WaitForEndOfFrame();
				counter = 0;
			}			
		}
		
		this.grid.repositionNow = true;
		bar.scrollValue = 0.001f;
		yield return new WaitForEndOfFrame();
		
		// Alpha steps 0.2, 0.4, 0.6, 0.8, 1.0 over five frames.
		for (int i = 1; i <= 5; i++)
		{
			barPanel.alpha = i/5.0f;
			yield return new WaitForEndOfFrame();
		}
		
		if (this.autoselectAll)
		{
			this.selectAllCheckbox.isChecked = true;
			this.OnSelectAll();
			this.autoselectAll = false;
		}

		// Arrows appear only when 11 or more friends are listed.
		if (this.friendstoShow.Count < 11)
		{
			NGUITools.SetActive(this.topArrow, false);
			NGUITools.SetActive(this.bottomArrow, false);
		}
		else
		{
			NGUITools.SetActive(this.topArrow, true);
			NGUITools.SetActive(this.bottomArrow, true);
		}

		this.searchClickAllowed = true;
	}
	
	/// <summary>
	/// Empty text clears the list while searching, or restores the full list otherwise. Non-empty
	/// text keeps friends whose first name starts with it, ignoring case: "an" matches "Anna" but
	/// not "Joanna". Gift mode keeps only ids in friends; invite mode keeps only ids not in
	/// friends, which is wider than the random_friends set used by SetAllFriendsToShow.
	/// </summary>
	private void UpdateFriendsList(string searchText)
	{
		if (string.IsNullOrEmpty(searchText))
		{
			if (this.searchMode)
			{
				// No text in box - hide list!
				this.CleanFriendsList();
			}
			else
			{
				// Go back to beginning
				this.SetAllFriendsToShow();
				this.CleanFriendsList();
				this.StartCoroutine(this.ShowFriends());
			}
		}
		else
		{
			this.friendstoShow = new List<string>();
			// Check if we have to filter, so facebook friends instead of app friends
			bool isApp = true;
			if (string.IsNullOrEmpty(this.forGift) || this.forGift == "invite")
				isApp = false;
			
			
			foreach (KeyValuePair<string, UserVO> keyval in PlayerModel.Instance.facebook_friends)
			{
				bool right_one = false;
				string first = keyval.Value.FirstName();
				if (first != null && first.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) == 0)
					right_one = true;
				
				if (right_one && isApp && !PlayerModel.Instance.friends.ContainsKey(keyval.Key))
					right_one = false;
				
				if (right_one && !isApp && PlayerModel.Instance.friends.ContainsKey(keyval.Key))
					right_one = false;
				
				if (right_one)
					friendstoShow.Add(keyval.Key);
			}
			
			this.CleanFriendsList();
			this.StartCoroutine(this.ShowFriends());
		}
	}
	
	/// <summary>
	/// Destroys the tracked boxes, then any FriendBoxManager still under the grid that the list
	/// does not hold. DestroyImmediate removes them at once, so the second pass does not find boxes
	/// the first pass already destroyed. The method always ends with an empty list.
	/// </summary>
	private void CleanFriendsList()
	{
		// Clean Friends List
		if (this.friendsBoxes != null)
		{
			for (int i = 0; i < this.friendsBoxes.Count; i++)
			{
				DestroyImmediate(this.friendsBoxes[i].gameObject);
			}
		}
		
		if (this.grid != null)
		{
			try
			{
				FriendBoxManager[] boxes = this.grid.transform.GetComponentsInChildren<FriendBoxManager>();
				foreach (FriendBoxManager fbm in boxes)
					DestroyImmediate(fbm.gameObject);
			}
			catch (Exception e)
			{
				Debug.LogError("[CleanFriendsList] Exeption " + e.Message);
			}
		}
		
		this.friendsBoxes = new List<FriendBoxManager>();
	}
	
	/// <summary>
	/// Scales the scroll bar background height and all four clip-range values of the list panel by
	/// dialogsMulty; Start calls it once, and a second call would scale again.
	/// </summary>
	protected void InitSpecialElements()
	{
		float multy = AppConfig.Instance.dialogsMulty;
		
		// ScrollBar
		UIScrollBar bar = this.scrollBar.GetComponent<UIScrollBar>();
		Vector3 barScale = bar.background.transform.localScale;
		barScale.y *= multy;
		bar.background.transform.localScale = barScale;
		UIPanel areaPanel = this.friendsListArea.GetComponent<UIPanel>();
		Vector4 area = areaPanel.clipRange;
		area *= multy;
		areaPanel.clipRange = area;
	}

	/// <summary>
	/// Copies the select-all state to every box and switches the send label between the "all"
	/// wording and the plain title wording.
	/// </summary>
	private void OnSelectAll()
	{
		if (this.selectAllCheckbox.isChecked)
		{
			this.SelectAll(true);
			if (this._gift_type != string.Empty && this._gift_type != "invite")
				this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_sendToAll"));
			else
				this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"));
		}
		else
		{
			this.SelectAll(false);
			if (this._gift_type != string.Empty && this._gift_type != "invite")
				this.sendButton.SetLabel(TextUtil.Instance.GetText("label_sendGift"));
			else
				this.sendButton.SetLabel(TextUtil.Instance.GetText("label_invite"));
		}
	}
	
	private void SelectAll(bool action)
	{
		// Nothing happens when no boxes are built.
		if (this.friendsBoxes == null || this.friendsBoxes.Count == 0)
			return;
		
		for (int i = 0; i < this.friendsBoxes.Count; i++)
		{
			this.friendsBoxes[i].checkbox.isChecked = action;
		}
	}
	
	private void EnableSearchMode()
	{
		this.searchText.text = string.Empty;
		this.originalSearchText = string.Empty;
		// Update polls this keyboard for text, cancel and done.
		this.keyboard = TouchScreenKeyboard.Open ("");
	}
	
	private void DisableSearchMode()
	{
		// Titles and labels are reset only when searchTextTitle is assigned; the keyboard is
		// closed in every case.
		if (this.searchTextTitle != null)
		{
			if (this._gift_type != string.Empty && this._gift_type != "invite")
			{
				this.searchTextTitle.text = TextUtil.Instance.GetText("info_sendGift");
				this.description.text = TextUtil.Instance.GetText("info_sendGift");
				this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_sendToAll"));
			}
			else
			{
				this.searchTextTitle.text = TextUtil.Instance.GetText("info_invite");
				this.description.text = TextUtil.Instance.GetText("info_invite");
				this.sendButton.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"));
			}
		}
		try
		{
			if (this.keyboard != null)
			{
				this.keyboard.active = false;
				this.keyboard = null;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("DisableSearchMode Exception " + e.Message);
		}

		this.searchMode = false;
	}

	/// <summary>
	/// Cancel restores the placeholder, leaves search and shows the full list. Changed text updates
	/// the label and refilters only when non-empty. Done leaves search; with empty text it also
	/// restores the full list, otherwise the filtered list stays.
	/// </summary>
	void Update()
	{
		// Searching for something
		if (this.searchMode)
		{
			// Animate the postfix
			if (this.searchLastTimePostfixChange + this.searchPostfixChangeDelta < Time.time)
			{
				this.searchLastTimePostfixChange = Time.time;
				if (string.IsNullOrEmpty(this.searchPostfix)) 
					this.searchPostfix = "|";
				else this.searchPostfix = string.Empty;
				this.searchText.text = this.originalSearchText + this.searchPostfix;
			}

			// Detect if something is being changed in the searching area
			if (this.keyboard != null && this.searchClickAllowed)
			{
				if (this.keyboard.wasCanceled)
				{
					// User has cancel
					selectAllCheckbox.isChecked = false;
					searchText.text = TextUtil.Instance.GetText("text_searchBox");
					this.searchMode = false;

					this.DisableSearchMode();
					this.UpdateFriendsList(string.Empty);
				}
				else if (this.originalSearchText != this.keyboard.text)
				{
					// the original text changed! we can check for changes now!
					selectAllCheckbox.isChecked = false;
					this.originalSearchText = string.Empty;
					if (this.keyboard != null && !string.IsNullOrEmpty(keyboard.text))
						this.originalSearchText = this.keyboard.text;
					this.searchText.text = this.originalSearchText + this.searchPostfix;
					
					if (!string.IsNullOrEmpty(this.originalSearchText))
					{
						// Something here, clean the array and show all matching results
						this.UpdateFriendsList(this.originalSearchText);
					}
				}

				// The cancel branch above may already have set keyboard to null through
				// DisableSearchMode.
				if (this.keyboard != null && this.keyboard.done)
				{
					// User is done!
					selectAllCheckbox.isChecked = false;
					searchText.text = originalSearchText;

					// Stop searching
					this.searchMode = false;
					// With text present the filtered list stays; searchMode false stops further
					// polling.
					if (string.IsNullOrEmpty(this.originalSearchText))
					{
						searchText.text = TextUtil.Instance.GetText("text_searchBox");
						selectAllCheckbox.isChecked = false;
						this.DisableSearchMode();
						this.UpdateFriendsList(string.Empty);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Gift mode lists ids found in friends and invite mode lists ids found in random_friends, in
	/// facebook_friends enumeration order.
	/// </summary>
	private void SetAllFriendsToShow()
	{
		this.friendstoShow = new List<string>();

		bool isApp = true;
		if (string.IsNullOrEmpty(this.forGift) || this.forGift == "invite")
			isApp = false;

		foreach (KeyValuePair<string, UserVO> keyval in PlayerModel.Instance.facebook_friends)
		{
			if (!isApp)
			{
				if (PlayerModel.Instance.random_friends.ContainsKey(keyval.Key))
					friendstoShow.Add(keyval.Key);
			}

			else
			{
				if (PlayerModel.Instance.friends.ContainsKey (keyval.Key))
					friendstoShow.Add(keyval.Key);
			}
		}
	}

	private void RandomizeFriendsList()
	{
		for (int i = 0; i < friendstoShow.Count; i++)
		{
			string id = friendstoShow[i];
			// Integer Random.Range excludes its maximum, so newPos runs from 0 to Count-2.
			int newPos = UnityEngine.Random.Range(0, friendstoShow.Count - 1);
			friendstoShow[i] = friendstoShow[newPos];
			friendstoShow[newPos] = id;
		}

		int total = friendstoShow.Count;
		// Removes everything from index maxFriends on, e.g. 80 ids lose 30 and keep 50.
		if (total >= maxFriends)
			friendstoShow.RemoveRange(maxFriends, total - maxFriends);
	}
}
