/*
 * Builds the rich-text label for a secondary target row. The player's name is white if alive and
 * grey if dead. It is followed by a parenthesised role name in that role's colour. A cleaned or
 * stoned player shows the name of a fixed rules role in place of their real one. With no known
 * role, only the name is shown.
 */
using UnityEngine;

public class BigSecondaryTargetListItem : BaseSecondaryTargetListItem
{
    protected override void UpdateItem(Player data)
    {
        base.UpdateItem(data);
    
        string playerName = data.Name;
    
        Color playerNameColor;
    
        Color secondaryInfoColor;
    
        string secondaryInfoText;
    
        string stage;
    
        // Dead players' names are grey, living ones white.
        playerNameColor = (data.IsAlive ? Color.white : Color.gray);
    
        secondaryInfoText = string.Empty;
    
        secondaryInfoColor = Color.white;
    
        if (data.CurrentRole != null)
        {
            // Cleaned is checked before stoned, so a player with both flags shows the cleaned
            // entry.
            if (data.IsCleaned || data.IsStoned)
            {
                Role role;
    
                if (data.IsCleaned)
                {
                    // Entry 200 of the rules' role table supplies the substitute name and colour
                    // for a cleaned player.
                    role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[ 200 ];

                    secondaryInfoText = string.Format("({0})", role.Name);
                    secondaryInfoColor = role.Color;
                }
                else if (data.IsStoned)
                {
                    // Entry 201 plays the same part for a stoned player.
                    role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[ 201 ];

                    secondaryInfoText = string.Format("({0})", role.Name);
                    secondaryInfoColor = role.Color;
                }
            }
            else
            {
                secondaryInfoText = string.Format("({0})", data.CurrentRole.Name);

                secondaryInfoColor = data.CurrentRole.Color;
            }
        }
        else
        {
            secondaryInfoText = string.Empty;
        }
    
        // Example: an alive player "P1" whose role is named "X" with colour red produces
        // "<color=#FFFFFF>P1</color> <color=#FF0000>(X)</color>".
        stage = string.Format("<color=#{0}>{1}</color> <color=#{2}>{3}</color>",
                              ColorUtility.ToHtmlStringRGB(playerNameColor), playerName,
                              ColorUtility.ToHtmlStringRGB(secondaryInfoColor), secondaryInfoText);
    
        PlayerNameLabel.SetText(stage);
    }
}
