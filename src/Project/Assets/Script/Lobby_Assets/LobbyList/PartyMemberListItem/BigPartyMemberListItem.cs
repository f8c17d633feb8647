using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BigPartyMemberListItem : BasePartyMemberListItem
{
    /// <summary>
    /// Refreshes the visuals so that we
    /// show/hide power and kick buttons
    /// based on our current host status.
    /// </summary>
    protected override void Refresh()
    {
        base.Refresh();

        // Only the host sees these buttons; host and kick stay hidden for the current host, and
        // invite stays hidden for members who already have it.
        if (GlobalServiceLocator.FriendService.IAmPartyHost && partyMember_ != null)
        {
            giveHostButtonPanel.SetActive(!partyMember_.IsHost);
            giveInviteButtonPanel.SetActive(!partyMember_.HasInvitePowers);
            kickButtonPanel.SetActive(!partyMember_.IsHost);
        }
        else
        {
            giveHostButtonPanel.SetActive(false);
            giveInviteButtonPanel.SetActive(false);
            kickButtonPanel.SetActive(false);
        }

        // The tint always uses Unspecified, whatever the user's brand.
        Tinter.UpdateTintColors(PermissionLevel.Unspecified, gameObject);
    }

}
