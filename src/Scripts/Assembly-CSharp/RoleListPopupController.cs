/*
 * Popup that shows a role's name in that role's color above a RandomRoleListController list built
 * for the role. Clicks in that list are passed on through the popup's own onRoleClicked. Load
 * fills the popup, and Close detaches from the list and destroys the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class RoleListPopupController : UIController
{
    public TextMeshProUGUI RoleNameLabel;
    public RandomRoleListController randomRoleListController;

    public RectTransform RoleCardAnchor;

    public Action<int> onRoleClicked = delegate { };

    void Awake()
    {
        // Mobile keeps full size, and other platforms shrink the popup to 0.6.
        float boxScale = GlobalServiceLocator.ApplicationService.IsMobilePlatform ? 1f : 0.6f;

        gameObject.GetComponent<RectTransform>().localScale = new Vector3(boxScale, boxScale, boxScale);
    }

    void Start()
    {

    }

    public void Load(Role role)
    {
        // Detaching before attaching keeps repeated Load calls from stacking the handler, which
        // would raise onRoleClicked several times per click.
        randomRoleListController.onRoleClicked -= HandleOnRoleClicked;
        String roleName = role.Name;

        if (GlobalServiceLocator.LocalizationService.StringExists(string.Format("GUI_ROLE_{0}_COLORED", role.Id)))
        {
            roleName = l10n(string.Format("GUI_ROLE_{0}_COLORED", role.Id));
        }

        RoleNameLabel.SetText(roleName);
        RoleNameLabel.color = role.Color;

        randomRoleListController.BuildList(role);
        randomRoleListController.onRoleClicked += HandleOnRoleClicked;
    }


    private void HandleOnRoleClicked(int role)
    {
        onRoleClicked(role);
    }

    public void Close()
    {
        // The handler is detached before the object is destroyed, so the list no longer calls into
        // this popup.
        randomRoleListController.onRoleClicked -= HandleOnRoleClicked;
        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }
}
