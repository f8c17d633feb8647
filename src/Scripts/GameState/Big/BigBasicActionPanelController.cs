/*
 * Adds extra behaviour to the action panel when it is shown inline with a target row; panels where
 * IsInlinePanel is false behave exactly like the base. After the base refresh, the icon labels on
 * all four vote and ability buttons are hidden when both groups have a button showing. The ability
 * tooltip is then set from a localization key built from the local player's role id.
 */
using TMPro;
using UnityEngine;

public class BigBasicActionPanelController : ActionPanelController
{
    [Header("Inline Only")]
    public bool IsInlinePanel;
    public TooltipTrigger AbilityTooltip;

    public override void UpdatePanel()
    {
        base.UpdatePanel();

        if (IsInlinePanel)
        {
            // && binds tighter than ||, so each side reads (a && b) || (c && d): true when the
            // vote or cancel-vote button is visible, and also the ability or cancel-ability button
            // is visible.
            bool hideIcons = (VoteButton.gameObject.activeSelf && VoteButton.gameObject.activeInHierarchy || CancelVoteButton.gameObject.activeSelf && CancelVoteButton.gameObject.activeInHierarchy)
                && (AbilityButton.gameObject.activeSelf && AbilityButton.gameObject.activeInHierarchy || CancelAbilityButton.gameObject.activeSelf && CancelAbilityButton.gameObject.activeInHierarchy);

            // Passing true makes the search include inactive children, so an icon that was hidden
            // earlier is still found and can be shown again.
            TextMeshProUGUI voteIcon = AbilityButton.GetComponentInChildren<TextMeshProUGUI>(true);
            TextMeshProUGUI cancelVoteIcon = CancelAbilityButton.GetComponentInChildren<TextMeshProUGUI>(true);
            TextMeshProUGUI abilityIcon = VoteButton.GetComponentInChildren<TextMeshProUGUI>(true);
            TextMeshProUGUI cancelAbilityIcon = CancelVoteButton.GetComponentInChildren<TextMeshProUGUI>(true);

            if (voteIcon != null)
                voteIcon.gameObject.SetActive(!hideIcons);

            if (cancelVoteIcon != null)
                cancelVoteIcon.gameObject.SetActive(!hideIcons);

            if (abilityIcon != null)
                abilityIcon.gameObject.SetActive(!hideIcons);

            if (cancelAbilityIcon != null)
                cancelAbilityIcon.gameObject.SetActive(!hideIcons);

            if (AbilityTooltip != null)
            {
                // The key ends with the role id: role id 5 gives "GUI_ROLE_ABILITY_VERB_5". A
                // fixed target adds "_FIXED". Targeting yourself adds "_SELF", but only if that
                // string exists.
                string key = string.Format("GUI_ROLE_ABILITY_VERB_{0}", target_.GameState.Me.CurrentRole.Id);

                if (target_.GameState.Me.FixedTarget != null)
                {
                    key = string.Format("GUI_ROLE_ABILITY_VERB_{0}_FIXED", target_.GameState.Me.CurrentRole.Id);
                }
                else if (target_.Player == target_.GameState.Me)
                {
                    var selfKey = string.Format("GUI_ROLE_ABILITY_VERB_{0}_SELF", target_.GameState.Me.CurrentRole.Id);
                    // The _SELF variant is optional per role, so its key is only used after
                    // checking that the string exists. Otherwise the plain key stays.
                    if (GlobalServiceLocator.LocalizationService.StringExists(selfKey))
                    {
                        key = selfKey;
                    }
                }

                var tooltip = l10n(key);

                // An empty lookup leaves the previous tooltip text in place instead of blanking
                // it.
                if (!string.IsNullOrEmpty(tooltip))
                {
                    AbilityTooltip.NonLocalizedString = tooltip;
                }
            }
        }
    }
}
