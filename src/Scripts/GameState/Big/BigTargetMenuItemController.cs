/*
 * Refreshes one row of the big target menu from its player. It shows the one-based seat number and
 * a coloured name. The role text comes, in order of priority, from a cleaned or stoned substitute,
 * a disguised-disguiser role, then the player's own role. Each has a fixed English fallback if the
 * rules give no name. It then refreshes any attached action panels, shows the vote count only when
 * above zero, and shows the tag panel only if some tag icon is on.
 */
using UnityEngine;

public class BigTargetMenuItemController : BaseTargetMenuItemController
{
    public override void UpdateItem(bool isADisguisedDisguiser = false)
    {
        base.UpdateItem(isADisguisedDisguiser);

        // Positions are zero-based, so position 0 is shown as "1".
        PositionLabel.SetText((targetInfo_.Player.Position+1).ToString());

        string playerName = targetInfo_.Player.Name;

        Color playerNameColor;

        string secondaryInfoText = string.Empty;

        Color secondaryInfoColor = Color.white;

        string target;
        playerNameColor = (targetInfo_.Player.IsAlive ? Color.white : Color.gray);
        // The cleaned/stoned substitute only applies when the player's role is known. Otherwise
        // the later branches decide.
        if (targetInfo_.Player.CurrentRole != null && (targetInfo_.Player.IsCleaned || targetInfo_.Player.IsStoned))
        {
            Role role;

            if (targetInfo_.Player.IsCleaned)
            {
                role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[ 200 ];

                // If the rules' entry 200 is missing or unnamed, the literal "(Cleaned)" in white
                // is used instead.
                if (role != null && !string.IsNullOrEmpty(role.Name))
                {
                    secondaryInfoText = "(" + role.Name + ")";
                    secondaryInfoColor = role.Color;
                }
                else
                {
                    secondaryInfoText = "(Cleaned)";
                    secondaryInfoColor = Color.white;
                }
            }
            else if (targetInfo_.Player.IsStoned)
            {
                role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[ 201 ];

                if (role != null && !string.IsNullOrEmpty(role.Name))
                {
                    secondaryInfoText = "(" + role.Name + ")";
                    secondaryInfoColor = role.Color;
                }
                else
                {
                    secondaryInfoText = "(Stoned)";
                    secondaryInfoColor = Color.white;
                }
            }
        }
        else if (isADisguisedDisguiser)
        {
            Role role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[ 18 ];

            if (role != null && !string.IsNullOrEmpty(role.Name))
            {
                secondaryInfoText = "(" + role.Name + ")";
                secondaryInfoColor = role.Color;
            }
            else
            {
                secondaryInfoText = "(Disguiser)";
                secondaryInfoColor = Color.red;
            }
        }
        else if (targetInfo_.Player.CurrentRole != null && !string.IsNullOrEmpty(targetInfo_.Player.CurrentRole.Name))
        {
            secondaryInfoText = "(" + targetInfo_.Player.CurrentRole.Name + ")";
            secondaryInfoColor = targetInfo_.Player.CurrentRole.Color;
        }
        else
        {
            // A single space, unlike the empty string used elsewhere, keeps a character after the
            // name's closing tag.
            secondaryInfoText = " ";
        }

        target = string.Format("<color=#{0}>{1}</color> <color=#{2}>{3}</color>",
                ColorUtility.ToHtmlStringRGB(playerNameColor), playerName,
                ColorUtility.ToHtmlStringRGB(secondaryInfoColor), secondaryInfoText);

        PlayerNameLabel.SetText(target);

        if (ActionPanel != null)
        {
            ActionPanel.UpdatePanel();

            // The activation button is usable only if at least one button state in the action
            // panel is true.
            ActivationButton.interactable = ActionPanel.ButtonStates.ContainsValue(true);
        }

        if (InlineActionPanel != null)
        {
            (InlineActionPanel as BigBasicActionPanelController).UpdatePanel();
        }


        CounterLabel.SetText(targetInfo_.Player.VoteCount.ToString());

        // The counter always shows the vote count, but its panel is visible only when the count is
        // above zero.
        if (targetInfo_.Player.VoteCount > 0)
        {
            CounterPanel.SetActive(true);
        }
        else
        {
            CounterPanel.SetActive(false);
        }
    
        bool isAnyTagShown = false;

        // Each tag icon follows whether that tag is set on the player. The panel is hidden when no
        // tag is set.
        foreach (var kv in TagIcons)
        {
            bool isOn = targetInfo_.Player.Tags.IsSet(kv.Key);

            if (isOn)
                isAnyTagShown = true;

            kv.Value.SetActive(isOn);
        }

        TagIconsPanel.SetActive(isAnyTagShown);
    }
}
