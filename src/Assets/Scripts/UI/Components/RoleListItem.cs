/*
 * Shows one role in a list as a coloured, localized name with an optional atlas icon. It reports
 * clicks in two ways: the assigned button raises the item-activated event, while
 * HandleRoleButtonClicked passes the stored role to OnRoleButtonClicked.
 */
#region
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;
#endregion

public class RoleListItem : ListItem<Role> {
    /// <summary>
    /// Starts as an empty lambda, so Invoke works even with no subscriber.
    /// </summary>
    public Action<Role> OnRoleButtonClicked = a => { };
    public TextMeshProUGUI roleName;
    public GameObject ButtonPanel;
    public Button button;
    /// <summary>
    /// Set in OnDataSet; HandleRoleButtonClicked sends it, so a click before any data is set passes
    /// null.
    /// </summary>
    private Role role_;
    public SpriteAtlas RoleIconAtlas;
    public Image RoleIconImage;

    private void Start() {
        if (button != null) {
            button.onClick.AddListener(() => {
                PlaySound("Sound/Common/ClickSound");
                RaiseOnItemActivated();
            });
        }
    }

    protected override void OnDataSet(Role role) {
        role_ = role;


        var coloredRoleName = role.Name;
        if (GlobalServiceLocator.LocalizationService.StringExists(string.Format("GUI_ROLE_{0}_COLORED",
            role.Id))) {
            coloredRoleName = l10n(string.Format("GUI_ROLE_{0}_COLORED", role.Id));
        }


        roleName.SetText(coloredRoleName);
        roleName.color = role.Color;

        // The icon changes only when both references are set, the role has a "main" icon entry and
        // the atlas finds that sprite; otherwise the image keeps whatever sprite it had.
        if (RoleIconAtlas != null && RoleIconImage != null && role.Icons.ContainsKey("main")) {
            if (RoleIconAtlas.GetSprite(role.Icons["main"]) != null) {
                RoleIconImage.sprite = RoleIconAtlas.GetSprite(role.Icons["main"]);
            }
        }
    }

    public void HandleRoleButtonClicked() {
        PlaySound("Sound/Common/ClickSound");
        OnRoleButtonClicked.Invoke(role_);
    }

    /// <summary>
    /// This toggles only the panel; SetRemoveButtonEnabled controls the button's interactable state
    /// separately.
    /// </summary>
    public void SetRemoveButtonVisible(bool visible) {
        if (ButtonPanel != null) {
            ButtonPanel.gameObject.SetActive(visible);
        }
    }

    public void SetRemoveButtonEnabled(bool enable) {
        if (button != null) {
            button.interactable = enable;
        }
    }
}
