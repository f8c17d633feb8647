/*
 * Fills a secondary-target list row with the player's name and, when known, their role, each
 * wrapped in a TextMeshPro color tag. The role label is hidden when there is no role text.
 */
using TMPro;
using UnityEngine;

public class SecondaryTargetListItem : BaseSecondaryTargetListItem {

    public TextMeshProUGUI RoleNameLabel;
    public GameObject RoleNameLabelGO;
    
    protected override void UpdateItem(Player data)
    {
        base.UpdateItem(data);

        string name = data.Name;
        string role = string.Empty;

        // Living players show in white and dead ones in gray.
        Color playerColor = data.IsAlive ? Color.white : Color.gray;
        Color roleColor = Color.white;

        if (data.CurrentRole != null)
        {
            // A cleaned player shows rules role 200 and a stoned one shows role 201 instead of the
            // real role. If both flags are set, cleaned wins.
            if (data.IsCleaned || data.IsStoned)
            {
                if (data.IsCleaned)
                {
                    Role roleToShow = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[200];
                    role = string.Format("{0}", roleToShow.Name);
                    roleColor = roleToShow.Color;
                }
                else if (data.IsStoned)
                {
                    Role roleToShow = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[201];
                    role = string.Format("{0}", roleToShow.Name);
                    roleColor = roleToShow.Color;
                }
            }
            else
            {
                role = string.Format("{0}", data.CurrentRole.Name);
                roleColor = data.CurrentRole.Color;
            }
        }
        else
        {
            role = string.Empty;
        }


        // White gives "<color=#FFFFFF>name</color>", since ToHtmlStringRGB writes six hex digits
        // and no alpha.
        string coloredPlayerName = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(playerColor), name);

        PlayerNameLabel.SetText(coloredPlayerName);

        // A null CurrentRole leaves role empty, which clears the role label and hides it.
        if (role.Length > 0)
        {
            RoleNameLabelGO.SetActive(true);
            string coloredRoleName = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(roleColor), role);

            RoleNameLabel.SetText(coloredRoleName);
        }
        else
        {
            RoleNameLabel.SetText(string.Empty);
            RoleNameLabelGO.SetActive(false);
        }

    }
}
