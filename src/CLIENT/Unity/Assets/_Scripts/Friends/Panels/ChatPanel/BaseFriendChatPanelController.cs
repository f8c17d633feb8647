/*
 * Chat panel bound to one Friend. Assigning a different Friend calls Invalidate, which sets the
 * name label and the conversation list, clears the input and sets whether the input can be used.
 * Friend updates are matched by AccountId. When the friend is offline, the input cannot be used
 * and the placeholder text changes. Submitted text is trimmed and sent only to a friend who is not
 * offline. SetFocusToChatBox does nothing here; subclasses override it.
 */
using TMPro;
using UnityEngine.EventSystems;
using System;
using UnityEngine;

public class BaseFriendChatPanelController : UIController
{
    public TextMeshProUGUI PlayerName;
    public TMP_InputField chatInput;
    public TextMeshProUGUI PlaceholderLabel;
    public FriendConversationListController ListController;
    protected Friend friend_;
    
    /// <summary>
    /// Defaults to a no-op and is raised before the friend is removed.
    /// </summary>
    public Action OnRequestRemoveFriend = () => { };


    // Use this for initialization
    void Start()
    {
        chatInput.onSubmit.AddListener(HandleOnSubmit);

        GlobalServiceLocator.FriendService.OnFriendUpdated += HandleOnFriendUpdated;
        SetFocusToChatBox();
    }

    
    private void OnDestroy()
    {
        GlobalServiceLocator.FriendService.OnFriendUpdated -= HandleOnFriendUpdated;
    }

    
    private void HandleOnFriendUpdated(Friend friend)
    {
        // The incoming friend is matched by AccountId, but the status checked is that of the
        // stored friend_.
        if ((friend_ != null) && (friend != null) && (friend.AccountId == friend_.AccountId))
        {
            if (friend_.Status == ActivityStatus.Offline)
            {
                if (chatInput != null)
                {
                    chatInput.text = string.Empty;                            
                }
            }
            SetInputTextIsInteractable();
        }
    }
    

    public void HandleClickFriendActionsButton()
    {
        PlaySound("Sound/Common/ClickSound");

        // In the OK/Cancel dialog, button 1 removes the friend and any other button returns focus
        // to the chat box.
        DialogController d = this.ShowDialog(l10n("GUI_FRIEND_BUTTON_REMOVE"), l10n("GUI_FRIEND_REMOVE_DIALOG").Replace("%name%", friend_.UserName), DialogDetails.IconType.QUESTION, DialogDetails.Preset.OK_CANCEL);
        d.AutoClose();

        d.OnButtonActivated += (button) => {
            switch (button)
            {
                case 1:
                    this.RemoveFriend();
                    break;

                default:
                    this.SetFocusToChatBox();
                    break;
            }
        };
    }

    private void RemoveFriend()
    {
        // Raised even when friend_ is null, before the service call.
        this.OnRequestRemoveFriend();
        if (friend_ != null)
        {
            GlobalServiceLocator.FriendService.RemoveFriend(friend_);
        }
    }

    public void OnValueChanged(string value)
    {
        // Newlines are stripped so the chat input stays on one line.
        if (chatInput.text.Contains("\n") || chatInput.text.Contains("\r"))
        {
            string strippedText = chatInput.text.RemoveNewLines();
            chatInput.text = strippedText;
        }
    }
    
    public void HandleOnEndEdit(string text)
    {
    }

    public void HandleOnSubmit(string text)
    {

        // Escape clears the input and sends nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Escape Key");
            chatInput.text = string.Empty;
            return;
        }

        // Text that is empty or only whitespace is cleared without being sent.
        if (string.IsNullOrEmpty(text.Trim()))
        {
            chatInput.text = string.Empty;
        }
        else
        {
            Debug.Log("Messaged this: " + text.Trim());
            // For an offline friend this plays the error sound, and the text is still cleared
            // below.
            if(friend_.Status != ActivityStatus.Offline ) GlobalServiceLocator.FriendService.SendFriendMessage(friend_, text.Trim());
            else PlaySound("Sound/Common/Error");
            chatInput.text = string.Empty;
        }
        SetFocusToChatBox();
    }

    public Friend Friend
    {
        get
        {
            return this.friend_;
        }
        set
        {
            // Compares references, so assigning the same Friend again does not clear the input.
            if (this.friend_ != value)
            {
                this.friend_ = value;
                this.Invalidate();
            }
        }
    }

    private void Invalidate()
    {
        // A null friend leaves the current labels and input unchanged.
        if (friend_ == null) return;
        this.PlayerName.text = friend_.UserName;
        this.ListController.SetFriend(friend_);
        this.chatInput.text = "";
        SetInputTextIsInteractable();
    }

    private void SetInputTextIsInteractable()
    {
        if (friend_ != null && chatInput != null)
        {
            this.chatInput.interactable = friend_.Status != ActivityStatus.Offline;
            if (PlaceholderLabel != null)
            {
                // The placeholder explains why the input cannot be used when the friend is
                // offline.
                string placeholderText = friend_.Status != ActivityStatus.Offline ? l10n("GUI_CHAT_ENTER_YOUR_CHAT_MESSAGE_HERE") : l10n("GUI_FRIEND_CHAT_OFFLINE");
                PlaceholderLabel.SetText(placeholderText);
                SetFocusToChatBox();
            }
        }
    }
	
	public virtual void SetFocusToChatBox()
	{
	}
}
