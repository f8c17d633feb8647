/*
 * Fills a role list with the roles that a random role can become, as listed in the game rules, and
 * forwards a click on any item as a role id through onRoleClicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RandomRoleListController : UIController
{
    //Public Variables
    public Color RoleTypeColor;

    public RoleListController roleListController;
    public Action<int> onRoleClicked = (a) => { };


    public void BuildList(Role role, int? version = null)
    {
        if (GlobalServiceLocator.GameRulesService.GetGameRules().RandomRoles.ContainsKey(role.Id) && roleListController != null)
        {
            foreach (Role seededRole in GlobalServiceLocator.GameRulesService.GetGameRules().RandomRoles[role.Id])
            {
                // The colored localized name is written onto the Role object held in the rules, so
                // later readers of that rule see it too.
                if (GlobalServiceLocator.LocalizationService.StringExists("GUI_ROLE_" + seededRole.Id + "_COLORED"))
                {
                    seededRole.Name = l10n("GUI_ROLE_" + seededRole.Id + "_COLORED");
                }
                
                var listItem = (RandomRoleListItemController)roleListController.AddItem(seededRole);
                listItem.onRoleClicked += Handle_OnRoleClicked;
            }
        }

        // Runs even when no items were added.
        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());

    }

    private void Handle_OnRoleClicked(int role) {
        onRoleClicked(role);
    }
}
