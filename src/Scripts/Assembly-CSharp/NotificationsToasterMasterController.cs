/*
 * Queues popup toaster notices for friend requests, party invites, kicks and unread chat messages,
 * and shows them one at a time. While the user's toaster setting is on, friend-service handlers
 * append ToasterData to toasterDataList. A self-restarting coroutine waits SecondsBetweenNotices,
 * takes the head of the queue and creates a popup for it. Turning the setting off, or destroying
 * the component, clears toasterActive_, stops the coroutine chain and unsubscribes. Turning it
 * back on starts both again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsToasterMasterController : UIController
{
	/// <summary>
	/// First-in, first-out queue: handlers append at the end and the coroutine takes index 0.
	/// </summary>
	private List<ToasterData> toasterDataList = new List<ToasterData>();

	public RectTransform ParentRect;

	public int SecondsBetweenNotices;

	public NotificationToasterController notificationToasterPopupPrefab;

	/// <summary>
	/// Guards against subscribing twice or running two coroutine chains.
	/// </summary>
	private bool toasterActive_;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		InitializeToaster();
		GlobalServiceLocator.UserService.OnToasterEnabledSettingChanged += HandleOnToasterEnabledSettingChanged;
	}

	private void HandleOnToasterEnabledSettingChanged(bool isEnabled)
	{
		if (!toasterActive_ && isEnabled)
		{
			InitializeToaster();
		}
		else if (toasterActive_ && !isEnabled)
		{
			StopToaster();
		}
	}

	private void InitializeToaster()
	{
		// Starts only with a prefab assigned, the setting on and the toaster not already running.
		if (notificationToasterPopupPrefab != null && GlobalServiceLocator.UserService.Settings.ToasterEnabled && !toasterActive_)
		{
			toasterActive_ = true;
			AddListeners();
			StartCoroutine(CheckForToasterReady());
		}
	}

	private void StopToaster()
	{
		toasterActive_ = false;
		StopAllCoroutines();
		RemoveListeners();
	}

	private void OnDestroy()
	{
		GlobalServiceLocator.UserService.OnToasterEnabledSettingChanged -= HandleOnToasterEnabledSettingChanged;
		StopToaster();
	}

	/// <summary>
	/// Each pass handles at most one queued item and then starts a new copy of itself. A chat whose
	/// conversation was read in the meantime is dropped without a popup, and the next pass skips
	/// the wait. For example, with a queue of [read chat, friend request], pass one waits and drops
	/// the chat, and pass two shows the request at once. An empty queue still waits.
	/// </summary>
	private IEnumerator CheckForToasterReady(bool includeDelay = true)
	{
		bool showPopup = false;
		bool delayNextCall = true;
		if (includeDelay)
		{
			yield return new WaitForSeconds(SecondsBetweenNotices);
		}
		if (toasterDataList.Count > 0)
		{
			ToasterData toasterData = toasterDataList[0];
			if (toasterData.ToasterType == ToasterData.ToasterDataType.FriendChatMessage)
			{
				if (!GlobalServiceLocator.FriendService.IsFriendConversationRead(toasterData.Id))
				{
					showPopup = true;
				}
				else
				{
					showPopup = false;
				}
			}
			else
			{
				showPopup = true;
			}
			if (showPopup)
			{
				ShowNotificationToasterPopup(toasterData);
			}
			RemoveItemFromList(toasterData);
			delayNextCall = showPopup;
		}
		// StopAllCoroutines in StopToaster ends this chain, because each pass only starts the next
		// one.
		StartCoroutine(CheckForToasterReady(delayNextCall));
	}

	private void AddListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnReceivedFriendRequests += HandleOnReceivedFriendRequests;
			GlobalServiceLocator.FriendService.OnAddPartyInvite += HandleOnAddPartyInvite;
			GlobalServiceLocator.FriendService.OnKickedFromParty += HandleOnKickedFromParty;
			GlobalServiceLocator.FriendService.OnFriendChatMessage += HandleOnFriendChatMessage;
		}
	}

	private void RemoveListeners()
	{
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnReceivedFriendRequests -= HandleOnReceivedFriendRequests;
			GlobalServiceLocator.FriendService.OnAddPartyInvite -= HandleOnAddPartyInvite;
			GlobalServiceLocator.FriendService.OnKickedFromParty -= HandleOnKickedFromParty;
			GlobalServiceLocator.FriendService.OnFriendChatMessage -= HandleOnFriendChatMessage;
		}
	}

	private void HandleOnReceivedFriendRequests(List<FriendRequest> requests)
	{
		using (List<FriendRequest>.Enumerator enumerator = requests.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				FriendRequest request = enumerator.Current;
				// A request is skipped when any queued item already has the same Id, whatever that
				// item's type.
				if (toasterDataList.FindLast((ToasterData f) => f.Id == request.AccountId) == null)
				{
					ToasterData toasterData = new ToasterData(ToasterData.ToasterDataType.FriendRequest, request.AccountId, request.UserName, l10n("GUI_TOASTER_FRIEND_REQUEST_TITLE"), l10n("GUI_TOASTER_FRIEND_REQUEST_CONTENT").Replace("%name%", request.UserName));
					AddItemToList(toasterData);
				}
			}
		}
	}

	private void HandleOnFriendChatMessage(Friend friend, FriendChatMessage message)
	{
		if (!GlobalServiceLocator.FriendService.IsFriendConversationRead(friend))
		{
			ToasterData toasterData = new ToasterData(ToasterData.ToasterDataType.FriendChatMessage, friend.AccountId, friend.UserName, l10n("GUI_TOASTER_CHAT_MESSAGE_TITLE").Replace("%name%", friend.UserName), message.Message);
			AddItemToList(toasterData);
		}
	}

	private void HandleOnKickedFromParty()
	{
		// Kicks have no account or party, so their Id is -1.
		ToasterData toasterData = new ToasterData(ToasterData.ToasterDataType.PartyKicked, -1, string.Empty, l10n("GUI_TOASTER_KICKED_TITLE"), l10n("GUI_TOASTER_KICKED_CONTENT"));
		AddItemToList(toasterData);
	}

	private void HandleOnAddPartyInvite(PartyInvite partyInvite)
	{
		ToasterData toasterData = new ToasterData(ToasterData.ToasterDataType.PartyInvite, partyInvite.PartyId, partyInvite.HostUsername, l10n("GUI_TOASTER_PARTY_INVITE_TITLE"), l10n("GUI_TOASTER_PARTY_INVITE_CONTENT").Replace("%name%", partyInvite.HostUsername));
		AddItemToList(toasterData);
	}

	private void AddItemToList(ToasterData toasterData)
	{
		// ToasterData does not override Equals, so this compares references. Each newly built item
		// is always added; only the same object passed again is ignored.
		if (!toasterDataList.Contains(toasterData))
		{
			toasterDataList.Add(toasterData);
		}
	}

	private void RemoveItemFromList(ToasterData toasterData)
	{
		if (toasterDataList.Contains(toasterData))
		{
			toasterDataList.Remove(toasterData);
		}
	}

	private void ShowNotificationToasterPopup(ToasterData toasterData)
	{
		if (ParentRect != null)
		{
			// The popup receives a new ToasterData with the same values, not the queued object.
			ToasterData data = new ToasterData(toasterData.ToasterType, toasterData.Id, toasterData.Name, toasterData.Title, toasterData.Content);
			NotificationToasterController notificationToasterController = CreatePrefab(notificationToasterPopupPrefab, ParentRect);
			if (notificationToasterController != null)
			{
				notificationToasterController.ShowPopup(data);
			}
		}
		else
		{
			Debug.LogWarning("Unable to find target canvas to parent to notificationToasterPopupPrefab.");
		}
	}
}
