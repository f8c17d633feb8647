/*
 * Keeps the friends list in step with FriendService. After the services finish initializing, it
 * subscribes to the service's friend events and fills the list from the current Friends; OnDestroy
 * unsubscribes from them. Removals and updates go straight to the base list's RemoveListItem and
 * InvalidateListItemData, and a new chat message only refreshes that friend's item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// The friends panel's list of friends, kept up to date from FriendService. Choosing a friend
/// raises OnItemChosen; marking a conversation read raises OnFriendsListControllerNotificationsUpdated.
public class FriendsListController : ListController<Friend>
{
    public FriendsListItem FriendsListItemTemplate;
    public Action OnFriendsListControllerNotificationsUpdated = () => { };

    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        GlobalServiceLocator.FriendService.OnFriendsList += HandleOnFriendsList;
        GlobalServiceLocator.FriendService.OnFriendAdded += HandleOnFriendAdded;
        GlobalServiceLocator.FriendService.OnFriendRemoved += RemoveListItem;
        GlobalServiceLocator.FriendService.OnFriendUpdated += InvalidateListItemData;
        GlobalServiceLocator.FriendService.OnFriendChatMessage += HandleOnFriendChatMessage;
        // The current list is loaded here once, because OnFriendsList may already have fired
        // before these handlers were attached.
        HandleOnFriendsList(GlobalServiceLocator.FriendService.Friends);
    }

    private void OnDestroy()
    {
        if (GlobalServiceLocator.FriendService != null)
        {
            GlobalServiceLocator.FriendService.OnFriendsList -= HandleOnFriendsList;
            GlobalServiceLocator.FriendService.OnFriendAdded -= HandleOnFriendAdded;
            GlobalServiceLocator.FriendService.OnFriendRemoved -= RemoveListItem;
            GlobalServiceLocator.FriendService.OnFriendUpdated -= InvalidateListItemData;
            GlobalServiceLocator.FriendService.OnFriendChatMessage -= HandleOnFriendChatMessage;
        }
    }

    public void MarkAsRead(Friend friend)
    {
        // The order matters. The service marks the conversation read first, then the item is
        // refreshed, then listeners are told, so anything reacting sees the updated state.
        GlobalServiceLocator.FriendService.MarkFriendConversationAsRead(friend);
        InvalidateListItemData(friend);
        OnFriendsListControllerNotificationsUpdated();
    }

    private void HandleOnFriendsList(List<Friend> friends)
    {
        SetListData(friends, FriendsListItemTemplate);
    }

    private void HandleOnFriendAdded(Friend friend)
    {
        // Skips a friend already shown (compared by reference with each item's Data), so a
        // repeated add event doesn't list the friend twice.
        if (listItems.Find(item => item.Data == friend) == null)
        {
            AddListData(friend, FriendsListItemTemplate);
        }
    }

    private void HandleOnFriendChatMessage(Friend friend, FriendChatMessage message)
    {
        InvalidateListItemData(friend);
    }
}
