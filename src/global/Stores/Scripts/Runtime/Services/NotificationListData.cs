/*
 * Data holders for notification list entries: the base carries the user name, message, button
 * labels and accept/decline callbacks, and subclasses add the friend request or party invite
 * involved.
 */
using System;

public class NotificationListData
{
    public string UserName;
    public string Message;
    public string AcceptString;
    public string DeclineString;
    public Action OnAccept;
    public Action OnDecline;
}

public class FriendRequestNotificationListData : NotificationListData
{
    public FriendRequest FriendRequest;
}

public class PartyInviteNotificationListData : NotificationListData
{
    public PartyInvite PartyInvite;
}

public class KickedFromPartyNotificationListData : NotificationListData
{

}
