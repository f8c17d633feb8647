/*
 * Mirrors the friend service's party member list. Start waits for service initialization, then
 * rebuilds and subscribes. OnEnable rebuilds whenever the list is shown again. Member add, update,
 * leave and kick events change single rows. A bulk receive, a general membership change or a
 * change in who is host triggers a full rebuild from PartyMembers. OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartyPlayersList : ListController<PartyMember>
{
	public BasePartyMemberListItem ListItemTemplate;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		RebuildList();
		AddListeners();
	}

	private void OnEnable()
	{
		// On first activation this runs before the Start coroutine has waited for the services, so
		// that rebuild happens before initialization.
		RebuildList();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	private void AddListeners()
	{
		GlobalServiceLocator.FriendService.OnReceivedPartyMembers += HandleOnReceivedPartyMembers;
		GlobalServiceLocator.FriendService.OnAddPartyMember += HandleOnAddPartyMember;
		GlobalServiceLocator.FriendService.OnUpdatePartyMember += HandleOnUpdatePartyMember;
		GlobalServiceLocator.FriendService.OnPartyMemberLeft += HandleOnPartyMemberLeft;
		GlobalServiceLocator.FriendService.OnPartyMemberKicked += HandleOnPartyMemberKicked;
		GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost += HandleOnUpdateYouArePartyHost;
		GlobalServiceLocator.FriendService.OnPartyMembersChanged += HandleOnPartyMembersChanged;
	}

	private void RemoveListeners()
	{
		// Removing a handler that was never added is a no-op for C# events. That makes this safe
		// when the object is destroyed before Start subscribed.
		if (GlobalServiceLocator.FriendService != null)
		{
			GlobalServiceLocator.FriendService.OnReceivedPartyMembers -= HandleOnReceivedPartyMembers;
			GlobalServiceLocator.FriendService.OnAddPartyMember -= HandleOnAddPartyMember;
			GlobalServiceLocator.FriendService.OnUpdatePartyMember -= HandleOnUpdatePartyMember;
			GlobalServiceLocator.FriendService.OnPartyMemberLeft -= HandleOnPartyMemberLeft;
			GlobalServiceLocator.FriendService.OnPartyMemberKicked -= HandleOnPartyMemberKicked;
			GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost -= HandleOnUpdateYouArePartyHost;
			GlobalServiceLocator.FriendService.OnPartyMembersChanged -= HandleOnPartyMembersChanged;
		}
	}

	private void HandleOnReceivedPartyMembers(List<PartyMember> members)
	{
		RebuildList();
	}

	private void RebuildList()
	{
		Clear();
		List<PartyMember> partyMembers = GlobalServiceLocator.FriendService.PartyMembers;
		AddListData(partyMembers, ListItemTemplate);
	}

	private void HandleOnUpdatePartyMember(PartyMember partyMember)
	{
		InvalidateListItemData(partyMember);
	}

	/// <summary>
	/// Leaving and being kicked both simply remove the member's row.
	/// </summary>
	private void HandleOnPartyMemberLeft(PartyMember partyMember)
	{
		RemoveListItem(partyMember);
	}

	private void HandleOnAddPartyMember(PartyMember partyMember)
	{
		AddListData(partyMember, ListItemTemplate);
	}

	private void HandleOnPartyMemberKicked(PartyMember partyMember)
	{
		RemoveListItem(partyMember);
	}

	private void HandleOnUpdateYouArePartyHost(bool IAmPartyHost)
	{
		// Rows read IAmPartyHost in their Refresh to decide whether host actions appear, so every
		// row is rebuilt when host status changes.
		RebuildList();
	}

	private void HandleOnPartyMembersChanged()
	{
		RebuildList();
	}
}
