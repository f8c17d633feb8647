/*
 * Asks the player for a second target once a first ability target exists. Start waits for
 * services, destroys the menu if there is no first target, fills the labels from localized strings
 * and adds one button for each player the current player can target. A button only records that
 * player's position. Confirm sends the recorded position as the secondary target, Close cancels
 * the primary target, and both destroy the menu.
 */
using TMPro;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Menu allowing user to use their Transporter Ability
/// </summary>
public class TransporterAbilityMenuController : AuxAbilityMenuController {
    /// <summary>
    /// Prefab for the player target buttons
    /// </summary>
    public Button PlayerButtonPrefab;

    /// <summary>
    /// Container to instantiate player target buttons into
    /// </summary>
    public GameObject PlayerButtonContainer;

    /// <summary>
    /// Label indicating ability title
    /// </summary>
    public TextMeshProUGUI Title;

    /// <summary>
    /// Ability Label
    /// </summary>
    public TextMeshProUGUI AbilityLabel;

    #region Private Variables
    /// <summary>
    /// Null until a player button is clicked; a later click replaces the earlier choice.
    /// </summary>
    private int? selectedPosition_ = null;
    #endregion

    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        GameState gameState = GlobalServiceLocator.GameService.ActiveGameState;

        if (gameState.Me.AbilityTargets.Count < 1) {
            Destroy(gameObject);
            yield break;
        }

        // If the role has no localized ability name, the label falls back to the night or day
        // ability text, depending on the phase.
        string abilityLabel = this.l10n("GUI_ROLE_" + gameState.Me.CurrentRole.Id + "_ABILITY_NAME");

        if (string.IsNullOrEmpty(abilityLabel)) {
            if (gameState.InNightAbilityPhase()) {
                abilityLabel = l10n("GUI_NIGHT_ABILITY");
            }
            else {
                abilityLabel = l10n("GUI_DAY_ABILITY");
            }
        }

        AbilityLabel.SetText(abilityLabel);

        // The title names AbilityTargets[0], with its sprite tag, in place of %player%.
        string transporterTitle = this.l10n("GUI_ROLE_" + gameState.Me.CurrentRole.Id + "_SECOND_TARGET_TITLE").Replace("%player%", StringUtils.GetPlayerSpriteTagIfEnabled(gameState.Me.AbilityTargets[0].Position) + gameState.Me.AbilityTargets[0].Name);

        Title.SetText(transporterTitle);

        // Set up the player buttons
        foreach (Player player in gameState.Players) {
            if (gameState.Me.CanTarget(gameState, player)) {
                var playerButton = Instantiate(PlayerButtonPrefab);
                playerButton.gameObject.transform.SetParent(PlayerButtonContainer.transform, false);
                playerButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().SetText(player.Name);

                // Read now, so the handler sends the position the player had when the button was
                // created.
                int position = player.Position;

                playerButton.onClick.AddListener(() => {
                    selectedPosition_ = position;
                });
            }
        }
    }

    public override void SetTarget(Player target)
    {
    }

    public void HandleConfirmClicked()
    {
        // Confirming with nothing picked sends no target and only closes the menu.
        if (selectedPosition_.HasValue)
        {
            // Send the chosen player as the secondary target
            GlobalServiceLocator.GameService.TargetPosition((int)AbilityCategoryEnum.Secondary, (int)selectedPosition_, false);
        }

        Destroy(gameObject);
    }

    public void HandleCloseClicked()
    {
        // Cancel the primary target
        GlobalServiceLocator.GameService.CancelTarget((int)AbilityCategoryEnum.Primary);
        Destroy(gameObject);
    }
}
