/*
 * Extends the base action panel with vote and ability buttons for the player the panel targets.
 * Awake registers these four buttons in the shared button map before the base adds its optional
 * buttons. Each handler plays a click and raises a target event carrying the target's player.
 * UpdatePanel works out each button's state from the local player (Me) and the game phase, then
 * lets the base compute and apply its own states. After that it sets the ability label and icon
 * from Me's current role and applies every state again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using System;

public abstract class ActionPanelController : BaseActionPanelController
{
    [Header("Action Buttons")]
    public Button VoteButton;
    public Button CancelVoteButton;
    public Button AbilityButton;
    public Button CancelAbilityButton;
    public UnityEngine.U2D.SpriteAtlas RoleIconSpriteAtlas;
    public Image AbilityIcon;
    public Image CancelAbilityIcon;

    private string m_cancelLabel = string.Empty;

    protected override void Awake()
    {
        // These four are stored even when null, because the activation loops skip null buttons, so
        // a panel may leave any of them unassigned.
        actionButtons_[ActionButtons.Ability] = AbilityButton;
        actionButtons_[ActionButtons.CancelAbility] = CancelAbilityButton;
        actionButtons_[ActionButtons.Vote] = VoteButton;
        actionButtons_[ActionButtons.CancelVote] = CancelVoteButton;

        // Localized once here and reused on every refresh of the cancel ability label.
        m_cancelLabel = l10n("GUI_CANCEL");

        base.Awake();
    }

    /// <summary>
    /// Reads target_.Player directly, so SetTarget must have been called before the button is
    /// clicked.
    /// </summary>
    public void HandleToggleAbilityAction()
    {
        PlaySound("Sound/Common/ClickSound");

        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Ability, 1, target_.Player));
    }

    public void HandleToggleCancelAbilityAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.CancelAbility, 1, target_.Player));
    }

    public void HandleToggleVoteAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Vote, 1, target_.Player));
    }

    public void HandleToggleCancelVoteAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.CancelVote, 1, target_.Player));
    }

    public override void UpdatePanel()
    {
        // Without a target, game state or local player nothing is recomputed, the base is not
        // called, and every button keeps its last visibility.
        if (target_ != null && target_.GameState != null && target_.GameState.Me != null)
        {
            if (AbilityButton != null)
            {
                // Ability and CancelAbility exclude each other for one target. Both need Me to be
                // able to target the player, and IsSelectedForAbility(0) decides which one shows.
                ButtonStates[ActionButtons.Ability] = target_.GameState.Me.CanTarget(target_.GameState, target_.Player) && !target_.IsSelectedForAbility(0);
            }

            if (CancelAbilityButton != null)
            {
                ButtonStates[ActionButtons.CancelAbility] = target_.GameState.Me.CanTarget(target_.GameState, target_.Player) && target_.IsSelectedForAbility(0);
            }

            if (VoteButton != null)
            {
                // Vote and CancelVote share every condition except IsVotedAgainst, so at most one
                // of the pair shows. Both are hidden outside the Voting phase or while Me is dead.
                ButtonStates[ActionButtons.Vote] = (
                    target_.GameState.Me.IsAlive &&
                    target_.GameState.CurrentPhase == GameState.Phase.Voting &&
                    target_.GameState.Me.CanVoteFor(target_.GameState, target_.Player) &&
                    !target_.IsVotedAgainst()
                );
            }

            if (CancelVoteButton != null)
            {
                ButtonStates[ActionButtons.CancelVote] = (
                    target_.GameState.Me.IsAlive &&
                    target_.GameState.CurrentPhase == GameState.Phase.Voting &&
                    target_.GameState.Me.CanVoteFor(target_.GameState, target_.Player) &&
                    target_.IsVotedAgainst()
                );
            }

            // The base fills in the shared buttons and already applies every entry in
            // ButtonStates, including the four set above.
            base.UpdatePanel();

            // A role with Id 3 gives GUI_ROLE_ABILITY_VERB_3. A fixed target switches to the
            // _FIXED key, and targeting oneself switches to the _SELF key only when that string
            // exists.
            string verbKey = string.Format("GUI_ROLE_ABILITY_VERB_{0}", target_.GameState.Me.CurrentRole.Id);
            if (target_.GameState.Me.FixedTarget != null)
            {
                verbKey = string.Format("GUI_ROLE_ABILITY_VERB_{0}_FIXED", target_.GameState.Me.CurrentRole.Id);
            }else if(target_.Player == target_.GameState.Me)
            {
                string verbSelfKey = string.Format("GUI_ROLE_ABILITY_VERB_{0}_SELF", target_.GameState.Me.CurrentRole.Id);
                if (GlobalServiceLocator.LocalizationService.StringExists(verbSelfKey))
                {
                    verbKey = verbSelfKey;
                }
            }

            if (AbilityButton != null){
                TextMeshProUGUI buttonLabel = AbilityButton.GetComponentInChildren<TextMeshProUGUI>();
                // If the chosen key has no localized string, or it localizes to empty, the label
                // keeps its existing text.
                if(buttonLabel != null && GlobalServiceLocator.LocalizationService.StringExists(verbKey))
                {
                    string label = l10n(verbKey);
                    if (!string.IsNullOrEmpty(label))
                    {
                        // A failure while setting the text is only logged, so the icon and
                        // activation steps below still run.
                        try{
                            buttonLabel.SetText(label);
                        }catch(Exception e)
                        {
                            Debug.LogErrorFormat("Exception occurred while setting ability button label to '{0}'. Exception: {1}", label, e.Message);
                        }
                    }
                }
            }

            if(CancelAbilityButton != null)
            {
                TextMeshProUGUI buttonLabel = CancelAbilityButton.GetComponentInChildren<TextMeshProUGUI>();
                if(buttonLabel != null)
                {
                    try{
                        buttonLabel.SetText(m_cancelLabel);
                    }catch(Exception e)
                    {
                        Debug.LogErrorFormat("Exception occurred while setting cancel ability button label to '{0}'. Exception: {1}", m_cancelLabel, e.Message);
                    }
                }
            }

            // Icon keys follow the same priority as the label: fixed target first, then self
            // target when the role defines a targetself icon, and otherwise target1.
            string iconKey = "target1";
            if (target_.GameState.Me.FixedTarget != null)
            {
                iconKey = "targetfixed";
            } else if(target_.Player == target_.GameState.Me && target_.GameState.Me.CurrentRole.Icons.ContainsKey("targetself"))
            {
                iconKey = "targetself";
            }
            // If the role has no icon under the chosen key, both icons keep their current sprites.
            // Otherwise the cancel icon gets the same sprite as the ability icon.
            if(target_.GameState.Me.CurrentRole.Icons.ContainsKey(iconKey)){
                Sprite AbilityIconSprite = RoleIconSpriteAtlas.GetSprite(target_.GameState.Me.CurrentRole.Icons[iconKey]);
                AbilityIcon.sprite = AbilityIconSprite;
                CancelAbilityIcon.sprite = AbilityIconSprite;
                AbilityIcon.preserveAspect = true;
                CancelAbilityIcon.preserveAspect = true;
            }

            // Re-applies every stored state. A registered button with no ButtonStates entry keeps
            // its current active state.
            foreach (KeyValuePair<ActionButtons, Button> ab in actionButtons_)
            {
                if (ab.Value != null &&
                    ab.Value.gameObject != null &&
                    ButtonStates != null &&
                    ButtonStates.ContainsKey(ab.Key))
                {
                    ab.Value.gameObject.SetActive(ButtonStates[ab.Key]);
                }
            }
        }
    }
}
