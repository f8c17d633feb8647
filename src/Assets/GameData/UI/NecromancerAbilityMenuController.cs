/*
 * Adjusts the secondary-target menu for a role that picks a first target and then a second:
 * choosing oneself first is the ghoul case, and choosing anyone else is the zombie case. SetTarget
 * records both flags on the local player before the base class runs, then rewrites the button and
 * description for the self case. The two chat methods build localized keys from whether a target
 * was chosen before and whether a target is the local player.
 */
using System;
using TMPro;
using UnityEngine;

public class NecromancerAbilityMenuController : SecondaryTargetController
{
    public override void SetTarget(Player player)
    {
        ActiveGameState.Me.IsGhouling = player.Position == ActiveGameState.Me.Position;
        // If target has no role yet or has the Safe Zombie tag
        ActiveGameState.Me.SafeZombieForTeammates = player.CurrentRole == null || player.CurrentRole.Tags.IsSet(RoleTag.SafeZombie);
        
        base.SetTarget(player);
        // Runs after base.SetTarget, so these labels replace whatever the base set; the %player%
        // placeholder becomes the localized ghoul name in yellow.
        if (player.Position == ActiveGameState.Me.Position)
        {
            ConfirmButtonLabel.SetText(l10n("GUI_ROLE_ABILITY_VERB_" + ActiveGameState.Me.CurrentRole.Id + "_GHOUL"));
            var roleActionTitle = "GUI_ROLE_" + GlobalServiceLocator.GameService.ActiveGameState.Me.CurrentRole.Id + "_SECOND_TARGET_TITLE";
            if (GlobalServiceLocator.LocalizationService.StringExists(roleActionTitle))
            {
                ActionDescriptionLabel.gameObject.SetActive(true);
                ActionDescriptionLabel.SetText(l10n(roleActionTitle).Replace("%player%", string.Format("<color=yellow>{0}</color>", l10n("GUI_GHOUL"))));
            }
            else
            {
                ActionDescriptionLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Key example: role id 12, with a previous target, targeting oneself gives
    /// GUI_ROLE_12_TARGETING_X2_SELF; %target% becomes the bold sprite tag followed by the name.
    /// </summary>
    public override void RaiseFirstTargetChatMessage()
    {
        var message = l10n(string.Format("GUI_ROLE_{0}_TARGETING_X{1}{2}", ActiveGameState.Me.CurrentRole.Id, HadPreviousTarget ? "2" : "1", ActiveGameState.Me.Position == firstTarget_.Position ? "_SELF" : "")).Replace("%target%", string.Format("<b>{0}</b>", StringUtils.GetPlayerSpriteTag(firstTarget_.Position) + firstTarget_.Name));
        RaiseChatFeedback(message, true);
    }

    /// <summary>
    /// The key prefix is fixed rather than taken from the current role: with no previous target and
    /// oneself as second target, the key is GUI_ROLE_59_TARGETING_X1_TARGET2_SELF.
    /// </summary>
    public override void RaiseSecondTargetChatMessage()
    {
        var message = "";
        var monsterType = "";
        var self = "";
        var firstPrefix = HadPreviousTarget ? "X2" : "X1";
        var actionType = "";

        if (ActiveGameState.Me == firstTarget_)
        {
            monsterType = l10n("GUI_GHOUL");
            actionType = l10n("GUI_ROLE_ABILITY_VERB_59_GHOUL");
        }
        else
        {
            monsterType = l10n("GUI_ZOMBIE");
            // The action verb comes from the first target's role, is empty when that player has no
            // role yet, and is lowercased when substituted.
            actionType = firstTarget_.CurrentRole != null ? l10n("GUI_ROLE_ABILITY_VERB_" + firstTarget_.CurrentRole.Id) : "";
        }

        if (ActiveGameState.Me == secondTarget_)
        {
            self = "_SELF";
        }
        else
        {
            self = "";
        }

        message = l10n(string.Format("GUI_ROLE_59_TARGETING_{0}_TARGET2{1}", firstPrefix, self))
            .Replace("%monstertype%", monsterType)
            .Replace("%actiontype%", actionType.ToLower())
            .Replace("%target%", string.Format("<b>{0}</b>", StringUtils.GetPlayerSpriteTag(secondTarget_.Position) + secondTarget_.Name));
        RaiseChatFeedback(message, true);
    }
}
