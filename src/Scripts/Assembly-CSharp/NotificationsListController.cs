/*
 * Builds the notifications list of friend requests, party invites and a kicked-from-party notice,
 * driven by the friend service. After services initialize, Start subscribes to the service's add
 * and remove events, then RebuildList fills the list from the service's current FriendRequests and
 * PartyInvites. Each row's NotificationListData carries localized strings and OnAccept/OnDecline
 * callbacks that call back into the friend service. Remove events from the service drop the
 * matching rows. CountListItems lets callers count the rows of one data subtype.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsListController : ListController<NotificationListData>
{
	public BaseNotificationsListItem NotificationListItemTemplate;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		GlobalServiceLocator.FriendService.OnReceivedFriendRequests += HandleNewFriendRequests;
		GlobalServiceLocator.FriendService.OnRemoveFriendRequest += HandleRemoveFriendRequest;
		GlobalServiceLocator.FriendService.OnAddPartyInvite += HandleOnAddPartyInvite;
		GlobalServiceLocator.FriendService.OnRemovePartyInvite += HandleOnRemovePartyInvite;
		GlobalServiceLocator.FriendService.OnKickedFromParty += HandleOnKickedFromParty;
		RebuildList();
	}

	private void OnDestroy()
	{
		GlobalServiceLocator.FriendService.OnReceivedFriendRequests -= HandleNewFriendRequests;
		GlobalServiceLocator.FriendService.OnRemoveFriendRequest -= HandleRemoveFriendRequest;
		GlobalServiceLocator.FriendService.OnAddPartyInvite -= HandleOnAddPartyInvite;
		GlobalServiceLocator.FriendService.OnRemovePartyInvite -= HandleOnRemovePartyInvite;
		GlobalServiceLocator.FriendService.OnKickedFromParty -= HandleOnKickedFromParty;
	}

	private void RebuildList()
	{
		// Clearing first keeps a rebuild from duplicating rows. Kick notices are not restored
		// here; only HandleOnKickedFromParty adds them.
		Clear();
		List<FriendRequest> friendRequests = GlobalServiceLocator.FriendService.FriendRequests;
		HandleNewFriendRequests(friendRequests);
		foreach (PartyInvite partyInvite in GlobalServiceLocator.FriendService.PartyInvites)
		{
			HandleOnAddPartyInvite(partyInvite);
		}
	}

	/// <summary>
	/// Uses an `is` test, so rows whose data derives from TNotificationType count too. For example,
	/// two invites and one friend request give 2 for PartyInviteNotificationListData. Passing
	/// NotificationListData counts every row with non-null data.
	/// </summary>
	public int CountListItems<TNotificationType>() where TNotificationType : NotificationListData
	{
		int num = 0;
		foreach (ListItem<NotificationListData> listItem in listItems)
		{
			if (listItem.Data is TNotificationType)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Builds all rows for the batch first and hands them to AddListData in a single call. An empty
	/// list still makes that call, with zero items.
	/// </summary>
	private void HandleNewFriendRequests(List<FriendRequest> newRequests)
	{
		List<NotificationListData> list = new List<NotificationListData>(newRequests.Count);
		using (List<FriendRequest>.Enumerator enumerator = newRequests.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				// A fresh local each iteration, so each row's accept and decline callbacks act on
				// their own request.
				FriendRequest request = enumerator.Current;
				FriendRequestNotificationListData friendRequestNotificationListData = new FriendRequestNotificationListData();
				friendRequestNotificationListData.FriendRequest = request;
				friendRequestNotificationListData.UserName = request.UserName;
				friendRequestNotificationListData.Message = l10n("GUI_FRIEND_FRIEND_REQUEST");
				friendRequestNotificationListData.AcceptString = l10n("GUI_ACCEPT");
				friendRequestNotificationListData.DeclineString = l10n("GUI_DECLINE");
				// Accept plays no sound here, while decline plays the click sound before calling
				// the service.
				friendRequestNotificationListData.OnAccept += delegate
				{
					Debug.LogFormat("Accepting friend request from: {0}", request.UserName);
					GlobalServiceLocator.FriendService.AcceptFriendRequest(request);
				};
				friendRequestNotificationListData.OnDecline += delegate
				{
					Debug.LogFormat("Declining friend request from: {0}", request.UserName);
					base.PlaySound("Sound/Common/ClickSound");
					GlobalServiceLocator.FriendService.DeclineFriendRequest(request);
				};
				list.Add(friendRequestNotificationListData);
			}
		}
		AddListData(list, NotificationListItemTemplate);
	}

	private void HandleRemoveFriendRequest(FriendRequest request)
	{
		// FindAll returns a separate list, so removing rows while iterating it does not disturb
		// listItems. The match uses `!=`, which compares references unless FriendRequest defines
		// its own operator.
		listItems.FindAll((ListItem<NotificationListData> item) => (!(item.Data is FriendRequestNotificationListData) || (item.Data as FriendRequestNotificationListData).FriendRequest != request) ? false : true).ForEach(delegate(ListItem<NotificationListData> item)
		{
			RemoveListItem(item);
		});
	}

	private void HandleOnAddPartyInvite(PartyInvite invite)
	{
		PartyInviteNotificationListData partyInviteNotificationListData = new PartyInviteNotificationListData();
		partyInviteNotificationListData.PartyInvite = invite;
		partyInviteNotificationListData.UserName = invite.HostUsername;
		partyInviteNotificationListData.Message = l10n("GUI_GAME_INVITE");
		partyInviteNotificationListData.AcceptString = l10n("GUI_ACCEPT");
		partyInviteNotificationListData.DeclineString = l10n("GUI_DECLINE");
		partyInviteNotificationListData.OnAccept += delegate
		{
			// Only one party at a time: when already in a party, the invite stays in the list and
			// a warning dialog that closes itself is shown instead.
			if (!GlobalServiceLocator.FriendService.InParty)
			{
				Debug.LogFormat("Accepting party invite from: {0}", invite.HostUsername);
				// Accepting answers with PartyResponse.Loading; declining below answers with
				// PartyResponse.Deny.
				GlobalServiceLocator.FriendService.SendPartyInviteResponse(invite, PartyResponse.Loading);
			}
			else
			{
				Debug.LogFormat("Cannot accept party invite from {0} because user already in a party.", invite.HostUsername);
				string title = l10n("GUI_FLUMMERY");
				string title2 = l10n("GUI_NOTIFICATION_ERROR_CANNOT_JOIN_WHILE_JOINED");
				ShowDialog(title, title2, DialogDetails.IconType.WARNING, DialogDetails.Preset.OK).AutoClose();
			}
		};
		partyInviteNotificationListData.OnDecline += delegate
		{
			Debug.LogFormat("Declining party invite from: {0}", invite.HostUsername);
			GlobalServiceLocator.FriendService.SendPartyInviteResponse(invite, PartyResponse.Deny);
		};
		AddListData(partyInviteNotificationListData, NotificationListItemTemplate);
	}

	private void HandleOnRemovePartyInvite(PartyInvite invite)
	{
		// Matches on PartyId and on the host name compared without case, via ToLower on both
		// sides. FindLast removes only the newest match, so duplicate rows need one remove event
		// each.
		ListItem<NotificationListData> listItem = listItems.FindLast((ListItem<NotificationListData> item) => item.Data is PartyInviteNotificationListData && ((PartyInviteNotificationListData)item.Data).PartyInvite.PartyId == invite.PartyId && ((PartyInviteNotificationListData)item.Data).PartyInvite.HostUsername.ToLower() == invite.HostUsername.ToLower());
		if (listItem != null)
		{
			RemoveListItem(listItem);
		}
	}

	private void HandleOnKickedFromParty()
	{
		// At most one kick notice is listed at a time; further kicks add nothing while one is
		// showing.
		if (listItems.FindAll((ListItem<NotificationListData> item) => item.Data is KickedFromPartyNotificationListData).Count >= 1)
		{
			return;
		}
		KickedFromPartyNotificationListData kickedFromPartyNotificationListData = new KickedFromPartyNotificationListData();
		// The empty name makes NotificationsListItem hide the user-name label. DeclineString is
		// left null, so the decline button is hidden as well.
		kickedFromPartyNotificationListData.UserName = string.Empty;
		kickedFromPartyNotificationListData.Message = l10n("GUI_KICKED");
		kickedFromPartyNotificationListData.AcceptString = l10n("GUI_OKAY");
		kickedFromPartyNotificationListData.OnAccept += delegate
		{
			// Dismissing removes this row by its data and then tells the service to clear the
			// kick.
			RemoveListItem(kickedFromPartyNotificationListData);
			GlobalServiceLocator.FriendService.RemoveKick();
		};
		AddListData(kickedFromPartyNotificationListData, NotificationListItemTemplate);
	}
}
