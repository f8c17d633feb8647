using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Abstract base that concrete friend and party backends derive from. C# lets only the declaring
/// class invoke a field-like event, so subclasses fire these events through the protected Raise
/// methods below rather than calling the events directly.
/// </summary>
public abstract class IFriendService
{
    /// <summary>
    /// Every event starts with an empty handler, so the Raise methods can invoke it without a null
    /// check even when nothing has subscribed. Only this class can assign these fields, and the
    /// initial no-op can never be unsubscribed, so an invocation never hits a null delegate.
    /// </summary>
    public event Action<List<Friend>> OnFriendsList = _ => { };
	public event Action<Friend> OnFriendUpdated = _ => { };
	public event Action<Friend> OnFriendAdded = _ => { };
	public event Action<Friend> OnFriendRemoved = _ => { };
	public event Action<bool> OnAddFriendRequest = _ => { };
    public event Action<FriendRequest> OnRemoveFriendRequest = _ => { };
    public event Action<List<FriendRequest>> OnReceivedFriendRequests = _ => { };
    public event Action<List<PartyMemberInvite>> OnReceivedPartyMemberInvites = _ => { };
    public event Action<PartyMemberInvite> OnPartyMemberInviteUpdated = _ => { };
    public event Action<PartyMember> OnPartyMemberLeft = _ => { };
    public event Action OnPartyMemberInvitesChanged = () => { };

    public event Action<List<PartyMember>> OnReceivedPartyMembers = _ => { };
    public event Action<PartyMember> OnAddPartyMember = _ => { };
    public event Action<PartyMember> OnRemovePartyMember = _ => { };
    public event Action<PartyMember> OnUpdatePartyMember = _ => { };
    public event Action<PartyMember> OnPartyMemberHasInvitePower = _ => { };
    public event Action OnPartyMembersChanged = () => { };
    public event Action<PartyMember> OnNewPartyHost = _ => { };
    public event Action<bool> OnUpdateYouArePartyHost = _ => { };
    public event Action<bool> OnUpdateYouHavePartyInvite = _ => { };
    public event Action<PartyMember> OnPartyMemberKicked = _ => { };

	/// <summary>
	/// Unlike the other lists, this one has no initializer and stays null until a subclass assigns
	/// it, so readers must handle null before the first friends list arrives.
	/// </summary>
	public List<Friend> Friends;

	public List<FriendRequest> FriendRequests = new List<FriendRequest>();

    protected List<KickedFromPartyNotificationListData> kickedNotifications_ = new List<KickedFromPartyNotificationListData>();
    /// <summary>
    /// Returns the same list instance the subclass fills, so callers see later changes and can also
    /// modify it; there is no setter to swap the list.
    /// </summary>
    public List<KickedFromPartyNotificationListData> KickedNotifications { get { return kickedNotifications_; } }

    public List<string> RecentFriendRequests = new List<string>();
    /// <summary>
    /// Null until a game mode is assigned; readers must handle that case.
    /// </summary>
    public GameMode GameMode { get; set; } = null;
    public List<PartyInvite> PartyInvites = new List<PartyInvite>();
    /// <summary>
    /// Null while there is no pending invite.
    /// </summary>
    public PartyInvite PendingPartyInvite { get; set; } = null;
    public List<PartyMemberInvite> PartyMemberInvites = new List<PartyMemberInvite>();

    public List<PartyMember> PartyMembers = new List<PartyMember>();
    public List<PartyChatMessageData> PartyChatMessages = new List<PartyChatMessageData>();

    protected bool IAmPartyHost_ = false;
    protected bool IHavePartyInvitePower_ = false;

    /// <summary>
    /// Read-only views of flags that subclasses set. Changing a flag raises no event by itself; the
    /// matching Raise method has to be called separately.
    /// </summary>
    public bool IAmPartyHost { get { return IAmPartyHost_; } }
    public bool IHavePartyInvitePower { get { return IHavePartyInvitePower_; } }

    public event Action<PartyInvite> OnRemovePartyInvite = _ => { };
    public event Action<PartyResponse> OnPartyResponseSent = _ => { };
    public event Action<PartyInvite> OnAddPartyInvite = _ => { };
    public event Action OnKickedFromParty = () => { };
    public event Action OnRemovedKick = () => { };
    public event Action<Friend, FriendChatMessage> OnFriendChatMessage = (_, __) => { };

    protected bool inParty_ = false;

    public event Action<bool> OnPartyStatusChanged = _ => { };
    public event Action OnPartyJoinFailed = () => { };
    public event Action<PartyChatMessageData> OnPartyChatMessage = _ => { };
    public event Action<int> OnPartyLobbyTypeChanged = _ => { };
    public event Action OnUserRejoinedLobbyTooQuickly = () => { };
    public event Action<int, int, int> OnHostSetPartyConfigs = (_, __, ___) => { };

    /// <summary>
    /// Updating inParty_ does not fire OnPartyStatusChanged; a subclass must call
    /// RaiseOnPartyStatusChanged itself.
    /// </summary>
    public bool InParty { get { return inParty_; } }

    public event Action<int> OnRequestShowChat = _ => { };
    public event Action OnRequestShowNotifications = () => {};
    public event Action<string> OnRequestShowAddFriend = _ => { };


	/// <summary>
	/// Invokes the on friends list action
	/// </summary>
	/// <param name="list">List.</param>
	protected void RaiseOnFriendsList (List<Friend> list) => OnFriendsList(list);

	/// <summary>
	/// Invokes the on friend updated action
	/// </summary>
	/// <param name="friend">Friend.</param>
	protected void RaiseOnFriendUpdated(Friend friend) => OnFriendUpdated(friend);

	/// <summary>
	/// Invokes the on friend added action
	/// </summary>
	/// <param name="friend">Friend.</param>
	protected void RaiseOnFriendAdded(Friend friend) => OnFriendAdded(friend);

	/// <summary>
	/// Invokes the on friend removed action
	/// </summary>
	/// <param name="friend">Friend.</param>
	protected void RaiseOnFriendRemoved(Friend friend) => OnFriendRemoved(friend);

	/// <summary>
	/// Invokes the on add friend request action
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	protected void RaiseOnAddFriendRequest(bool success) => OnAddFriendRequest(success);

    /// <summary>
    /// Receives the single request that was removed; subscribers keeping their own copy of
    /// FriendRequests must drop it themselves.
    /// </summary>
    protected void RaiseOnRemoveFriendRequest(FriendRequest request) => OnRemoveFriendRequest(request);

    /// <summary>
    /// Receives only the list given by the subclass; whether it holds all requests or only new ones
    /// depends on the caller.
    /// </summary>
    protected void RaiseOnReceivedFriendRequests(List<FriendRequest> newRequests) => OnReceivedFriendRequests(newRequests);

    /// <summary>
    /// Invokes the received party member invites event
    /// </summary>
    /// <param name="newInvites">New invites.</param>
    protected void RaiseOnReceivedPartyMemberInvites(List<PartyMemberInvite> newInvites) => OnReceivedPartyMemberInvites(newInvites);

    /// <summary>
    /// Invokes the party member invite updated action
    /// </summary>
    /// <param name="partyMemberInvite">Party member invite.</param>
    protected void RaiseOnPartyMemberInviteUpdated(PartyMemberInvite partyMemberInvite) => OnPartyMemberInviteUpdated(partyMemberInvite);

    /// <summary>
    /// Invokes the party member left event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnPartyMemberLeft(PartyMember partyMember) => OnPartyMemberLeft(partyMember);

    /// <summary>
    /// Invokes the party member invites changed event
    /// </summary>
    protected void RaiseOnPartyMemberInvitesChanged() => OnPartyMemberInvitesChanged();

    /// <summary>
    /// Invokes the received party members event
    /// </summary>
    /// <param name="members">Members.</param>
    protected void RaiseOnReceivedPartyMembers(List<PartyMember> members) => OnReceivedPartyMembers(members);

    /// <summary>
    /// Invokes the add party member event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnAddPartyMember(PartyMember partyMember) => OnAddPartyMember(partyMember);

    /// <summary>
    /// Invokes the remove party member event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnRemovePartyMember(PartyMember partyMember) => OnRemovePartyMember(partyMember);

    /// <summary>
    /// Invokes the update party member event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnUpdatePartyMember(PartyMember partyMember) => OnUpdatePartyMember(partyMember);

    /// <summary>
    /// Invokes the party member has invite power event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnPartyMemberHasInvitePower(PartyMember partyMember) => OnPartyMemberHasInvitePower(partyMember);

    /// <summary>
    /// Invokes the party members changed event
    /// </summary>
    protected void RaiseOnPartyMembersChanged() => OnPartyMembersChanged();

    /// <summary>
    /// Invokes the new party host event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnNewPartyHost(PartyMember partyMember) => OnNewPartyHost(partyMember);

    /// <summary>
    /// Invokes the update you are party host event
    /// </summary>
    /// <param name="youAreHost">If set to <c>true</c> you are host.</param>
    protected void RaiseOnUpdateYouArePartyHost(bool youAreHost) => OnUpdateYouArePartyHost(youAreHost);

    /// <summary>
    /// Invokes the update you have party invite event
    /// </summary>
    /// <param name="youCanInvite">If set to <c>true</c> you can invite.</param>
    protected void RaiseOnUpdateYouHavePartyInvite(bool youCanInvite) => OnUpdateYouHavePartyInvite(youCanInvite);

    /// <summary>
    /// Invokes the on party member kicked event
    /// </summary>
    /// <param name="partyMember">Party member.</param>
    protected void RaiseOnPartyMemberKicked(PartyMember partyMember) => OnPartyMemberKicked(partyMember);

    /// <summary>
    /// Invokes the remove party invite event
    /// </summary>
    /// <param name="invite">Invite.</param>
    protected void RaiseOnRemovePartyInvite(PartyInvite invite) => OnRemovePartyInvite(invite);

    /// <summary>
    /// Fired with the response value alone; the invite it answered is not passed along.
    /// </summary>
    protected void RaiseOnPartyResponseSent(PartyResponse response) => OnPartyResponseSent(response);

    /// <summary>
    /// Invokes the add party invite event
    /// </summary>
    /// <param name="invite">Invite.</param>
    protected void RaiseOnAddPartyInvite(PartyInvite invite) => OnAddPartyInvite(invite);

    /// <summary>
    /// Takes no arguments; subscribers must read KickedNotifications or other state for details.
    /// </summary>
    protected void RaiseOnKickedFromParty() => OnKickedFromParty();

    protected void RaiseOnRemovedKick() => OnRemovedKick();

    /// <summary>
    /// Both the friend and the message are passed, so one handler can route messages from every
    /// conversation.
    /// </summary>
    protected void RaiseOnFriendChatMessage(Friend friend, FriendChatMessage message) => OnFriendChatMessage(friend, message);
    /// <summary>
    /// The bool is the new in-party state and is passed as given, even if it equals the previous
    /// value.
    /// </summary>
    protected void RaiseOnPartyStatusChanged(bool inParty) => OnPartyStatusChanged(inParty);

    protected void RaiseOnPartyJoinFailed() => OnPartyJoinFailed();
    protected void RaiseOnPartyChatMessage(PartyChatMessageData m) => OnPartyChatMessage(m);
    /// <summary>
    /// The lobby type reaches subscribers as a raw int without any checking here.
    /// </summary>
    protected void RaiseOnPartyLobbyTypeChanged(int i) => OnPartyLobbyTypeChanged(i);
    protected void RaiseOnUserRejoinedLobbyTooQuickly() => OnUserRejoinedLobbyTooQuickly();

    /// <summary>
    /// This is the only public Raise method, so code outside the service hierarchy can fire
    /// OnHostSetPartyConfigs as well. The arguments go to subscribers unchanged, in the order
    /// brand, gameMode, result.
    /// </summary>
    public void RaiseOnHostSetPartyConfigs(int brand, int gameMode, int result) => OnHostSetPartyConfigs(brand, gameMode, result);

    /// <summary>
    /// The int is passed to subscribers unchanged as a friend id.
    /// </summary>
    protected void RaiseOnRequestShowChat(int friendId) => OnRequestShowChat(friendId);
    protected void RaiseOnRequestShowNotifications() => OnRequestShowNotifications();
    protected void RaiseOnRequestShowAddFriend(string name) => OnRequestShowAddFriend(name);

    /// <summary>
    /// Clears local lists of data this service is managing.
    /// </summary>
    public abstract void ClearLists();

    /// <summary>
    /// Gets the number of friends online.
    /// </summary>
    /// <returns>The number of friends online.</returns>
    public abstract int GetNumberOfFriendsOnline();

    /// <summary>
    /// Gets the friend conversation.
    /// </summary>
    /// <returns>The friend conversation.</returns>
    /// <param name="friend">Friend.</param>
    public abstract FriendConversation GetFriendConversation(Friend friend);

    /// <summary>
    /// Invites the player to party.
    /// </summary>
    /// <param name="username">Username.</param>
    public abstract void InvitePlayerToParty(string username);

    /// <summary>
    /// Gets the total number of unread messages.
    /// </summary>
    /// <returns>The total number of unread messages.</returns>
    public abstract int GetTotalNumberOfUnreadMessages();

    /// <summary>
    /// Gets the number of unread messages from a friend.
    /// </summary>
    /// <returns>The number of unread messages.</returns>
    /// <param name="friend">Friend.</param>
    public abstract int GetNumberOfUnreadMessages(Friend friend);

    /// <summary>
    /// Marks a conversation as read
    /// </summary>
    /// <param name="friend">Friend.</param>
    public abstract void MarkFriendConversationAsRead(Friend friend);

    /// <summary>
    /// Determines if a conversation is read
    /// </summary>
    /// <returns><c>true</c>, if friend conversation read was ised, <c>false</c> otherwise.</returns>
    /// <param name="friend">Friend.</param>
    public abstract bool IsFriendConversationRead(Friend friend);
    /// <summary>
    /// Overload keyed by account id, for callers that have no Friend object.
    /// </summary>
    public abstract bool IsFriendConversationRead(int accountId);

    /// <summary>
    /// Send a friend request.
    /// </summary>
    /// <param name="name">Name.</param>
    public abstract void InviteFriend(string name);

    /// <summary>
    /// Gets the friend which was most recently invited usign a username, and returns null otherwise.
    /// </summary>
    /// <returns>The name of the most recent friend which received an invite via username, null otherwise.</returns>
    public abstract string GetMostRecentFriendInvitedUserName();

    /// <summary>
    /// Clears the cached most recent friend invite.
    /// </summary>
    public abstract void ClearMostRecentFriendInvitedUserName();

    /// <summary>
    /// Companion to GetMostRecentFriendInvitedUserName and ClearMostRecentFriendInvitedUserName;
    /// the exact storage is up to the subclass.
    /// </summary>
    public abstract void AddFriendToRecentlyInvitedList(string username);

    /// <summary>
	/// Removes a friend from the list.
	/// </summary>
	/// <param name="friend">Friend.</param>
	public abstract void RemoveFriend(Friend friend);

    public abstract void AcceptFriendRequest(FriendRequest request);
    public abstract void DeclineFriendRequest(FriendRequest request);

    /// <summary>
    /// Responds to a party invite, either with accept or decline.
    /// </summary>
    /// <param name="invite">Invite.</param>
    /// <param name="response">Response.</param>
    public abstract void SendPartyInviteResponse(PartyInvite invite, PartyResponse response);

    public abstract void SendFriendMessage(Friend friend, string message);

    /// <summary>
    /// Its outcome can be reported through RaiseOnHostSetPartyConfigs with the same brand and
    /// gameMode, plus a result value.
    /// </summary>
    public abstract void HostSetPartyConfig(int brand, int gameMode);

    /// <summary>
    /// Creates a party with the friend as the host.
    /// </summary>
    public abstract void CreateParty();

    /// <summary>
    /// Leaves the current party.
    /// </summary>
    public abstract void LeaveParty();

    /// <summary>
    /// Resets the party service to default state.
    /// </summary>
    public abstract void ResetParty();

    /// <summary>
    /// Starts the party game.
    /// </summary>
    /// <param name="gameMode">Game mode.</param>
    public abstract void StartPartyGame(int gameMode);

    /// <summary>
    /// Gives the host power to another member.
    /// </summary>
    /// <param name="member">Member.</param>
    public abstract void GiveHost(PartyMember member);

    /// <summary>
    /// Gives the invite power to another member.
    /// </summary>
    /// <param name="member">Member.</param>
    public abstract void GiveInvitePermissions(PartyMember member);

    /// <summary>
    /// Kicked members can be reported through RaiseOnPartyMemberKicked.
    /// </summary>
    public abstract void Kick(PartyMember member);

    /// <summary>
    /// Pairs with RaiseOnRemovedKick, which takes no arguments.
    /// </summary>
    public abstract void RemoveKick();

    public abstract void RequestShowNotifications();

    /// <summary>
    /// The request-show methods are abstract, and their matching Raise methods are protected, so a
    /// subclass decides whether and when subscribers hear about the request.
    /// </summary>
    public abstract void RequestShowChat(int friendId);

    public abstract void RequestShowAddFriend(string name);
}
