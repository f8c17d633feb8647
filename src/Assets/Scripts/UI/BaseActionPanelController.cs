/*
 * Shared base for a panel of per-player action buttons. Awake registers only the optional buttons
 * that are assigned, and derived panels add their own buttons before calling it. SetTarget
 * supplies the player and game state that the handlers and UpdatePanel read. Each click handler
 * plays a sound and raises OnTargetEvent with a fixed event type. UpdatePanel writes a visibility
 * flag for each assigned button into ButtonStates, then activates or deactivates each registered
 * button from that map.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using System;

public abstract class BaseActionPanelController : UIController
{
    [Header("Action Buttons - leave blank for Inline")]
    public Button TauntButton;
    public Button LastWillButton;
    public Button DeathNoteButton;
    public Button WhisperButton;
    public Button ReportButton;
    public Button IgnoreButton;
    public Button UnignoreButton;
    public GameObject NoLastWillIcon;

    [HideInInspector]
    public Dictionary<ActionButtons, bool> ButtonStates = new Dictionary<ActionButtons, bool>();

    /// <summary>
    /// Keys both actionButtons_ and ButtonStates. ActionPanelController registers the first four.
    /// </summary>
    public enum ActionButtons
    {
        Vote,
        CancelVote,
        Ability,
        CancelAbility,
        Taunt,
        LastWill,
        DeathNote,
        Whisper,
        Report,
        Ignore,
        Unignore,
    }

    /// <summary>
    /// Maps each registered kind to its button. Filled in Awake, by this class and by derived ones.
    /// </summary>
    protected Dictionary<ActionButtons, Button> actionButtons_ = new Dictionary<ActionButtons, Button>();
    protected Target target_;

    public event Action<TargetEvent> OnTargetEvent;

    protected void RaiseOnTargetEvent(TargetEvent evt)
    {
        // Invokes the event directly, so a subscriber must be attached before any button is
        // clicked.
        OnTargetEvent(evt);
    }

    /// <summary>
    /// Only assigned buttons are added, so buttons left blank for inline use never enter the
    /// activation loop.
    /// </summary>
    protected virtual void Awake()
    {
        if (TauntButton != null)
        {
            actionButtons_[ActionButtons.Taunt] = TauntButton;
        }
        if (LastWillButton != null)
        {
            actionButtons_[ActionButtons.LastWill] = LastWillButton;
        }
        if (DeathNoteButton != null)
        {
            actionButtons_[ActionButtons.DeathNote] = DeathNoteButton;
        }
        if (WhisperButton != null)
        {
            actionButtons_[ActionButtons.Whisper] = WhisperButton;
        }
        if (ReportButton != null)
        {
            actionButtons_[ActionButtons.Report] = ReportButton;
        }
        if (IgnoreButton != null)
        {
            actionButtons_[ActionButtons.Ignore] = IgnoreButton;
        }
        if (UnignoreButton != null)
        {
            actionButtons_[ActionButtons.Unignore] = UnignoreButton;
        }
    }

    /// <summary>
    /// Must be called before any click handler or UpdatePanel, because both read target_ without a
    /// null check.
    /// </summary>
    public virtual void SetTarget(Target target)
    {
        target_ = target;
    }

    public void HandleClickTauntAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Taunt, 1, target_.Player));
    }

    public void HandleClickLastWillAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.LastWill, 1, target_.Player));
    }

    public void HandleClickDeathNoteAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.DeathNote, 1, target_.Player));
    }

    public void HandleClickWhisperAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Whisper, 1, target_.Player));
    }

    public void HandleClickReportAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Report, 1, target_.Player));
    }

    public void HandleClickIgnoreAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Ignore, 1, target_.Player));
    }

    public void HandleClickUnignoreAction()
    {
        PlaySound("Sound/Common/ClickSound");
        RaiseOnTargetEvent(new TargetEvent(TargetEventType.Unignore, 1, target_.Player));
    }

    public virtual void UpdatePanel()
    {
        if (TauntButton != null)
        {
            // Shown in a tauntable phase unless the target is both Dead and Buried, so a dead but
            // unburied player still shows it.
            ButtonStates[ActionButtons.Taunt] = (
                target_.GameState.IsInTauntablePhase() &&
                !(target_.Player.Tags.IsSet(PlayerTag.Dead) && target_.Player.Tags.IsSet(PlayerTag.Buried))
            );
        }

        if (LastWillButton != null)
        {
            // A dead, cleaned, unstoned target shows the last will only when Me is a janitor. A
            // stoned target never shows it.
            bool showLastWill = (
                !target_.Player.IsAlive &&
                (
                    !target_.Player.Tags.IsSet(PlayerTag.Cleaned) ||
                    (target_.Player.Tags.IsSet(PlayerTag.Cleaned) && target_.GameState.Me.IsJanitor())
                ) &&
                !target_.Player.Tags.IsSet(PlayerTag.Stoned)
            );

            ButtonStates[ActionButtons.LastWill] = showLastWill;

            if (showLastWill)
            {
                // Passing true also finds the label on an inactive child.
                TextMeshProUGUI textMesh = LastWillButton.GetComponentInChildren<TextMeshProUGUI>(true);

                if (textMesh != null)
                {
                    // A will of only whitespace counts as empty and shows the no-last-will label
                    // and icon.
                    if (target_.Player.LastWill.Trim().Length > 0)
                    {
                        textMesh.SetText(l10n("GUI_LAST_WILL"));
                        if (NoLastWillIcon != null)
                        {
                            NoLastWillIcon.SetActive(false);
                        }
                    }
                    else
                    {
                        textMesh.SetText(l10n("GUI_NO_LAST_WILL"));
                        if (NoLastWillIcon != null)
                        {
                            NoLastWillIcon.SetActive(true);
                        }
                    }
                }
            }
        }

        if (DeathNoteButton != null)
        {
            // Shown only for a dead target with a non-empty death note.
            ButtonStates[ActionButtons.DeathNote] = (
                !target_.Player.IsAlive &&
                !String.IsNullOrEmpty(target_.Player.DeathNote)
            );
        }

        if (WhisperButton != null)
        {
            // Whispering needs the day ability phase, both players alive and unrevealed, and a
            // target other than Me.
            ButtonStates[ActionButtons.Whisper] = (
                target_.GameState.InDayAbilityPhase() &&
                !target_.Player.Tags.IsSet(PlayerTag.Revealed) &&
                !target_.GameState.Me.Tags.IsSet(PlayerTag.Revealed) &&
                target_.Player.IsAlive &&
                target_.GameState.Me.IsAlive &&
                target_.Player != target_.GameState.Me
            );
        }

        if (ReportButton != null)
        {
            // Report, Ignore and Unignore are hidden on Me's own row, which is matched by
            // Position. Ignore and Unignore then split on the target's Ignored flag, so only one
            // of them shows.
            ButtonStates[ActionButtons.Report] = !target_.GameState.Me.Position.Equals(target_.Player.Position);
        }

        if (IgnoreButton != null)
        {
            ButtonStates[ActionButtons.Ignore] = !target_.GameState.Me.Position.Equals(target_.Player.Position) && !target_.Player.Ignored;
        }

        if (UnignoreButton != null)
        {
            ButtonStates[ActionButtons.Unignore] = !target_.GameState.Me.Position.Equals(target_.Player.Position) && target_.Player.Ignored;
        }

        // A registered button whose kind has no ButtonStates entry keeps its current active state.
        if (actionButtons_ != null && actionButtons_.Count > 0)
        {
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
