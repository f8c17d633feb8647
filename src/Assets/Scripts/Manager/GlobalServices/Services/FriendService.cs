/*
 * Keeps the client's friend list, friend requests, friend chats and party state in step with a
 * game server. The constructor registers one handler per server message type on the network
 * service. Each handler casts the incoming BaseMessage to its concrete type, updates the local
 * lists and raises events for listeners. Public methods mostly just send outgoing messages, though
 * accepting or declining a friend request also changes the local lists at once. Usernames are
 * compared case-insensitively after trimming, SetInParty resets party state, and partyJoinFailed_
 * ties outgoing invite responses to incoming accept results.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using Server;
using Client.Friend;
using Client.Home;
using UnityEngine.UI;

public class FriendService : IFriendService
{
	/// <summary>
	/// Set once in the constructor and used both to register every handler and to send every
	/// outgoing message.
	/// </summary>
	private INetworkService networkService_;

	/// <summary>
	/// Set to true by HandleAcceptedPartyInvite when a join fails while not in a party, and reset
	/// only by sending a Loading response. While it is true, Accept responses are dropped and
	/// Accepted statuses take the failure branch.
	/// </summary>
	private bool partyJoinFailed_ = false;

	/// <summary>
	/// Replaced whenever a UserInformation message arrives and used as the name of the local host
	/// member in SetInParty. A party created before that message has a host member with this
	/// initial text.
	/// </summary>
	private string Username_ = "Uninitialized";

	/// <summary>
	/// Holds the last non-empty name passed to InviteFriend until
	/// ClearMostRecentFriendInvitedUserName runs.
	/// </summary>
	private string mostRecentFriendInvitedUserName = string.Empty;
	/// <summary>
	/// Keyed by friend account id. AddFriendMessage creates an entry here together with one in
	/// ConversationData, and RemoveFriendFromList drops both.
	/// </summary>
	private Dictionary<int, FriendConversation> FriendConversations = new Dictionary<int, FriendConversation>();
	private Dictionary<int, FriendConversationData> ConversationData = new Dictionary<int, FriendConversationData>();
	/// <summary>
	/// Requests the user has accepted locally and that await the server's ConfirmFriendRequest
	/// reply, which is matched to them by AccountId.
	/// </summary>
	private List<FriendRequest> PendingFriendRequests = new List<FriendRequest>();
	/// <summary>
	/// Unread counter for one conversation: raised by one for each stored message and set back to
	/// zero by MarkFriendConversationAsRead.
	/// </summary>
	protected class FriendConversationData
	{
		public int	NumUnreadMessages = 0;
	}

	/// <summary>
	/// The field initializers have already run at this point, so the collections exist before any
	/// handler registered here can fire.
	/// </summary>
	public FriendService(INetworkService networkService) 
	{
		networkService_ = networkService;

		networkService_.RegisterCallback( MessageType.FriendList, HandleFriendList );
		networkService_.RegisterCallback( MessageType.AddFriend, HandleAddFriend );
		networkService_.RegisterCallback( MessageType.RemoveFriend, HandleRemoveFriend );
		networkService_.RegisterCallback( MessageType.FriendsNewUsername, HandleFriendsNewUsername);
		networkService_.RegisterCallback( MessageType.FriendUpdate, HandleFriendUpdate );

		networkService_.RegisterCallback( MessageType.FriendMessage, HandleFriendMessage );
		networkService_.RegisterCallback( MessageType.AddFriendRequest, HandleAddFriendRequest );
		networkService_.RegisterCallback( MessageType.ConfirmFriendRequest, HandleConfirmFriendRequest );
		networkService_.RegisterCallback( MessageType.DeclinedFriendRequest, HandleDeclinedFriendRequest );
		networkService_.RegisterCallback( MessageType.FriendRequestNotification, HandleFriendRequestNotification );
		networkService_.RegisterCallback( MessageType.KickedMeFromParty, HandleKickedFromParty );
		networkService_.RegisterCallback( MessageType.UserRejoinedLobbyTooQuickly, HandleUserRejoinedLobbyTooQuickly );

		networkService_.RegisterCallback(MessageType.HostSetPartyConfigs, HandleOnServerHostSetPartyConfigs);

		//party
		networkService_.RegisterCallback( MessageType.PartyInviteNotification, HandlePartyInviteNotification );
		networkService_.RegisterCallback( MessageType.PartyInvitePowerNotification, HandlePartyInvitePowerNotification );
		networkService_.RegisterCallback( MessageType.PartyInviteFailed, HandlePartyInviteFailed );
		networkService_.RegisterCallback( MessageType.PendingPartyInviteStatus, HandlePendingPartyInviteStatus );
		networkService_.RegisterCallback( MessageType.PartyMemberLeft, HandlePartyMemberLeft );
		networkService_.RegisterCallback( MessageType.YouArePartyHost, HandleYouArePartyHost );
		networkService_.RegisterCallback( MessageType.NewPartyHostNotification, HandleNewPartyHostNotification );
		networkService_.RegisterCallback( MessageType.YouHavePartyInvitePower, HandleYouHavePartyInvitePower);
		networkService_.RegisterCallback( MessageType.CreatePartyLobby, HandleCreatePartyLobby );
		networkService_.RegisterCallback( MessageType.LeaveParty, HandleLeaveParty );
		networkService_.RegisterCallback( MessageType.AcceptedPartyInvite, HandleAcceptedPartyInvite );
		networkService_.RegisterCallback( MessageType.PartyChatMessage, HandlePartyChat );
		networkService_.RegisterCallback( MessageType.PartyMemberKicked, HandlePartyMemberKicked );

		networkService_.RegisterCallback(MessageType.UserInformation, HandleOnUserInformation);
	}

	/// <summary>
	/// Empties every collection but leaves the scalar state alone: party flags, Username_,
	/// PendingPartyInvite, partyJoinFailed_ and the last invited name keep their values.
	/// </summary>
	public override void ClearLists()
	{
		if (Friends != null)
		{
			Friends.Clear();
		}

		if( FriendRequests != null )
		{
			FriendRequests.Clear();
		}

		if( FriendConversations != null )
		{
			FriendConversations.Clear();
		}

		if( ConversationData != null )
		{
			ConversationData.Clear();
		}

		if( PendingFriendRequests != null )
		{
			PendingFriendRequests.Clear();
		}

		if( RecentFriendRequests != null )
		{
			RecentFriendRequests.Clear();
		}

		if( PartyInvites != null )
		{
			PartyInvites.Clear();
		}

		if( PartyMemberInvites != null )
		{
			PartyMemberInvites.Clear();
		}

		if( PartyMembers != null )
		{
			PartyMembers.Clear();
		}

		if( PartyChatMessages != null )
		{
			PartyChatMessages.Clear();
		}

		if (KickedNotifications != null)
		{
			KickedNotifications.Clear();
		}
	}
	
	/// <summary>
	/// Any status other than Offline counts as online. For example, five friends with two Offline
	/// returns 3. A null or empty list returns 0.
	/// </summary>
	public override int GetNumberOfFriendsOnline()
	{
		int ret = 0;
		if( Friends != null && Friends.Count > 0 )
		{
			List<Friend> onlineFriends = Friends.FindAll( f=> f.Status != ActivityStatus.Offline );
			
			if( onlineFriends != null )
			{
				ret = onlineFriends.Count;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns null for a null friend. Otherwise the lookup is by account id, so the result follows
	/// a rename without change.
	/// </summary>
	public override FriendConversation GetFriendConversation( Friend friend )
	{
		if( friend == null )
		{
			return null;
		}
	
		return FriendConversations.GetValue( friend.AccountId );
	}

	/// <summary>
	/// Stores the name before sending so the UI can read it back. Nothing is added to the local
	/// lists until the server replies.
	/// </summary>
	public override void InviteFriend( string name )
	{
		if( string.IsNullOrEmpty( name ) == false )
		{
			//set to inivited name.
			mostRecentFriendInvitedUserName = name;

			networkService_.SendMessage( new FriendAddMessage( name ) );
		}
	}

	public override string GetMostRecentFriendInvitedUserName()
	{
		return this.mostRecentFriendInvitedUserName;
	}

	public override void ClearMostRecentFriendInvitedUserName()
	{
		this.mostRecentFriendInvitedUserName = string.Empty;
	}

	public override void RemoveFriend( Friend friend )
	{
		if( friend != null )
		{
			networkService_.SendMessage( new FriendRemoveMessage( friend.AccountId, friend.UserName ) );
		}
	}

	/// <summary>
	/// Moves the request from FriendRequests to PendingFriendRequests. The Friend object is built
	/// only when HandleConfirmFriendRequest reports success, using the username kept on this
	/// request.
	/// </summary>
	public override void AcceptFriendRequest( FriendRequest request )
	{
		if( request != null )
		{
			networkService_.SendMessage( new FriendConfirmMessage( request.AccountId, request.UserName ) );

			FriendRequests.Remove( request );
			PendingFriendRequests.Add( request );

			RaiseOnRemoveFriendRequest( request );
		}
	}

	/// <summary>
	/// Removes the request locally without waiting for the server. The server's
	/// DeclinedFriendRequest reply only logs.
	/// </summary>
	public override void DeclineFriendRequest( FriendRequest request )
	{
		if( request != null )
		{
			networkService_.SendMessage( new FriendDeclineMessage( request.AccountId ) );

			FriendRequests.Remove( request );

			RaiseOnRemoveFriendRequest( request );
		}
	}

	/// <summary>
	/// Loading, Accept and Deny are handled separately. Loading starts a join and clears the
	/// failure flag, Accept completes the join only if no failure arrived since Loading, and Deny
	/// always discards the invite.
	/// </summary>
	public override void SendPartyInviteResponse( PartyInvite invite, PartyResponse response )
	{
		if( invite == null )
		{
			Debug.LogWarning( "Party Invite was null in SendPartyInviteResponse." );
			return;
		}

		Debug.LogFormat( "Sending party invite response message: Party <b>{0}</b> | Host: <b>{1}</b> | Status <b>{2}</b>", invite.PartyId, invite.HostUsername, response );

		switch( response )
		{
		case PartyResponse.Loading:
			partyJoinFailed_ = false;
			// Keeps a new PartyInvite holding only the party id and host name, instead of keeping
			// a reference to the caller's object.
			PendingPartyInvite = new PartyInvite( invite.PartyId, invite.HostUsername );
			networkService_.SendMessage( new PartyResponseMessage( response, invite.PartyId ) );
			// Marks the party status as joined while loading, before the server confirms, so
			// listeners can react straight away.
			RaiseOnPartyStatusChanged(true);
			RaiseOnPartyResponseSent( response );
			break;

		case PartyResponse.Accept:
			// After a failed join, Accept is dropped without a trace: nothing is sent, the invite
			// stays in PartyInvites and no event is raised.
			if( partyJoinFailed_ == false )
			{
				PendingPartyInvite = null;
				networkService_.SendMessage( new PartyResponseMessage( response, invite.PartyId ) );
				// Matches on PartyId plus the host name lowercased and trimmed, so "Host " and
				// "host" name the same invite.
				PartyInvite oldInvite = PartyInvites.Find( i=>i.PartyId == invite.PartyId && i.HostUsername.ToLower().Trim() == invite.HostUsername.ToLower().Trim() );
				if( oldInvite != null )
				{
					PartyInvites.Remove( oldInvite );
				}
				RaiseOnRemovePartyInvite( invite );
				RaiseOnPartyResponseSent( response );
			}
			break;

		case PartyResponse.Deny:
			PendingPartyInvite = null;
			networkService_.SendMessage( new PartyResponseMessage( response, invite.PartyId ) );
			// Same party id and host-name match as the Accept case, so a denied invite is removed
			// from the list even if the caller passed a different object.
			PartyInvite inviteToRemove = PartyInvites.Find( i=>i.PartyId == invite.PartyId && i.HostUsername.ToLower().Trim() == invite.HostUsername.ToLower().Trim() );
			if( inviteToRemove != null )
			{
				PartyInvites.Remove( inviteToRemove );
			}
			RaiseOnRemovePartyInvite( invite );
			RaiseOnPartyResponseSent( response );
			break;

		default:
			Debug.LogWarningFormat("Unrecognized response: {0}", response);
			break;
		}
	}

	/// <summary>
	/// Only sends the invite. The matching PartyMemberInvite entry is created when the server
	/// answers with PendingPartyInviteStatus or PartyInviteFailed.
	/// </summary>
	public override void InvitePlayerToParty( string username )
	{
		if( string.IsNullOrEmpty( username ) == false )
		{
			networkService_.SendMessage( new PartyInviteMessage( username ) );
		}
	}

	//conversation
	public override int GetTotalNumberOfUnreadMessages()
	{
		int ret = 0;
		// Sums the counters of all conversations. For example, counts of 2 and 3 give 5, and no
		// conversations give 0.
		foreach( KeyValuePair<int, FriendConversationData> info in ConversationData )
		{
			ret += info.Value.NumUnreadMessages;
		}

		return ret;
	}

	/// <summary>
	/// Returns 0 for a null friend or for a friend with no conversation data yet.
	/// </summary>
	public override int GetNumberOfUnreadMessages( Friend friend )
	{
		if( friend != null )
		{
			FriendConversationData info = this.ConversationData.GetValue( friend.AccountId );
			if( info == null )
			{
				return 0;
			}
			else
			{
				return info.NumUnreadMessages;
			}
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Clears only the counter. The messages stored in the FriendConversation stay.
	/// </summary>
	public override void MarkFriendConversationAsRead( Friend friend )
	{
		if( friend != null )
		{
			FriendConversationData info = this.ConversationData.GetValue( friend.AccountId );
			if( info != null )
			{
				info.NumUnreadMessages = 0;
			}
		}
	}

	/// <summary>
	/// A null friend counts as read. Otherwise this defers to the account-id overload.
	/// </summary>
	public override bool IsFriendConversationRead( Friend friend )
	{
		return friend == null || IsFriendConversationRead( friend.AccountId );
	}

	/// <summary>
	/// A conversation with no data, or with a counter below 1, counts as read.
	/// </summary>
	public override bool IsFriendConversationRead( int accountId )
	{
		FriendConversationData info = this.ConversationData.GetValue( accountId );
		return info == null || info.NumUnreadMessages < 1;
	}

    /// <summary>
    /// The server's answer arrives as a HostSetPartyConfigs message and is passed on by
    /// HandleOnServerHostSetPartyConfigs.
    /// </summary>
    public override void HostSetPartyConfig(int brand, int gameMode)
    {
		Debug.LogFormat("Sending HostSetPartyConfig message to server: brand({0}) gameMode({1})", brand, gameMode);
		networkService_.SendMessage(new HostSetPartyConfig(brand, gameMode));
	}

    /// <summary>
    /// Local party state changes only when the server answers with CreatePartyLobby.
    /// </summary>
    public override void CreateParty()
	{
		networkService_.SendMessage( new PartyCreateMessage() );
	}

	/// <summary>
	/// Local cleanup waits for the server's LeaveParty message, which HandleLeaveParty turns into
	/// SetInParty(false).
	/// </summary>
	public override void LeaveParty()
	{
		networkService_.SendMessage( new PartyLeave() );
	}

	public override void StartPartyGame(int gameMode)
	{
		networkService_.SendMessage(new PartyStartMessage(gameMode));
	}

	/// <summary>
	/// The member is named to the server by username. The host flags update locally only when
	/// NewPartyHostNotification arrives.
	/// </summary>
	public override void GiveHost( PartyMember member )
	{
		if( member != null ){
			networkService_.SendMessage( new PartyChangeHostMessage( member.Username ) );
		}
	}

	/// <summary>
	/// Local flags change only when PartyInvitePowerNotification comes back for this member.
	/// </summary>
	public override void GiveInvitePermissions( PartyMember member )
	{
		if( member != null ){
			networkService_.SendMessage( new PartyGiveInvitePrivilegesMessage( member.Username ) );
		}
	}

	public override void Kick( PartyMember member )
	{
		if( member != null ){
			networkService_.SendMessage( new PartyKickMessage( member.Username ) );
		}
	}

	/// <summary>
	/// Stored lowercased so the removals in AddFriendToList and RemoveFriendFromRecentlyInvitedList
	/// match regardless of case; for example, "PlayerOne" is stored as "playerone".
	/// </summary>
	public override void AddFriendToRecentlyInvitedList( string username )
	{
		if( string.IsNullOrEmpty( username ) == false )
		{
			RecentFriendRequests.Add( username.ToLower() );
		}
	}

	#region callback handlers
	/// <summary>
	/// Public entry to the full party cleanup, which also raises the party-status event with false.
	/// </summary>
	public override void ResetParty()
	{
		SetInParty( false );
	}

	/// <summary>
	/// Replaces the whole list with the server's list. The event is raised only for a non-null
	/// list.
	/// </summary>
	protected void HandleFriendList( BaseMessage msg )
	{
		FriendListMessage message = (FriendListMessage)msg;

		this.Friends = message.friends;
		if( Friends != null )
		{
			RaiseOnFriendsList( Friends );
		}
	}

	/// <summary>
	/// Only passes the success flag on to listeners; no list changes here.
	/// </summary>
	protected void HandleAddFriendRequest( BaseMessage msg )
	{
		AddFriendRequestMessage message = (AddFriendRequestMessage) msg;
		RaiseOnAddFriendRequest( message.Success );
	}

	/// <summary>
	/// On success, finds the request by account id and builds the Friend from the stored username
	/// and the status and coven flag from the message. Without a pending match nothing changes. A
	/// failure only logs, and the request stays pending.
	/// </summary>
	protected void HandleConfirmFriendRequest( BaseMessage msg )
	{
		ConfirmFriendRequestMessage message = (ConfirmFriendRequestMessage)msg;
		if( message.Success )
		{
			Debug.Log( "HandleConfirmFriendRequest Success" );
			FriendRequest friendRequest = this.PendingFriendRequests.Find( f=>f.AccountId == message.AccountID );
			if( friendRequest != null )
			{
				Friend friend = new Friend( friendRequest.UserName, message.AccountID, message.Status, message.OwnsCoven );

				this.PendingFriendRequests.Remove( friendRequest );

				AddFriendToList( friend );

				RemoveFriendFromRecentlyInvitedList( friend );
			}
		}
		else
		{
			Debug.Log( "HandleConfirmFriendRequest Failure" );
		}
	}

	protected void HandleDeclinedFriendRequest( BaseMessage msg )
	{
		Debug.Log( "HandleDeclinedFriendRequest" );
	}

	/// <summary>
	/// Messages that are empty after trimming are dropped. The trimmed text is what gets stored,
	/// together with the self-message flag and the timestamp.
	/// </summary>
	protected void HandleFriendMessage( BaseMessage msg )
	{
		Server.FriendMessage message = (Server.FriendMessage)msg;

		if( string.IsNullOrEmpty( message.Message.Trim() ) )
		{
			return;
		}

		FriendChatMessage theMessage = new FriendChatMessage( message.Message.Trim(), message.IsSelfMessage, message.Timestamp );
		AddFriendMessage( message.AccountId, theMessage );
	}

	/// <summary>
	/// Appends the notifications as received, without checking for requests that are already
	/// listed.
	/// </summary>
	protected void HandleFriendRequestNotification( BaseMessage msg )
	{
		FriendRequestNotificationMessage message = (FriendRequestNotificationMessage)msg;
		FriendRequests.AddRange( message.notifications );

		RaiseOnReceivedFriendRequests( message.notifications );

		Debug.LogFormat( "HandleFriendRequestNotification :: you have {0} friend requests.", this.FriendRequests.Count );
	}

	/// <summary>
	/// Resets the party first. At most one kicked notification is queued, so a second kick while
	/// one is still pending adds nothing but still raises the event.
	/// </summary>
	protected void HandleKickedFromParty(BaseMessage msg)
	{
		SetInParty( false );

		//storing in list just in case we transition after we login...
		if( kickedNotifications_.Count < 1 )
		{
			kickedNotifications_.Add( new KickedFromPartyNotificationListData() );
		}

		RaiseOnKickedFromParty();
	}

	/// <summary>
	/// Finds the friend by the old name, case-insensitively, and renames that object in place so
	/// existing references see the new name.
	/// </summary>
	protected void HandleFriendsNewUsername( BaseMessage msg )
	{
		FriendsNewUsernameMessage message = (FriendsNewUsernameMessage)msg;
		if( Friends != null )
		{
			Friend friend = Friends.Find( f=>f.UserName.ToLower().Trim() == message.OldUsername.ToLower().Trim() );
			if( friend != null )
			{
				friend.UserName = message.NewUsername;
				RaiseOnFriendUpdated(friend);
			}
		}
	}

	/// <summary>
	/// Matches by account id and overwrites only the status.
	/// </summary>
	protected void HandleFriendUpdate( BaseMessage msg )
	{
		FriendUpdateMessage message = (FriendUpdateMessage)msg;
		if( Friends != null )
		{
			Friend friend = Friends.Find( f=>f.AccountId == message.AccountID );
			if( friend != null )
			{
				friend.Status = message.Status;
				RaiseOnFriendUpdated(friend);
			}
		}
	}

	protected void HandleAddFriend( BaseMessage msg )
	{
		AddFriendMessage message = (AddFriendMessage)msg;

		if( message.Friend != null )
		{
			AddFriendToList( message.Friend );
		}
	}

	/// <summary>
	/// Skips adding when a friend with the same account id is already listed. The recent-invite
	/// cleanup and the added event still run in that case.
	/// </summary>
	protected void AddFriendToList( Friend friend )
	{
		if( friend != null &&
		    Friends != null )
		{
			if( Friends.Find( f=>f.AccountId == friend.AccountId ) == null )
			{
				Friends.Add( friend );
			}
			RemoveFriendFromRecentlyInvitedList( friend );
			this.RecentFriendRequests.Remove( friend.UserName.ToLower() );
			RaiseOnFriendAdded( friend );
		}
	}

	/// <summary>
	/// Drops the friend together with their conversation and unread counter, so a later re-add
	/// starts with an empty history.
	/// </summary>
	protected void RemoveFriendFromList( Friend friend )
	{
		if( friend != null )
		{
			if( Friends != null )
			{
				Friend oldFriend = Friends.Find( f=>f.AccountId == friend.AccountId );
				if( oldFriend != null )
				{
					Friends.Remove( oldFriend );
				}
			}

			if( FriendConversations.ContainsKey( friend.AccountId ) && FriendConversations.GetValue( friend.AccountId ) != null )
			{
				FriendConversations.Remove( friend.AccountId );
			}

			if( ConversationData.ContainsKey( friend.AccountId ) && ConversationData.GetValue( friend.AccountId ) != null )
			{
				ConversationData.Remove( friend.AccountId );
			}

			RaiseOnFriendRemoved( friend );
		}
	}

	/// <summary>
	/// Lowercases the name to match the form in which AddFriendToRecentlyInvitedList stored it.
	/// </summary>
	protected void RemoveFriendFromRecentlyInvitedList( Friend friend )
	{
		if( friend != null )
		{
			string name = friend.UserName.ToLower();
			if( RecentFriendRequests.Contains( name ) )
			{
				RecentFriendRequests.Remove( name );
			}
		}
	}

	/// <summary>
	/// The server names the friend by account id only, and the removal goes through
	/// RemoveFriendFromList so the chat data is dropped too.
	/// </summary>
	protected void HandleRemoveFriend( BaseMessage msg )
	{
		RemoveFriendMessage message = (RemoveFriendMessage)msg;
		Friend theFriend = Friends.Find( f=>f.AccountId == message.AccountId );
		if( theFriend != null )
		{
			RemoveFriendFromList( theFriend );
		}
	}

	/// <summary>
	/// Sends to the friend's username with trimmed text. Nothing is stored locally here;
	/// conversations grow only from incoming FriendMessage packets.
	/// </summary>
	public override void SendFriendMessage( Friend friend, string message )
	{
		if( friend != null && string.IsNullOrEmpty( message.Trim() ) == false )
		{
			networkService_.SendMessage( new Client.Friend.FriendMessage( friend.UserName, message.Trim() ) );
		}
	}

    /// <summary>
    /// Removes the oldest queued kick notification, at index 0, and raises the event only when one
    /// was removed.
    /// </summary>
    public override void RemoveKick()
    {
		if( KickedNotifications.Count > 0 )
		{
			KickedFromPartyNotificationListData kNotification = KickedNotifications[0];
			if( kNotification != null )
			{
				KickedNotifications.Remove( kNotification );
				RaiseOnRemovedKick();
			}
		}
    }

    protected void HandleUserRejoinedLobbyTooQuickly( BaseMessage baseMessage )
	{
		RaiseOnUserRejoinedLobbyTooQuickly();
	}

    protected void HandleOnServerHostSetPartyConfigs(BaseMessage baseMessage)
	{
		HostSetPartyConfigsMessage message = (HostSetPartyConfigsMessage)baseMessage;
		// Passes the brand, game mode and result from the server straight to listeners.
		RaiseOnHostSetPartyConfigs(message.Brand, message.GameMode, message.Result);
	}

	/// <summary>
	/// Ignores invites that are not IsValid. A new invite replaces the last stored one with the
	/// same party id and host name, and the removal event is raised before the add event, so
	/// invites added here leave one entry per party and host.
	/// </summary>
	protected void HandlePartyInviteNotification( BaseMessage msg )
	{
		PartyInviteNotificationMessage message = (PartyInviteNotificationMessage)msg;
		if( message != null && message.PartyInvite != null )
		{
			PartyInvite newInvite = message.PartyInvite;
			if( newInvite.IsValid )
			{
				PartyInvite oldPartyInvite = PartyInvites.FindLast( invite=>invite.PartyId == newInvite.PartyId && invite.HostUsername.ToLower().Trim() == newInvite.HostUsername.ToLower().Trim() );

				if( oldPartyInvite != null )
				{
					if( PartyInvites.Contains( oldPartyInvite ) )
					{
						PartyInvites.Remove( oldPartyInvite );
						RaiseOnRemovePartyInvite( oldPartyInvite );
					}
				}
				PartyInvites.Add( newInvite );

				RaiseOnAddPartyInvite( newInvite );
			}
		}
	}

	/// <summary>
	/// Creates or updates the member invite for this username. A Loading or Accepted status also
	/// makes sure a PartyMember exists, starting as neither host nor holder of invite power, so the
	/// member shows up as soon as loading starts.
	/// </summary>
	protected void HandlePendingPartyInviteStatus( BaseMessage msg )
	{
		PendingPartyInviteStatusMessage message = (PendingPartyInviteStatusMessage) msg;
		Debug.LogFormat( "Receive party response from <b>{0}</b> | status: <b>{1}</b>", message.Username, message.Status );

		PartyMemberInvite invite = PartyMemberInvites.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( invite == null )
		{
			invite = new PartyMemberInvite();
			invite.Username = message.Username;
			invite.Status = message.Status;
			
			PartyMemberInvites.Add( invite );
		}
		else
		{
			invite.Status = message.Status;
		}

		if( invite.Status == PartyMemberInviteStatus.Loading ||
		    invite.Status == PartyMemberInviteStatus.Accepted )
		{
			PartyMember member = PartyMembers.Find( m=>m.Username.ToLower().Trim() == invite.Username.ToLower().Trim() );
			if( member == null )
			{
				member = new PartyMember( invite.Username, false, false );
				this.PartyMembers.Add( member );
				RaiseOnAddPartyMember( member );
			}
			// Raised even when the member already existed, since the status change may alter how
			// listeners show the member.
			RaiseOnPartyMembersChanged();
		}

		RaiseOnPartyMemberInviteUpdated( invite );
		RaiseOnPartyMemberInvitesChanged();
	}

	/// <summary>
	/// Creates or updates the entry in the same way as HandlePendingPartyInviteStatus, but never
	/// touches PartyMembers.
	/// </summary>
	protected void HandlePartyInviteFailed( BaseMessage msg )
	{
		PartyInviteFailedMessage message = (PartyInviteFailedMessage)msg;

		PartyMemberInvite invite = PartyMemberInvites.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( invite == null )
		{
			invite = new PartyMemberInvite();
			invite.Username = message.Username;
			invite.Status = message.Status;
			
			PartyMemberInvites.Add( invite );
		}
		else
		{
			invite.Status = message.Status;
		}
		
		RaiseOnPartyMemberInviteUpdated( invite );
		RaiseOnPartyMemberInvitesChanged();
	}

	/// <summary>
	/// Keeps the invite entry with the status Left so it can still be shown, while removing the
	/// member from the party.
	/// </summary>
	protected void HandlePartyMemberLeft( BaseMessage msg )
	{
		PartyMemberLeftMessage message = (PartyMemberLeftMessage)msg;

		PartyMemberInvite invite = PartyMemberInvites.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( invite != null )
		{
			invite.Status = PartyMemberInviteStatus.Left;
			RaiseOnPartyMemberInviteUpdated( invite );
		}

		PartyMember partyMember = PartyMembers.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( partyMember != null )
		{
			PartyMembers.Remove( partyMember );
			RaiseOnPartyMemberLeft( partyMember );
		}

		RaiseOnPartyMemberInvitesChanged();
	}

	/// <summary>
	/// Works like HandlePartyMemberLeft, but marks the invite Kicked and raises the kicked event
	/// instead.
	/// </summary>
	protected void HandlePartyMemberKicked( BaseMessage msg )
	{
		PartyMemberKickedMessage message = (PartyMemberKickedMessage)msg;
		
		PartyMemberInvite invite = PartyMemberInvites.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( invite != null )
		{
			invite.Status = PartyMemberInviteStatus.Kicked;
			RaiseOnPartyMemberInviteUpdated( invite );
		}
		
		PartyMember partyMember = PartyMembers.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( partyMember != null )
		{
			PartyMembers.Remove( partyMember );
			RaiseOnPartyMemberKicked( partyMember );
		}
		
		RaiseOnPartyMemberInvitesChanged();
	}
	
	/// <summary>
	/// If the local user was host, host status and invite power are dropped first. Then each member
	/// whose host flag differs from the new host name is updated, and a member who becomes host
	/// loses the separate invite-power flag.
	/// </summary>
	protected void HandleNewPartyHostNotification( BaseMessage msg )
	{
		NewPartyHostNotificationMessage message = (NewPartyHostNotificationMessage)msg;

		// Captured before the flag is cleared so the loop can still tell that the local user was
		// the previous host.
		bool oldIPartyHost = IAmPartyHost_;

		if( IAmPartyHost_ )
		{
			IAmPartyHost_ = false;
			IHavePartyInvitePower_ = false;
			RaiseOnUpdateYouArePartyHost( false );
		}

		foreach( PartyMember member in this.PartyMembers )
		{
			bool isHost = message.Username.ToLower().Trim() == member.Username.ToLower().Trim();
			if(  isHost != member.IsHost )
			{
				member.IsHost = isHost;
				if( isHost == true )
				{
					member.HasInvitePowers = false;
				}

				// Identifies the local user by the user service's username, not by Username_.
				if( member.Username.ToLower().Trim() == GlobalServiceLocator.UserService.UserInfo.Username.ToLower().Trim() )
				{
					if( oldIPartyHost == true )
					{
						member.HasInvitePowers = false;
					}
				}
				RaiseOnUpdatePartyMember( member );
				RaiseOnNewPartyHost( member );
			}
		}
		RaiseOnPartyMembersChanged();
	}
	
	/// <summary>
	/// Raises the event only on a change from not host to host, so repeated messages are ignored.
	/// </summary>
	protected void HandleYouArePartyHost( BaseMessage msg )
	{
		if( IAmPartyHost_ == false )
		{
			IAmPartyHost_ = true;
			RaiseOnUpdateYouArePartyHost( true );
		}
	}

	/// <summary>
	/// Raises the event only on the first grant.
	/// </summary>
	protected void HandleYouHavePartyInvitePower(BaseMessage msg)
	{
		if( IHavePartyInvitePower_ == false )
		{
			IHavePartyInvitePower_ = true;
			RaiseOnUpdateYouHavePartyInvite( IHavePartyInvitePower_ );
		}
	}
	
	/// <summary>
	/// Updates only a known member who lacks the power, so repeated notifications raise nothing.
	/// </summary>
	protected void HandlePartyInvitePowerNotification( BaseMessage msg )
	{
		PartyInvitePowerNotificationMessage message = (PartyInvitePowerNotificationMessage)msg;
		
		PartyMember partyMember = PartyMembers.Find( s=>s.Username.ToLower().Trim() == message.Username.ToLower().Trim() );
		if( partyMember != null && partyMember.HasInvitePowers == false )
		{
			partyMember.HasInvitePowers = true;
			RaiseOnUpdatePartyMember( partyMember );
			RaiseOnPartyMemberHasInvitePower( partyMember );
			RaiseOnPartyMembersChanged();
		}
	}

	protected void HandleCreatePartyLobby( BaseMessage msg )
	{
		CreatePartyLobbyMessage message = (CreatePartyLobbyMessage)msg;
		// The server's value is shifted down by one before it is raised; for example, 1 becomes 0.
		int lobbyType = message.lobbyType - 1;

		RaiseOnPartyLobbyTypeChanged( lobbyType );

		// Set before SetInParty(true), which leaves the host flag as it is while adding the local
		// user as host member and granting invite power.
		IAmPartyHost_ = true;
		SetInParty( true );
	}

	protected void HandleLeaveParty( BaseMessage msg )
	{
		SetInParty( false );
	}

	/// <summary>
	/// Loading always marks the user as in a party. Accepted does so only if no failure was
	/// recorded. Any other status, or Accepted after a failure, takes the failure branch. These
	/// paths set inParty_ directly and leave PartyMembers untouched.
	/// </summary>
	protected void HandleAcceptedPartyInvite( BaseMessage msg )
	{
		AcceptedPartyInviteMessage message = (AcceptedPartyInviteMessage) msg;

		if( message.Status == PartyMemberInviteStatus.Loading )
		{
			inParty_ = true;
			Debug.Log( "Received Accepted Party Invite (LOADING). Calling RaiseOnPartyStatusChange." );
			RaiseOnPartyStatusChanged(inParty_);
		}
		else if( message.Status == PartyMemberInviteStatus.Accepted && partyJoinFailed_ == false )
		{
			inParty_ = true;
			Debug.Log( "Received Accepted Party Invite (ACCEPTED). Calling RaiseOnPartyStatusChange." );
			RaiseOnPartyStatusChanged(inParty_);
		}
		else
		{
			Debug.LogFormat( "Received Accepted Party Invite ({0}). Calling RaiseOnPartyJoinFailed.", message.Status.ToString() );

			// The failure branch runs once until the next Loading response. When the user is
			// already in a party, that party's state is kept and only the failure event is raised.
			if( partyJoinFailed_ == false )
			{
				if( inParty_ == false )
				{
					// Wipes the party data and raises the status event with false before the
					// failure event.
					SetInParty( false );
				}
				
				RaiseOnPartyJoinFailed();
				
				if( inParty_ == false )
				{
					partyJoinFailed_ = true;
				}
			}
		}

		RaiseOnPartyMemberInvitesChanged();
	}

	protected void HandlePartyChat( BaseMessage msg )
	{
		PartyChatMessage message = (PartyChatMessage)msg;
		// Timestamped with the local clock at the time of receipt.
		PartyChatMessageData messageData = new PartyChatMessageData( message.From, message.Message, DateTime.Now );
		PartyChatMessages.Add( messageData );
		RaiseOnPartyChatMessage( messageData );
	}

	protected void HandleOnUserInformation(BaseMessage msg)
	{
		UserInformationMessage message = (UserInformationMessage)msg;
		Username_ = message.Username;
	}
	#endregion

	/// <summary>
	/// Clears PartyMembers in both cases. Leaving also wipes the pending invite, the chat, the host
	/// and power flags and the member invites, but keeps received PartyInvites. Joining makes the
	/// local user the only member, as host with invite power.
	/// </summary>
	private void SetInParty( bool inParty )
	{
		PartyMembers.Clear();
	
		inParty_ = inParty;
		
		if( inParty_ == false )
		{
			Debug.Log( "Cleaning up Party." );

			PendingPartyInvite = null;
			PartyChatMessages.Clear();
			
			IAmPartyHost_ = false;
			IHavePartyInvitePower_ = false;
			PartyMemberInvites.Clear();

			RaiseOnPartyStatusChanged(inParty_);
		}
		else if( inParty_ == true )
		{
			IHavePartyInvitePower_ = true;
			PartyMember host = new PartyMember( Username_, false, false );
			host.HasInvitePowers = true;
			host.IsHost = true;
			PartyMembers.Add( host );
			RaiseOnReceivedPartyMembers( PartyMembers );

			PartyMemberInvites.Clear();
			RaiseOnReceivedPartyMemberInvites( PartyMemberInvites );

			RaiseOnPartyStatusChanged(inParty_);
			RaiseOnPartyMembersChanged();
			RaiseOnPartyMemberInvitesChanged();
		}
	}

	/// <summary>
	/// Ignores messages from account ids that are not in Friends. It creates the conversation and
	/// its data together on the first message, and adds one unread for every stored message,
	/// whatever its self-message flag.
	/// </summary>
	private void AddFriendMessage( int AccountId, FriendChatMessage message )
	{
		if( message != null )
		{
			Friend friend = Friends.Find( f=>f.AccountId == AccountId );
			if( friend != null )
			{
				if( FriendConversations.ContainsKey( AccountId ) == false )
				{
					FriendConversations.Add( AccountId, new FriendConversation() );
					ConversationData.Add( AccountId, new FriendConversationData() );
				}

				if( FriendConversations.ContainsKey( friend.AccountId ) )
				{
					FriendConversations[ friend.AccountId ].AddMessage( message );
				}

				if( ConversationData.ContainsKey( friend.AccountId ) )
				{
					ConversationData[ friend.AccountId ].NumUnreadMessages++;
				}
				RaiseOnFriendChatMessage( friend, message );
			}
		}
	}

	/// <summary>
	/// These three methods only pass UI requests on as events; no state changes.
	/// </summary>
	public override void RequestShowNotifications()
	{
		RaiseOnRequestShowNotifications();
	}

	public override void RequestShowChat( int friendId )
	{
		RaiseOnRequestShowChat( friendId );
	}

	public override void RequestShowAddFriend( string name )
	{
		RaiseOnRequestShowAddFriend( name );
	}
}
