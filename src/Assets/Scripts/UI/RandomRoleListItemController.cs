/*
 * Shows one role's name in its color and, when its button is pressed, raises onRoleClicked with
 * the stored role id; OnDataSet fills it from a Role, and the click listener is added in Start.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RandomRoleListItemController : ListItem<Role>
{
    public TextMeshProUGUI RoleNameLabel;
    public Button RoleButton;

    [HideInInspector]
    public int RoleId;

    public Action<int> onRoleClicked = (a) => { };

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
        RoleNameLabel.SetText(name);
        RoleNameLabel.color = color;
        RoleId = roleId;
    }

    private void OnRoleButtonClick() {
        onRoleClicked(RoleId);
    }
}
