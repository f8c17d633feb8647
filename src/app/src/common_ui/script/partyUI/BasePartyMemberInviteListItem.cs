/*
 * Shows an invited user's name and picks a sprite for the invite's status.
 * BigPartyMemberInviteListItem calls this before setting its tooltip.
 */
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class BasePartyMemberInviteListItem : ListItem<PartyMemberInvite>
{
    public TextMeshProUGUI PlayerName;
    public Image InviteStatusImage;
    public Sprite InvitePending, InviteDenied, InviteAccepted, InviteCanceled, InviteLeft, InviteLocaleDiffers, InviteNoCoven, InviteFailed;

    protected override void OnDataSet(PartyMemberInvite data)
    {
        PlayerName.text = data.Username;
        // Ten statuses are handled but only eight sprites exist, so some statuses share a sprite.
        switch (data.Status)
        {
            case PartyMemberInviteStatus.Accepted:
                InviteStatusImage.sprite = InviteAccepted;
                break;
            case PartyMemberInviteStatus.Canceled:
                InviteStatusImage.sprite = InviteCanceled;
                break;
            case PartyMemberInviteStatus.Denied:
                InviteStatusImage.sprite = InviteDenied;
                break;
            case PartyMemberInviteStatus.Left:
                InviteStatusImage.sprite = InviteLeft;
                break;
            case PartyMemberInviteStatus.Failed:
                InviteStatusImage.sprite = InviteFailed;
                break;
            case PartyMemberInviteStatus.NoCoven:
                InviteStatusImage.sprite = InviteNoCoven;
                break;
            case PartyMemberInviteStatus.Locale:
                InviteStatusImage.sprite = InviteLocaleDiffers;
                break;
            // Loading is shown with the pending sprite, since there is no separate loading sprite.
            case PartyMemberInviteStatus.Loading:
                InviteStatusImage.sprite = InvitePending;
                break;
            case PartyMemberInviteStatus.Pending:
                InviteStatusImage.sprite = InvitePending;
                break;
            // Kicked reuses the left sprite, so a kicked member and a member who left look the
            // same.
            case PartyMemberInviteStatus.Kicked:
                InviteStatusImage.sprite = InviteLeft;
                break;
            // An unknown status logs a warning and shows the pending sprite rather than leaving
            // the previous sprite in place.
            default:
                Debug.LogWarningFormat("Unrecognized PartyMemberInviteStatus passed to PartyMemberInviteListItem. Status: {0}", data.Status);
                InviteStatusImage.sprite = InvitePending;
                break;
        }
    }
}
