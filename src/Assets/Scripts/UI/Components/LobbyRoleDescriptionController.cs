/*
 * Fills three labels with a role's localized name, description and ability text, looking each key
 * up by the role's Id.
 */
#region
using TMPro;
using UnityEngine;
#endregion

public class LobbyRoleDescriptionController : UIController {
    public TextMeshProUGUI roleNameLabel;
    public TextMeshProUGUI roleDescLabel;
    public TextMeshProUGUI roleAbilityLabel;

    public void SetRole(Role role) {
        // Each text starts empty and is replaced only when its key exists, so a role with no
        // description key shows a blank label rather than a raw key.
        var roleDescription = string.Empty;
        var roleAbility = string.Empty;
        string key = string.Format("GUI_LOBBY_{0}_DESCRIPTION", role.Id);
        if (GlobalServiceLocator.LocalizationService.StringExists(key)) {
            roleDescription = l10n(key);
        }

        key = string.Format("GUI_LOBBY_{0}_ABILITY", role.Id);
        if (GlobalServiceLocator.LocalizationService.StringExists(key)) {
            roleAbility = l10n(key);
        }

        // Use colored version of role name, if it exists.
        var coloredRoleName = role.Name;
        if (GlobalServiceLocator.LocalizationService.StringExists(
            string.Format("GUI_ROLE_{0}_COLORED", role.Id))) {
            coloredRoleName = l10n(string.Format("GUI_ROLE_{0}_COLORED", role.Id));
        }

        roleNameLabel.SetText(coloredRoleName);
        roleNameLabel.color = role.Color;

        roleDescLabel.SetText(roleDescription);
        roleAbilityLabel.SetText(roleAbility);
        // The ability label is always yellow, while the name takes the role's own colour.
        roleAbilityLabel.color = Color.yellow;
    }
}
