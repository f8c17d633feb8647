/*
 * Keeps the header's notification badges in step with the friend service. Once services have
 * initialized, Start shows the online badge and the no-friends-online image, subscribes to the
 * friend-service events and the friends list controller's notifications-updated event, and draws
 * the bubbles once. Every handler ignores its arguments and recomputes all counts from the
 * service's current state, so the order in which events arrive and repeated events make no
 * difference to what is shown. OnDestroy removes the same set of handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeaderFriendsNotificationController : UIController
{
	public NotificationBubble HeaderAllNotificationsBubble;

	public NotificationBubble HeaderFriendsOnlineBubble;

	public GameObject HeaderNoFriendsOnlineImage;

	public NotificationBubble HeaderFriendNotificationBubble;

	public NotificationBubble HeaderNotificationsNotificationBubble;

	public FriendsListController friendsListController;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		// Listeners are attached only when these bubbles are assigned. Removing a handler that was
		// never added is harmless for C# events, so RemoveListeners in OnDestroy needs no matching
		// guard.
		if (HeaderAllNotificationsBubble != null && HeaderFriendNotificationBubble != null && HeaderNotificationsNotificationBubble != null)
		{
			// Both are switched on here; UpdateNotificationBubbles then hides the image once at
			// least one friend is online.
			HeaderFriendsOnlineBubble.gameObject.SetActive(true);
			HeaderNoFriendsOnlineImage.SetActive(true);
			AddListeners();
			UpdateNotificationBubbles();
		}
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	/// <summary>
	/// Every subscription here needs a matching removal in RemoveListeners. Otherwise the service
	/// keeps a reference to this component and calls it after it is destroyed.
	/// </summary>
	private void AddListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnAddFriendRequest += FriendService_OnAddFriendRequest;
			GlobalServiceLocator.FriendService.OnRemoveFriendRequest += FriendService_OnRemoveFriendRequest;
			GlobalServiceLocator.FriendService.OnReceivedFriendRequests += FriendService_OnReceivedFriendRequests;
			GlobalServiceLocator.FriendService.OnRemovePartyInvite += FriendService_OnRemovePartyInvite;
			GlobalServiceLocator.FriendService.OnAddPartyInvite += FriendService_OnAddPartyInvite;
			GlobalServiceLocator.FriendService.OnKickedFromParty += FriendService_OnKickedFromParty;
			GlobalServiceLocator.FriendService.OnRemovedKick += FriendService_OnRemovedKick;
			GlobalServiceLocator.FriendService.OnFriendChatMessage += FriendService_OnFriendChatMessage;
			GlobalServiceLocator.FriendService.OnPartyJoinFailed += HandleOnPartyJoinFailed;
			GlobalServiceLocator.FriendService.OnFriendsList += HandleOnFriendsList;
			GlobalServiceLocator.FriendService.OnFriendAdded += HandleOnFriendAdded;
			GlobalServiceLocator.FriendService.OnFriendRemoved += HandleOnFriendRemoved;
			GlobalServiceLocator.FriendService.OnFriendUpdated += HandleOnFriendUpdated;
		}
		friendsListController.OnFriendsListControllerNotificationsUpdated += HandleOnFriendsListControllerNotificationsUpdated;
	}

	private void RemoveListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnAddFriendRequest -= FriendService_OnAddFriendRequest;
			GlobalServiceLocator.FriendService.OnRemoveFriendRequest -= FriendService_OnRemoveFriendRequest;
			GlobalServiceLocator.FriendService.OnReceivedFriendRequests -= FriendService_OnReceivedFriendRequests;
			GlobalServiceLocator.FriendService.OnRemovePartyInvite -= FriendService_OnRemovePartyInvite;
			GlobalServiceLocator.FriendService.OnAddPartyInvite -= FriendService_OnAddPartyInvite;
			GlobalServiceLocator.FriendService.OnKickedFromParty -= FriendService_OnKickedFromParty;
			GlobalServiceLocator.FriendService.OnRemovedKick -= FriendService_OnRemovedKick;
			GlobalServiceLocator.FriendService.OnFriendChatMessage -= FriendService_OnFriendChatMessage;
			GlobalServiceLocator.FriendService.OnPartyJoinFailed -= HandleOnPartyJoinFailed;
			GlobalServiceLocator.FriendService.OnFriendsList -= HandleOnFriendsList;
			GlobalServiceLocator.FriendService.OnFriendAdded -= HandleOnFriendAdded;
			GlobalServiceLocator.FriendService.OnFriendRemoved -= HandleOnFriendRemoved;
			GlobalServiceLocator.FriendService.OnFriendUpdated -= HandleOnFriendUpdated;
		}
		friendsListController.OnFriendsListControllerNotificationsUpdated -= HandleOnFriendsListControllerNotificationsUpdated;
	}

	/// <summary>
	/// Fired when the friends list controller changes its own notification state, so the header
	/// recounts to match.
	/// </summary>
	private void HandleOnFriendsListControllerNotificationsUpdated()
	{
		UpdateNotificationBubbles();
	}

	/// <summary>
	/// Sets each bubble's amount and hides it when the amount is 0. For example, 2 unread messages,
	/// 1 friend request, 1 party invite and 0 kicks give num = 2 and num2 = 4. The all bubble then
	/// shows 4, the friend bubble 2 and the notifications bubble 2.
	/// </summary>
	private void UpdateNotificationBubbles()
	{
		if (HeaderAllNotificationsBubble != null && HeaderFriendNotificationBubble != null && HeaderNotificationsNotificationBubble != null && HeaderFriendsOnlineBubble != null)
		{
			int totalNumberOfUnreadMessages = GlobalServiceLocator.FriendService.GetTotalNumberOfUnreadMessages();
			int count = GlobalServiceLocator.FriendService.FriendRequests.Count;
			int count2 = GlobalServiceLocator.FriendService.PartyInvites.Count;
			int count3 = GlobalServiceLocator.FriendService.KickedNotifications.Count;
			// Non-chat notifications only (requests, invites and kicks). These are the entries the
			// notifications list shows.
			int num = count + count2 + count3;
			// Grand total for the all-notifications bubble: unread chat messages plus the other
			// notifications.
			int num2 = totalNumberOfUnreadMessages + num;
			int numberOfFriendsOnline = GlobalServiceLocator.FriendService.GetNumberOfFriendsOnline();
			HeaderAllNotificationsBubble.Amount = num2;
			HeaderAllNotificationsBubble.gameObject.SetActive(num2 > 0);
			// The online count is written even when it is 0. In that case the no-friends-online
			// image below is shown alongside it.
			HeaderFriendsOnlineBubble.Amount = numberOfFriendsOnline;
			HeaderNoFriendsOnlineImage.SetActive(numberOfFriendsOnline < 1);
			HeaderFriendNotificationBubble.Amount = totalNumberOfUnreadMessages;
			HeaderFriendNotificationBubble.gameObject.SetActive(totalNumberOfUnreadMessages > 0);
			HeaderNotificationsNotificationBubble.Amount = num;
			HeaderNotificationsNotificationBubble.gameObject.SetActive(num > 0);
		}
	}

	/// <summary>
	/// Chat messages are the only event here that also plays a notification sound.
	/// </summary>
	private void FriendService_OnFriendChatMessage(Friend friend, FriendChatMessage message)
	{
		PlaySound("Sound/Home/NotificationSound");
		UpdateNotificationBubbles();
	}

	private void FriendService_OnKickedFromParty()
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnAddPartyInvite(PartyInvite partyInvite)
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnRemovePartyInvite(PartyInvite partyInvite)
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnRemovedKick()
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnReceivedFriendRequests(List<FriendRequest> requests)
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnRemoveFriendRequest(FriendRequest request)
	{
		UpdateNotificationBubbles();
	}

	private void FriendService_OnAddFriendRequest(bool wasSuccessful)
	{
		UpdateNotificationBubbles();
	}

	private void UpdateNotificationCount()
	{
		UpdateNotificationBubbles();
	}

	private void HandleOnPartyJoinFailed()
	{
		UpdateNotificationBubbles();
	}

	private void HandleOnFriendUpdated(Friend friend)
	{
		UpdateNotificationBubbles();
	}

	private void HandleOnFriendRemoved(Friend friend)
	{
		UpdateNotificationBubbles();
	}

	private void HandleOnFriendAdded(Friend friend)
	{
		UpdateNotificationBubbles();
	}

	private void HandleOnFriendsList(List<Friend> friends)
	{
		UpdateNotificationBubbles();
	}
}
