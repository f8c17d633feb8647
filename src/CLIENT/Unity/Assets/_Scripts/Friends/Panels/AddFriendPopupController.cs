/*
 * Popup that validates a typed or prefilled username and sends a friend invite through
 * FriendService. AddFriend trims the name, checks its length, then checks self, friend limit,
 * existing friend and pending request in that order. An invalid name shows an error dialog with
 * one message. A valid name sends the invite, clears the field, runs OnSuccess and closes the
 * popup.
 */
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using System;

public class AddFriendPopupController : UIController
{
    public TMP_InputField InputField;
    /// <summary>
    /// The friend count at which new invites are refused.
    /// </summary>
    private const int MAX_FRIENDS = 1000;
	/// <summary>
	/// Defaults to a no-op, so it can be invoked without a null check.
	/// </summary>
	public Action OnSuccess = () => { };
	bool closeOnSuccess = true;

	void Start()
    {
        InputField.onSubmit.AddListener(HandleSubmitInput);

        if(!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
            this.InputField.ActivateInputField();
    }

    private void Close()
    {
        GameObject.Destroy(this.gameObject);
    }


    public void HandleSubmitInput(string s)
    {
        // If Escape is pressed in the same frame, the submit is ignored.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Escape Key");
            return;
        }

        this.AddFriend(s);
	}

	public void PrepopulateFriendName(string s)
	{
		// An empty name is ignored. Otherwise the field is filled and locked so the user cannot
		// edit it.
		if (s.Length < 1) return;
		InputField.text = s;
		InputField.interactable = false;
		closeOnSuccess = true;
	}

	public void OnClickAdd()
    {
        PlaySound("Sound/Common/ClickSound");

        string s = this.InputField.text;
        this.AddFriend(s);
    }


    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }
    

    private void AddFriend(string friendName)
    {
        friendName = friendName.Trim();
        bool isValid = true;
        string title = l10n("GUI_FRIEND_REQUEST_FAILED");
        string msg = string.Empty;

        // Length is measured after trimming and must be 3 to 20. A later failing check replaces
        // this message, so a name that is both too short and your own reports the self error.
        if (friendName.Length < 3 || friendName.Length > 20)
        {
            msg = l10n("GUI_ERROR_REG_USERNAME_LENGTH");
            isValid = false;
        }

        if (IsMe(friendName))
        {
            msg = l10n("GUI_FRIEND_CANNOT_FRIEND_SELF");
            isValid = false;
        }
        else if (AtMaxFriends())
        {
            msg = l10n("FriendLimitReached");
            isValid = false;
        }
        else if (IsFriend(friendName))
        {
            // The name in the message is shown in upper case.
            msg = l10n("GUI_FRIEND_ALREADY_FRIENDED").Replace("%name%", friendName.ToUpper());
            isValid = false;
        }
        else if (IsRecentlyRequestedFriend(friendName))
        {
            msg = l10n("GUI_FRIEND_INVITE_PENDING").Replace("%name%", friendName.ToUpper());
            isValid = false;
        }

        if (isValid)
        {
            Debug.LogFormat("Requesting add new friend: {0}" , friendName);
            GlobalServiceLocator.FriendService.InviteFriend(friendName);
            InputField.text = "";

			OnSuccess();
			if(closeOnSuccess) Close();
        }
        else
        {
            PlaySound("Sound/Common/Error");
            this.ShowDialog(title, msg, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
    }

    private bool IsMe(string friendName)
    {
        // All name comparisons here are case-insensitive, done by lowercasing both sides.
        return GlobalServiceLocator.UserService.UserInfo.Username.ToLower() == friendName.ToLower();
    }


    private bool AtMaxFriends()
    {
        return GlobalServiceLocator.FriendService.Friends.Count >= MAX_FRIENDS;
    }


    private bool IsFriend(string friendName)
    {
        Friend f = GlobalServiceLocator.FriendService.Friends.Find(s => s.UserName.ToLower() == friendName.ToLower());
        return f != null;
    }


    private bool IsRecentlyRequestedFriend(string friendName)
    {
        // The name is lowercased before the lookup, so it matches entries stored in lowercase
        // form.
        return GlobalServiceLocator.FriendService.RecentFriendRequests.Contains(friendName.ToLower());
    }

}
