/*
 * Shows the message history with the friend given to SetFriend and appends messages that
 * FriendService reports while this object is enabled. SetFriend copies the conversation's messages
 * into a new list. Messages for other friends, or messages that arrive before any SetFriend, are
 * ignored.
 */
using System.Collections.Generic;

/// The messages of the conversation with one friend, in the chat panel; new ones are added as they come.
public class FriendConversationListController : ListController<FriendChatMessage>
{
    public FriendChatMessageListItem MessageListItemTemplate;
    private Friend friend_;

    private void OnEnable()
    {
        // Handlers are attached only when the service exists. OnDisable detaches them, so a hidden
        // chat stops adding items.
        if (GlobalServiceLocator.FriendService != null)
        {
            GlobalServiceLocator.FriendService.OnFriendChatMessage += HandleOnFriendChatMessage;
        }
    }

    private void OnDisable()
    {
        if (GlobalServiceLocator.FriendService != null)
        {
            GlobalServiceLocator.FriendService.OnFriendChatMessage -= HandleOnFriendChatMessage;
        }
    }

    public void SetFriend(Friend friend)
    {
        friend_ = friend;
        FriendConversation conversation = GlobalServiceLocator.FriendService.GetFriendConversation(friend);
        SetListData(conversation == null ? null : new List<FriendChatMessage>(conversation.GetMessages()), MessageListItemTemplate);
    }

    private void HandleOnFriendChatMessage(Friend friend, FriendChatMessage message)
    {
        // Friends are matched by AccountId, not by reference, so a different Friend object for the
        // same account still counts.
        if (friend_ != null && friend.AccountId == friend_.AccountId)
        {
            AddListData(message, MessageListItemTemplate);
        }
    }
}
