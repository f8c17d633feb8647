/*
 * Adds a status tooltip to the invite row. After the base class sets the name and status icon,
 * each invite status is mapped to one localization key, and that key's text goes into the tooltip.
 */
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigPartyMemberInviteListItem : BasePartyMemberInviteListItem
{
    public TooltipTrigger tooltipTrigger;

    protected override void OnDataSet(PartyMemberInvite data)
    {
        // The base call runs first so that the name and status sprite are set before the tooltip
        // is chosen.
        base.OnDataSet(data);

        switch (data.Status)
        {
            case PartyMemberInviteStatus.Accepted:
                // The trigger receives text already resolved through l10n rather than a key.
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_ACCEPTED");
                break;
            case PartyMemberInviteStatus.Canceled:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_CANCELED");
                break;
            case PartyMemberInviteStatus.Denied:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_DECLINED");
                break;
            case PartyMemberInviteStatus.Left:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_LEFT");
                break;
            case PartyMemberInviteStatus.Failed:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_FAILED");
                break;
            case PartyMemberInviteStatus.NoCoven:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_NO_COVEN");
                break;
            case PartyMemberInviteStatus.Locale:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_LOCALE_DIFFERS");
                break;
            // Loading gets its own tooltip text here, even though the base class shows the pending
            // sprite for it.
            case PartyMemberInviteStatus.Loading:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_LOADING");
                break;
            case PartyMemberInviteStatus.Pending:
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_PENDING");
                break;
            // Kicked gets its own text, while the base class reuses the left sprite for it.
            case PartyMemberInviteStatus.Kicked:
                tooltipTrigger.NonLocalizedString = l10n("GUI_KICKED");
                break;
            // An unknown status logs a warning and falls back to the pending text. This matches
            // the base class, which falls back to the pending sprite.
            default:
                Debug.LogWarningFormat("Unrecognized PartyMemberInviteStatus passed to BigPartyMemberInviteListItem. Status: {0}", data.Status);
                tooltipTrigger.NonLocalizedString = l10n("GUI_PARTY_PENDING");
                break;
        }
    }
}
