/*
 * Row for a party member whose action panel opens and closes when the player is clicked. The panel
 * shows only for the local host.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyMemberListItem : BasePartyMemberListItem
{
	public GameObject actionPanel;

	private bool expanded_;

	public void OnPlayerButtonClick()
	{
		expanded_ = !expanded_;
		Refresh();
	}

	protected override void Refresh()
	{
		base.Refresh();
		// The panel shows only when the local player is host, the row is expanded and a member is
		// set. Host and kick are hidden for the current host, and invite powers are hidden once
		// granted.
		if (GlobalServiceLocator.FriendService.IAmPartyHost && expanded_ && partyMember_ != null)
		{
			actionPanel.SetActive(value: true);
			giveHostButtonPanel.SetActive(!partyMember_.IsHost);
			giveInviteButtonPanel.SetActive(!partyMember_.HasInvitePowers);
			kickButtonPanel.SetActive(!partyMember_.IsHost);
		}
		else
		{
			giveHostButtonPanel.SetActive(value: false);
			giveInviteButtonPanel.SetActive(value: false);
			kickButtonPanel.SetActive(value: false);
			actionPanel.SetActive(value: false);
		}
		Tinter.UpdateTintColors(PermissionLevel.Unspecified, base.gameObject);
	}
}
