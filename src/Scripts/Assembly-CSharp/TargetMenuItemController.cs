/*
 * Fills one target-menu row for a player. The row shows the seat number, the name colored by alive
 * state and a role label. It also shows the local player's selection icon, the vote count, a
 * voted-for toggle and any tag icons. It runs after the base update and reads everything from
 * targetInfo_, whose game state supplies the local player's role, targets and vote.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TargetMenuItemController : BaseTargetMenuItemController
{
    [Header("Mobile List Item Info")]
    public TextMeshProUGUI RoleNameLabel;
    public GameObject RolePanel;
    public Image SelectionIcon;
    public Toggle VotedFor;

    public override void UpdateItem(bool isADisguisedDisguiser = false)
    {
        base.UpdateItem(isADisguisedDisguiser);

        // A fixed target uses "targetfixed". Targeting oneself uses "targetself" if the role has
        // it, and otherwise the key stays "target1". If the role lacks the chosen key, the sprite
        // is left unchanged.
        string iconKey = "target1";

        if(targetInfo_.GameState.Me.FixedTarget != null)
        {
            iconKey = "targetfixed";
        }
        else if(targetInfo_.Player == targetInfo_.GameState.Me
            && targetInfo_.GameState.Me.CurrentRole.Icons.ContainsKey("targetself"))
        {
            iconKey = "targetself";
        }

        if (targetInfo_.GameState.Me.CurrentRole.Icons.ContainsKey(iconKey))
        {
            Sprite sprite = RoleIconAtlas.GetSprite(targetInfo_.GameState.Me.CurrentRole.Icons[iconKey]);
            SelectionIcon.sprite = sprite;
        }

        PlayerNameLabel.SetText(targetInfo_.Player.Name);
        // Positions are zero-based, so position 0 shows as 1.
        PositionLabel.SetText((targetInfo_.Player.Position+1).ToString());

        // Role label order: cleaned (role 200) or stoned (role 201) for a player with a role, then
        // rules role 18 for a disguised disguiser, then the real role, else empty.
        if (targetInfo_.Player.CurrentRole != null && (targetInfo_.Player.IsCleaned || targetInfo_.Player.IsStoned))
        {
            if (targetInfo_.Player.IsCleaned)
            {
                Role roleToShow = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[200];
                RoleNameLabel.SetText(roleToShow.Name);
                RoleNameLabel.color = roleToShow.Color;
            }
            else if (targetInfo_.Player.IsStoned)
            {
                Role roleToShow = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[201];
                RoleNameLabel.SetText(roleToShow.Name);
                RoleNameLabel.color = roleToShow.Color;
            }
        }
        else if (isADisguisedDisguiser)
        {
            Role roleToShow = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[18];

            if(roleToShow != null)
            {
                RoleNameLabel.SetText(roleToShow.Name);
                RoleNameLabel.color = roleToShow.Color;
            }
        }
        else if (targetInfo_.Player.CurrentRole != null)
        {
            RoleNameLabel.SetText(targetInfo_.Player.CurrentRole.Name);
            RoleNameLabel.color = targetInfo_.Player.CurrentRole.Color;
        }
        else
        {
            RoleNameLabel.SetText("");
        }

        // The role panel is hidden whenever the label ends up empty.
        RolePanel.SetActive(!string.IsNullOrEmpty(RoleNameLabel.text));

        PlayerNameLabel.color = targetInfo_.Player.IsAlive ? Color.white : Color.gray;

        if (ActionPanel != null)
        {
            ActionPanel.UpdatePanel();
            // The activation button is usable only if at least one action button state is true.
            ActivationButton.interactable = ActionPanel.ButtonStates.ContainsValue(true);
        }

        // The selection icon shows only when this player is the local player's first ability
        // target, in slot 0.
        bool isSelectedForAbility = targetInfo_.IsSelectedForAbility(0);
        SelectionIcon.gameObject.SetActive(isSelectedForAbility);

        CounterLabel.SetText(targetInfo_.Player.VoteCount.ToString());

        if (targetInfo_.Player.VoteCount > 0)
        {
            CounterPanel.SetActive(true);
        } else
        {
            CounterPanel.SetActive(false);
        }

        VotedFor.isOn = targetInfo_.GameState.Me.VoteTarget == targetInfo_.Player;

        var learnedSpecialInfo = false;
        // Each tag icon follows its own tag, and the panel shows if any tag is set.
        foreach (KeyValuePair<PlayerTag, GameObject> entry in TagIcons)
        {
            var hasTag = targetInfo_.Player.Tags.IsSet(entry.Key);

            if (hasTag)
            {
                learnedSpecialInfo = true;
            }

            entry.Value.SetActive(hasTag);
        }

        TagIconsPanel.SetActive(learnedSpecialInfo);
    }


}
