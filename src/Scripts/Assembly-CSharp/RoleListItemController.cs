/*
 * Shows one role as a list row: its name in the role's color, swapped for a colored localized name
 * when one exists. A button press sends the stored role id through onRoleClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoleListItemController : ListItem<Role>
{
    public TMPro.TextMeshProUGUI RoleNameLabel;
    public Button RoleButton;

    [HideInInspector]
    public int RoleId;

    /// <summary>
    /// It starts as an empty delegate, so pressing the button with no subscribers does nothing.
    /// </summary>
    public Action<int> onRoleClicked = delegate { };

    void Start()
    {
        RoleButton.onClick.AddListener(OnRoleButtonClick);
    }

    protected override void OnDataSet(Role role)
    {
        SetRole(role.Id, role.Name, role.Color);
    }


    public void SetRole(int roleId, string name, Color color)
    {

        // The localized key is built from the role id, so role 7 looks up GUI_ROLE_7_COLORED.
        if (GlobalServiceLocator.LocalizationService.StringExists(string.Format("GUI_ROLE_{0}_COLORED", roleId)))
        {
            name = l10n(string.Format("GUI_ROLE_{0}_COLORED", roleId));
        }

        RoleNameLabel.SetText(name);
        RoleNameLabel.color = color;
        RoleId = roleId;
    }


    void OnRoleButtonClick()
    {
        onRoleClicked(RoleId);
    }
}
