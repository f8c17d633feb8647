/*
 * Keeps a list of party invites in step with the friend service. Start and OnEnable each clear the
 * list and reload the service's current PartyMemberInvites, and Start also subscribes to
 * new-invite and invite-update events. OnDestroy unsubscribes them. Unity runs OnEnable before
 * Start on first activation, so the Clear at the head of each is what keeps that double load from
 * showing duplicate rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyInviteListController : ListController<PartyMemberInvite>
{
	public BasePartyMemberInviteListItem ItemTemplate;

	private void Start()
	{
		Clear();
		AddListeners();
		AddListData(GlobalServiceLocator.FriendService.PartyMemberInvites, ItemTemplate);
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	private void AddListeners()
	{
		GlobalServiceLocator.FriendService.OnReceivedPartyMemberInvites += HandleOnReceivedPartyMemberInvites;
		GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated += HandleOnPartyMemberInviteUpdated;
	}

	private void RemoveListeners()
	{
		GlobalServiceLocator.FriendService.OnReceivedPartyMemberInvites -= HandleOnReceivedPartyMemberInvites;
		GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated -= HandleOnPartyMemberInviteUpdated;
	}

	private void OnEnable()
	{
		Clear();
		AddListData(GlobalServiceLocator.FriendService.PartyMemberInvites, ItemTemplate);
	}

	private void HandleOnReceivedPartyMemberInvites(List<PartyMemberInvite> list)
	{
		AddListData(list, ItemTemplate);
	}

	private void HandleOnPartyMemberInviteUpdated(PartyMemberInvite partyMemberInvite)
	{
		// Rows are matched by username, so an update for a name with no row falls through and is
		// added as a new row.
		ListItem<PartyMemberInvite> listItem = listItems.Find((ListItem<PartyMemberInvite> s) => s.Data.Username == partyMemberInvite.Username);
		if (listItem != null)
		{
			// This tests the status held by the existing row's data. If it is one of these seven,
			// the row is removed and the incoming invite is then added again as a new row below.
			// Any other status refreshes the row in place and stops there.
			if (listItem.Data.Status == PartyMemberInviteStatus.Canceled || listItem.Data.Status == PartyMemberInviteStatus.Denied || listItem.Data.Status == PartyMemberInviteStatus.Failed || listItem.Data.Status == PartyMemberInviteStatus.Locale || listItem.Data.Status == PartyMemberInviteStatus.NoCoven || listItem.Data.Status == PartyMemberInviteStatus.Left || listItem.Data.Status == PartyMemberInviteStatus.Kicked)
			{
				RemoveListItem(listItem);
			}
			else
			{
				InvalidateListItemData(partyMemberInvite);
				return;
			}
		}
		AddListData(partyMemberInvite, ItemTemplate);
	}
}
