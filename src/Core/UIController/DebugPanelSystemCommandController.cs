/*
 * Once services are ready, fills a dropdown with role names from the game rules, then sends chat
 * system commands: one passing the selected dropdown position, one resetting the cauldron cooldown
 * with a fixed argument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelSystemCommandController : MonoBehaviour
{
    public Dropdown RoleDropdown;

    private IEnumerator Start()
    {
        // Wait for 'database' to init.
        yield return new WaitForServiceInitialization();

        // Use the resulting options to populate the role dropdown
        Dictionary<int, Role> roles = GlobalServiceLocator.GameRulesService.GetGameRules().Roles;
        List<string> roleNames = new List<string>();
        // Dropdown options follow the dictionary's enumeration order.
        foreach (var roleKV in roles)
        {
            roleNames.Add(roleKV.Value.Name);
        }
        RoleDropdown.AddOptions(roleNames);
    }

    public void HandleClickSetRole()
    {
        // Sends the option's zero-based index as text, e.g. the third option sends "2".
        GlobalServiceLocator.ChatService.SendSystemCommand(Client.SystemCommandId.SetRole, RoleDropdown.value.ToString());
    }

    public void HandleClickResetCauldronCooldown()
    {
        Debug.Log("HandleClickResetCauldronCooldown");
        GlobalServiceLocator.ChatService.SendSystemCommand(Client.SystemCommandId.ResetCauldronCooldown, "1");
    }
}
