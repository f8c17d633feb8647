/*
 * Runs the popup where the player picks who to invite to the party. Show activates it, fills the
 * Available list with eligible friends, hooks the list and input events, and clears the name
 * field. Clicking an item moves it between the Available and Selected lists, with Selected capped
 * at 50. A typed name can also be added, even one not on the friends list. Invite sends one
 * request per selected name. Both Invite and Cancel destroy the popup, and OnDestroy removes the
 * listeners.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartyInvitePopupController : UIController
{
	public PartyMemberInviteableListController AvailableToAddList;

	public PartyMemberInviteableListController SelectedToAddList;

	public PartyMemberInviteableListItem ListItemTemplate;

	public Button ButtonInvite;

	public Button ButtonCancel;

	public Button ButtonAddUserManual;

	public TextMeshProUGUI ButtonInviteText;

	public TextMeshProUGUI AvailablePlayersLabel;

	public TextMeshProUGUI PlayersToInviteLabel;

	public TMP_InputField UserNameInputField;

	private const int MAX_INVITES = 50;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		PreloadSounds(new[] { "Sound/Common/ClickSound", "Sound/Common/Error" });
	}

	public PartyInvitePopupController Show()
	{
		base.gameObject.SetActive(value: true);
		RebuildLists();
		InitializeListeners();
		ResetUserNameInputField();
		return this;
	}

	private void InitializeListeners()
	{
		if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			// Enter-to-submit is wired only off mobile, and RemoveListeners applies the same test
			// so the add and remove stay paired.
			UserNameInputField.onSubmit.AddListener(HandleOnSubmit);
		}
		AvailableToAddList.OnItemChosen += AvailableToAddList_OnItemChosen;
		SelectedToAddList.OnItemChosen += SelectedToAddList_OnItemChosen;
		// If the player is kicked while the popup is open, the popup destroys itself.
		GlobalServiceLocator.FriendService.OnKickedFromParty += Close;
	}

	private void RemoveListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnKickedFromParty -= Close;
		}
		AvailableToAddList.OnItemChosen -= AvailableToAddList_OnItemChosen;
		SelectedToAddList.OnItemChosen -= SelectedToAddList_OnItemChosen;
		if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			UserNameInputField.onSubmit.RemoveListener(HandleOnSubmit);
		}
	}

	private void RebuildLists()
	{
		Debug.Log("PartyInvitePopupController - rebuilding lists");
		AvailableToAddList.Clear();
		SelectedToAddList.Clear();
		// Only friends that pass IsFriendAvailableToJoin appear. Each one gets a fresh instance of
		// the template.
		GlobalServiceLocator.FriendService.Friends.FindAll(IsFriendAvailableToJoin).ForEach(delegate(Friend f)
		{
			AvailableToAddList.AddListItem(Object.Instantiate(ListItemTemplate), f);
		});
		UpdateHeaders();
	}

	public void HandleButtonInviteClicked()
	{
		PlaySound("Sound/Common/ClickSound");
		// Destroy takes effect at the end of the frame, so the buttons are disabled first to block
		// a second click in the meantime.
		DisableButtons();
		InviteSelectedPlayers();
		Close();
	}

	public void HandleButtonCloseClicked()
	{
		PlaySound("Sound/Common/ClickSound");
		DisableButtons();
		Close();
	}

	public void SetUserInviteButtonManualEnabled(string entry)
	{
		ButtonAddUserManual.interactable = entry.Length > 0;
	}

	public void HandleButtonInviteUserManualClicked()
	{
		PlaySound("Sound/Common/ClickSound");
		// Input is lowercased, and every comparison below also lowercases the other side, so "Ann"
		// matches "ann".
		string username = UserNameInputField.text.ToLower();
		if (username.Length < 1)
		{
			return;
		}
		// At 50 selected names the method does nothing, with no sound and no dialog.
		if (SelectedToAddList.GetListData().Count < 50)
		{
			Friend friend = AvailableToAddList.GetListData().Find((Friend s) => s.UserName.ToLower() == username);
			if (friend != null)
			{
				Debug.LogFormat("PartyInvitePopup: Adding manually entered existing user '{0}' to invite list.", username);
				// Moving the name through the same handler as a click removes it from Available
				// and refreshes the headers. The index argument is not read there.
				AvailableToAddList_OnItemChosen(0, friend);
				ResetUserNameInputField();
			}
			else if (SelectedToAddList.GetListData().Find((Friend s) => s.UserName.ToLower() == username) != null)
			{
				Debug.LogFormat("PartyInvitePopup: Manually entered user '{0}' has already been added to the Selected for Invite list.", username);
				PlaySound("Sound/Common/Error");
				ShowDialog(l10n("GUI_PARTY_CANNOT_INVITE_TITLE"), l10n("GUI_PARTY_ALREADY_ADDED_TO_INVITE_LIST"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();
			}
			else if (GlobalServiceLocator.FriendService.PartyMembers.Find((PartyMember s) => s.Username.ToLower() == username) != null)
			{
				Debug.LogFormat("PartyInvitePopup: Manually entered user '{0}' has already been invited to the party.", username);
				PlaySound("Sound/Common/Error");
				ShowDialog(l10n("GUI_PARTY_CANNOT_INVITE_TITLE"), l10n("GUI_PARTY_ALREADY_IN_PARTY_LIST"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();
			}
			else
			{
				Debug.LogFormat("PartyInvitePopup: Adding manually entered virtual friend '{0}' to invite list.", username);
				// The entry is built only from the typed name and the fixed arguments shown. It is
				// not on the friends list, so the Contains check in
				// AvailableToAddList_OnItemChosen skips the removal step.
				Friend data = new Friend(username, -1, ActivityStatus.Online, false);
				AvailableToAddList_OnItemChosen(0, data);
				ResetUserNameInputField();
			}
		}
	}

	public void HandleOnSubmit(string text)
	{
		// The key checks let only an Enter press trigger a manual add. Escape on the same frame,
		// or a blank or whitespace-only text, does nothing.
		if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform && !Input.GetKeyDown(KeyCode.Escape) && (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter) || GlobalServiceLocator.ApplicationService.IsMobilePlatform) && !string.IsNullOrEmpty(text.Trim()))
		{
			Debug.Log("Submitting new name invite.");
			HandleButtonInviteUserManualClicked();
		}
	}

	private void AvailableToAddList_OnItemChosen(int idx, Friend friend)
	{
		// When Selected already holds 50 names, the only effect is the error sound.
		if (SelectedToAddList.GetListData().Count < 50)
		{
			Debug.LogFormat("PartyInvitePopup: Adding friend '{0}' to invite list.", friend.UserName);
			if (AvailableToAddList.GetListData().Contains(friend))
			{
				AvailableToAddList.RemoveListItem(friend);
			}
			SelectedToAddList.AddListItem(Object.Instantiate(ListItemTemplate), friend);
			UpdateHeaders();
		}
		else
		{
			PlaySound("Sound/Common/Error");
		}
	}

	private void SelectedToAddList_OnItemChosen(int idx, Friend friend)
	{
		Debug.LogFormat("PartyInvitePopup: Removing friend '{0}' from invite list.", friend.UserName);
		SelectedToAddList.RemoveListItem(friend);
		// A removed name always goes back to Available. That includes a manually typed name that
		// was never a friend.
		AvailableToAddList.AddListItem(Object.Instantiate(ListItemTemplate), friend);
		UpdateHeaders();
	}

	public void InviteSelectedPlayers()
	{
		foreach (Friend listDatum in SelectedToAddList.GetListData())
		{
			GlobalServiceLocator.FriendService.InvitePlayerToParty(listDatum.UserName);
		}
	}

	private void UpdateHeaders()
	{
		// With 3 available and 2 selected, "%x%" becomes 3 in the first label, and the second gets
		// 2 for "%x%" and 50 for "%y%".
		AvailablePlayersLabel.SetText(l10n("GUI_AVAILABLE_PLAYERS").Replace("%x%", AvailableToAddList.GetListData().Count.ToString()));
		PlayersToInviteLabel.SetText(l10n("GUI_INVITE_LIST").Replace("%x%", SelectedToAddList.GetListData().Count.ToString()).Replace("%y%", 50.ToString()));
		SetInviteButton();
	}

	private void SetInviteButton()
	{
		// Invite is clickable only while at least one name is selected. Its text uses the parsed
		// hex colour then, and gray otherwise.
		bool flag = SelectedToAddList.GetListData().Count > 0;
		ButtonInvite.interactable = flag;
		ButtonInviteText.color = (flag ? "#FDBF2DFF".ParseColor() : Color.gray);
	}

	private bool IsFriendAvailableToJoin(Friend f)
	{
		// Offline friends are excluded. An eligible friend either has no invite under their exact
		// username, or their last invite ended Denied, Failed, Kicked or Left. A Canceled or
		// pending invite keeps them out.
		if (f.Status == ActivityStatus.Online || f.Status == ActivityStatus.Active || f.Status == ActivityStatus.AFK)
		{
			PartyMemberInvite partyMemberInvite = GlobalServiceLocator.FriendService.PartyMemberInvites.Find((PartyMemberInvite m) => m.Username == f.UserName);
			if (partyMemberInvite == null)
			{
				return true;
			}
			if (partyMemberInvite.Status == PartyMemberInviteStatus.Denied || partyMemberInvite.Status == PartyMemberInviteStatus.Failed || partyMemberInvite.Status == PartyMemberInviteStatus.Kicked || partyMemberInvite.Status == PartyMemberInviteStatus.Left)
			{
				return true;
			}
		}
		return false;
	}

	private void ResetUserNameInputField()
	{
		UserNameInputField.text = string.Empty;
		SetUserInviteButtonManualEnabled(string.Empty);
		if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			// Off mobile, focus returns to the field so another name can be typed right away.
			UserNameInputField.ActivateInputField();
		}
	}

	private void DisableButtons()
	{
		EnableButton(ButtonInvite, ButtonInviteText, enable: false);
		EnableButton(ButtonCancel, null, enable: false);
	}

	private void EnableButton(Button button, TextMeshProUGUI text, bool enable)
	{
		button.interactable = enable;
		if (text != null)
		{
			text.color = (enable ? Color.white : Color.grey);
		}
	}

	public void Close()
	{
		// Destroying the object triggers OnDestroy, which unsubscribes the listeners.
		if (base.gameObject != null)
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}
}
