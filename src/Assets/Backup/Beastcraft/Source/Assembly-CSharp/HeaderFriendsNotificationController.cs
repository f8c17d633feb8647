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
		if (HeaderAllNotificationsBubble != null && HeaderFriendNotificationBubble != null && HeaderNotificationsNotificationBubble != null)
		{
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

	private void AddListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			FriendService friendService = GlobalServiceLocator.FriendService;
			friendService.OnAddFriendRequest = (Action<bool>)Delegate.Combine(friendService.OnAddFriendRequest, new Action<bool>(FriendService_OnAddFriendRequest));
			FriendService friendService2 = GlobalServiceLocator.FriendService;
			friendService2.OnRemoveFriendRequest = (Action<FriendRequest>)Delegate.Combine(friendService2.OnRemoveFriendRequest, new Action<FriendRequest>(FriendService_OnRemoveFriendRequest));
			FriendService friendService3 = GlobalServiceLocator.FriendService;
			friendService3.OnReceivedFriendRequests = (Action<List<FriendRequest>>)Delegate.Combine(friendService3.OnReceivedFriendRequests, new Action<List<FriendRequest>>(FriendService_OnReceivedFriendRequests));
			FriendService friendService4 = GlobalServiceLocator.FriendService;
			friendService4.OnRemovePartyInvite = (Action<PartyInvite>)Delegate.Combine(friendService4.OnRemovePartyInvite, new Action<PartyInvite>(FriendService_OnRemovePartyInvite));
			FriendService friendService5 = GlobalServiceLocator.FriendService;
			friendService5.OnAddPartyInvite = (Action<PartyInvite>)Delegate.Combine(friendService5.OnAddPartyInvite, new Action<PartyInvite>(FriendService_OnAddPartyInvite));
			FriendService friendService6 = GlobalServiceLocator.FriendService;
			friendService6.OnKickedFromParty = (Action)Delegate.Combine(friendService6.OnKickedFromParty, new Action(FriendService_OnKickedFromParty));
			FriendService friendService7 = GlobalServiceLocator.FriendService;
			friendService7.OnRemovedKick = (Action)Delegate.Combine(friendService7.OnRemovedKick, new Action(FriendService_OnRemovedKick));
			FriendService friendService8 = GlobalServiceLocator.FriendService;
			friendService8.OnFriendChatMessage = (Action<Friend, FriendChatMessage>)Delegate.Combine(friendService8.OnFriendChatMessage, new Action<Friend, FriendChatMessage>(FriendService_OnFriendChatMessage));
			FriendService friendService9 = GlobalServiceLocator.FriendService;
			friendService9.OnPartyJoinFailed = (Action)Delegate.Combine(friendService9.OnPartyJoinFailed, new Action(HandleOnPartyJoinFailed));
			FriendService friendService10 = GlobalServiceLocator.FriendService;
			friendService10.OnFriendsList = (Action<List<Friend>>)Delegate.Combine(friendService10.OnFriendsList, new Action<List<Friend>>(HandleOnFriendsList));
			FriendService friendService11 = GlobalServiceLocator.FriendService;
			friendService11.OnFriendAdded = (Action<Friend>)Delegate.Combine(friendService11.OnFriendAdded, new Action<Friend>(HandleOnFriendAdded));
			FriendService friendService12 = GlobalServiceLocator.FriendService;
			friendService12.OnFriendRemoved = (Action<Friend>)Delegate.Combine(friendService12.OnFriendRemoved, new Action<Friend>(HandleOnFriendRemoved));
			FriendService friendService13 = GlobalServiceLocator.FriendService;
			friendService13.OnFriendUpdated = (Action<Friend>)Delegate.Combine(friendService13.OnFriendUpdated, new Action<Friend>(HandleOnFriendUpdated));
		}
		FriendsListController obj = friendsListController;
		obj.OnFriendsListControllerNotificationsUpdated = (Action)Delegate.Combine(obj.OnFriendsListControllerNotificationsUpdated, new Action(HandleOnFriendsListControllerNotificationsUpdated));
	}

	private void RemoveListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			FriendService friendService = GlobalServiceLocator.FriendService;
			friendService.OnAddFriendRequest = (Action<bool>)Delegate.Remove(friendService.OnAddFriendRequest, new Action<bool>(FriendService_OnAddFriendRequest));
			FriendService friendService2 = GlobalServiceLocator.FriendService;
			friendService2.OnRemoveFriendRequest = (Action<FriendRequest>)Delegate.Remove(friendService2.OnRemoveFriendRequest, new Action<FriendRequest>(FriendService_OnRemoveFriendRequest));
			FriendService friendService3 = GlobalServiceLocator.FriendService;
			friendService3.OnReceivedFriendRequests = (Action<List<FriendRequest>>)Delegate.Remove(friendService3.OnReceivedFriendRequests, new Action<List<FriendRequest>>(FriendService_OnReceivedFriendRequests));
			FriendService friendService4 = GlobalServiceLocator.FriendService;
			friendService4.OnRemovePartyInvite = (Action<PartyInvite>)Delegate.Remove(friendService4.OnRemovePartyInvite, new Action<PartyInvite>(FriendService_OnRemovePartyInvite));
			FriendService friendService5 = GlobalServiceLocator.FriendService;
			friendService5.OnAddPartyInvite = (Action<PartyInvite>)Delegate.Remove(friendService5.OnAddPartyInvite, new Action<PartyInvite>(FriendService_OnAddPartyInvite));
			FriendService friendService6 = GlobalServiceLocator.FriendService;
			friendService6.OnKickedFromParty = (Action)Delegate.Remove(friendService6.OnKickedFromParty, new Action(FriendService_OnKickedFromParty));
			FriendService friendService7 = GlobalServiceLocator.FriendService;
			friendService7.OnRemovedKick = (Action)Delegate.Remove(friendService7.OnRemovedKick, new Action(FriendService_OnRemovedKick));
			FriendService friendService8 = GlobalServiceLocator.FriendService;
			friendService8.OnFriendChatMessage = (Action<Friend, FriendChatMessage>)Delegate.Remove(friendService8.OnFriendChatMessage, new Action<Friend, FriendChatMessage>(FriendService_OnFriendChatMessage));
			FriendService friendService9 = GlobalServiceLocator.FriendService;
			friendService9.OnPartyJoinFailed = (Action)Delegate.Remove(friendService9.OnPartyJoinFailed, new Action(HandleOnPartyJoinFailed));
			FriendService friendService10 = GlobalServiceLocator.FriendService;
			friendService10.OnFriendsList = (Action<List<Friend>>)Delegate.Remove(friendService10.OnFriendsList, new Action<List<Friend>>(HandleOnFriendsList));
			FriendService friendService11 = GlobalServiceLocator.FriendService;
			friendService11.OnFriendAdded = (Action<Friend>)Delegate.Remove(friendService11.OnFriendAdded, new Action<Friend>(HandleOnFriendAdded));
			FriendService friendService12 = GlobalServiceLocator.FriendService;
			friendService12.OnFriendRemoved = (Action<Friend>)Delegate.Remove(friendService12.OnFriendRemoved, new Action<Friend>(HandleOnFriendRemoved));
			FriendService friendService13 = GlobalServiceLocator.FriendService;
			friendService13.OnFriendUpdated = (Action<Friend>)Delegate.Remove(friendService13.OnFriendUpdated, new Action<Friend>(HandleOnFriendUpdated));
		}
		FriendsListController obj = friendsListController;
		obj.OnFriendsListControllerNotificationsUpdated = (Action)Delegate.Remove(obj.OnFriendsListControllerNotificationsUpdated, new Action(HandleOnFriendsListControllerNotificationsUpdated));
	}

	private void HandleOnFriendsListControllerNotificationsUpdated()
	{
		UpdateNotificationBubbles();
	}

	private void UpdateNotificationBubbles()
	{
		if (HeaderAllNotificationsBubble != null && HeaderFriendNotificationBubble != null && HeaderNotificationsNotificationBubble != null && HeaderFriendsOnlineBubble != null)
		{
			int totalNumberOfUnreadMessages = GlobalServiceLocator.FriendService.GetTotalNumberOfUnreadMessages();
			int count = GlobalServiceLocator.FriendService.FriendRequests.Count;
			int count2 = GlobalServiceLocator.FriendService.PartyInvites.Count;
			int count3 = GlobalServiceLocator.FriendService.KickedNotifications.Count;
			int num = count + count2 + count3;
			int num2 = totalNumberOfUnreadMessages + num;
			int numberOfFriendsOnline = GlobalServiceLocator.FriendService.GetNumberOfFriendsOnline();
			HeaderAllNotificationsBubble.Amount = num2;
			HeaderAllNotificationsBubble.gameObject.SetActive(num2 > 0);
			HeaderFriendsOnlineBubble.Amount = numberOfFriendsOnline;
			HeaderNoFriendsOnlineImage.SetActive(numberOfFriendsOnline < 1);
			HeaderFriendNotificationBubble.Amount = totalNumberOfUnreadMessages;
			HeaderFriendNotificationBubble.gameObject.SetActive(totalNumberOfUnreadMessages > 0);
			HeaderNotificationsNotificationBubble.Amount = num;
			HeaderNotificationsNotificationBubble.gameObject.SetActive(num > 0);
		}
	}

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
