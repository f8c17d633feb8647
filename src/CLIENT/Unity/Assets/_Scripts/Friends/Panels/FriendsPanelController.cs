/*
 * Switches the friends panel between no view, the friends list, the chat panel and the
 * notifications list, deriving each child's active state from one mode. Choosing a friend in the
 * list opens the chat with that friend and marks the conversation read. FriendService events send
 * the view back to the friends list when the chatting friend is removed, keep the open chat read
 * as messages arrive, and report a friend request's result in a dialog. Subscriptions are made in
 * Start after services initialize.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// The friends panel of the home scene: the friends list, the chat with one friend and the
/// notifications (friend requests, party invites), one view at a time.
public class FriendsPanelController : UIController
{
    public enum ViewMode
    {
        None,
        Friends,
        Chat,
        Notifications
    }

    public FriendsListController FriendsList;
    public BaseFriendChatPanelController ChatPanel;
    public NotificationsListController NotificationsList;
    public Button CloseButton;

    public ViewMode viewMode = ViewMode.None;

    private void Awake()
    {
        // Runs in Awake, before Start waits for the services, so the panel starts with all three
        // views hidden.
        SetViewMode(ViewMode.None);
    }

    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
        FriendsList.OnItemChosen += HandleOnFriendChosen;
        ChatPanel.OnRequestRemoveFriend += HandleOnRequestRemoveFriend;
        GlobalServiceLocator.FriendService.OnFriendRemoved += HandleOnFriendRemoved;
        GlobalServiceLocator.FriendService.OnFriendChatMessage += HandleOnFriendChatMessage;
        GlobalServiceLocator.FriendService.OnAddFriendRequest += HandleOnAddFriendRequest;
    }

    private void OnDestroy()
    {
        if (GlobalServiceLocator.FriendService != null)
        {
            GlobalServiceLocator.FriendService.OnFriendRemoved -= HandleOnFriendRemoved;
            GlobalServiceLocator.FriendService.OnFriendChatMessage -= HandleOnFriendChatMessage;
            GlobalServiceLocator.FriendService.OnAddFriendRequest -= HandleOnAddFriendRequest;
        }
    }

    /// The tabs as the home scene's buttons open them: 0 the notifications, 1 the friends.
    public void ShowView(int tab)
    {
        // Any tab other than 0 opens the friends list; for example, both 1 and 2 give
        // ViewMode.Friends.
        SetViewMode(tab == 0 ? ViewMode.Notifications : ViewMode.Friends);
    }

    public void OpenFriendsToChat(int friendId)
    {
        Friend friend = GlobalServiceLocator.FriendService.Friends.Find(f => f.AccountId == friendId);
        // An id missing from the current friends list falls back to the friends view instead of
        // opening a chat with no friend.
        if (friend == null)
        {
            ShowView(1);
            return;
        }
        // The chat panel gets its friend before it is activated, and the conversation is marked
        // read, so the list's unread count for that friend is refreshed.
        ChatPanel.Friend = friend;
        FriendsList.MarkAsRead(friend);
        SetViewMode(ViewMode.Chat);
    }

    public void OnCloseButtonClicked()
    {
        PlaySound("Sound/Common/ClickSound");
        SetViewMode(ViewMode.None);
    }

    private void SetViewMode(ViewMode mode)
    {
        // With None, all three views are hidden; each other mode shows exactly one of them.
        viewMode = mode;
        FriendsList.gameObject.SetActive(mode == ViewMode.Friends);
        ChatPanel.gameObject.SetActive(mode == ViewMode.Chat);
        NotificationsList.gameObject.SetActive(mode == ViewMode.Notifications);
    }

    private void HandleOnFriendChosen(int index, Friend friend)
    {
        OpenFriendsToChat(friend.AccountId);
    }

    private void HandleOnRequestRemoveFriend()
    {
        SetViewMode(ViewMode.Friends);
    }

    private void HandleOnFriendRemoved(Friend friend)
    {
        // Compared by AccountId. A removal matters only when it is the friend whose chat is
        // currently open.
        if (viewMode == ViewMode.Chat && ChatPanel.Friend != null && ChatPanel.Friend.AccountId == friend.AccountId)
        {
            SetViewMode(ViewMode.Friends);
        }
    }

    private void HandleOnFriendChatMessage(Friend friend, FriendChatMessage message)
    {
        // Messages for the friend whose chat is open are marked read as they arrive, so their
        // unread count doesn't build up while the chat is visible.
        if (viewMode == ViewMode.Chat && ChatPanel.Friend != null && ChatPanel.Friend.AccountId == friend.AccountId)
        {
            FriendsList.MarkAsRead(friend);
        }
    }

    private void HandleOnAddFriendRequest(bool success)
    {
        // The invited name is read and then cleared before the branch, so both outcomes consume
        // it.
        string name = GlobalServiceLocator.FriendService.GetMostRecentFriendInvitedUserName();
        GlobalServiceLocator.FriendService.ClearMostRecentFriendInvitedUserName();
        if (success)
        {
            // Only a successful request adds the name to the recently invited list.
            GlobalServiceLocator.FriendService.AddFriendToRecentlyInvitedList(name);
            // The %name% placeholder in the localized text is replaced with the invited name.
            ShowDialog(l10n("GUI_FRIEND_REQUEST_SENT"), l10n("GUI_FRIEND_REQUEST_SENT_TO").Replace("%name%", name), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();
        }
        else
        {
            PlaySound("Sound/Common/Error");
            ShowDialog(l10n("GUI_FRIEND_REQUEST_FAILED"), l10n("GUI_FRIEND_USER_NOT_FOUND").Replace("%name%", name), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
    }
}
