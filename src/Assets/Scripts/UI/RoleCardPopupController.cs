/*
 * Popup showing a role's name in its color and its card, filled without a player; closing plays a
 * click and destroys the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoleCardPopupController : UIController
{
    public TextMeshProUGUI RoleNameLabel;
    public RoleCardController RoleCardPrefab;

    private void Start()
    {
    }

    public void Load(Role role)
    {
        RoleNameLabel.SetText(role.Name);
        RoleNameLabel.color = role.Color;

        RoleCardPrefab.SetRoleDetailsForPopup(role);
    }
    
    public void Close()
    {
        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");

        Close();
    }
}
