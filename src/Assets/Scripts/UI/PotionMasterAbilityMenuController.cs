/*
 * Drives the potion ability menu. A target arrives through SetTarget, the first potion with no
 * cooldown is picked, and SelectPotion fills the confirm button and action label from a
 * localization key, greying the button out for blocked targets. Show refreshes the three potion
 * gauges from the local player's cooldowns. Confirm sends the potion, faction target and night
 * target to the game service, posts chat feedback and hides the menu; cancel clears the target
 * instead.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PotionMasterAbilityMenuController : AuxAbilityMenuController
{
    [Header("Healing")]
    public Image HealPotion;
    public TextMeshProUGUI HealCounterLabel;
    public Button HealButton;
    public Image HealGlow;

    [Header("Attack")]
    public Image AttackPotion;
    public TextMeshProUGUI AttackCounterLabel;
    public Button AttackButton;
    public Image AttackGlow;

    [Header("Investigate")]
    public Image InvestigatePotion;
    public TextMeshProUGUI InvestigateCounterLabel;
    public Button InvestigateButton;
    public Image InvestigateGlow;

    [Header("Labels")]
    public TextMeshProUGUI TargetingLabel;
    public TextMeshProUGUI ActionLabel;

    [Header("Confirm")]
    public Button ConfirmButton;
    public TextMeshProUGUI ConfirmButtonLabel;

    private string targetName_;
    /// <summary>
    /// Localization key of the chosen action; SelectPotion appends "_DISABLED" or "_REASON" plus a
    /// digit for blocked states.
    /// </summary>
    private string targetAction_;
    /// <summary>
    /// Must be set before SetTargetName or SelectPotion run, since both read its Position.
    /// </summary>
    private Player m_selectedTarget;
    private PotionMasterPotionType selectedPotionType_;

    public void Awake()
    {
        HasCustomChatFeedback = true;
    }

    public override void SetTarget(Player target)
    {
        // Tries heal, then attack, then investigate, and selects the first with cooldown 0; if all
        // three are cooling down it only plays the error sound, and the previous potion choice
        // stays.
        m_selectedTarget = target;
        SetTargetName(target.Name);
        if (ActiveGameState.Me.HealPotionCooldown == 0)
        {
            SelectPotion(1);
        }
        else if (ActiveGameState.Me.AttackPotionCooldown == 0)
        {
            SelectPotion(2);
        }
        else if (ActiveGameState.Me.InvestigatePotionCooldown == 0)
        {
            SelectPotion(3);
        }
        else
        {
            PlaySound("Sound/Common/Error");
        }
    }

    public void SetTargetName(string name)
    {
        targetName_ = name;
        // The %name% placeholder gets the target's sprite tag, when enabled, followed by the name.
        TargetingLabel.SetText(l10n("GUI_POTION_MASTER_SUBHEADER").Replace("%name%", StringUtils.GetPlayerSpriteTagIfEnabled(m_selectedTarget.Position) + name));
    }

    public override void Show()
    {
        base.Show();

        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            SizeMenuForBigScreen();
        }

        SetPotionCooldowns(ActiveGameState.Me.HealPotionCooldown, ActiveGameState.Me.AttackPotionCooldown, ActiveGameState.Me.InvestigatePotionCooldown);
    }

    public void HandlePotionSelected(int potion)
    {
        PlaySound("Sound/Common/ClickSound");
        SelectPotion(potion);
    }

    public void HandleClickConfirm()
    {
        PlaySound("Sound/Common/ClickSound");
        // The potion goes out before the targets, and all three calls use the same target
        // Position.
        GlobalServiceLocator.GameService.ChoosePotion(selectedPotionType_);
        GlobalServiceLocator.GameService.SetFactionTarget(m_selectedTarget.Position, 1);
        GlobalServiceLocator.GameService.SetNightTarget(m_selectedTarget.Position);

        // X2 wording is used if a target was set earlier, X1 otherwise; heal uses the base key,
        // investigate _ALT1 and attack _ALT2, e.g. an attack after an earlier target gives
        // GUI_ROLE_57_TARGETING_X2_ALT2.
        string targetListSuffix = HadPreviousTarget ? "X2" : "X1";
        switch (selectedPotionType_)
        {
            case PotionMasterPotionType.Heal:
                RaiseChatFeedback(l10n($"GUI_ROLE_57_TARGETING_{targetListSuffix}").Replace("%target%", $"<b>{StringUtils.GetPlayerSpriteTag(m_selectedTarget.Position) + targetName_}</b>"), true);
                break;
            case PotionMasterPotionType.Investigate:
                RaiseChatFeedback(l10n($"GUI_ROLE_57_TARGETING_{targetListSuffix}_ALT1").Replace("%target%", $"<b>{StringUtils.GetPlayerSpriteTag(m_selectedTarget.Position) + targetName_}</b>"), true);
                break;
            case PotionMasterPotionType.Attack:
                RaiseChatFeedback(l10n($"GUI_ROLE_57_TARGETING_{targetListSuffix}_ALT2").Replace("%target%", $"<b>{StringUtils.GetPlayerSpriteTag(m_selectedTarget.Position) + targetName_}</b>"), true);
                break;
        }

        RaiseOnConfirmed(m_selectedTarget);
        Hide();
    }

    public void HandleClickCancel()
    {
        PlaySound("Sound/Common/ClickSound");
        // Cancel sends 2 where confirm sends 1 for the same target.
        GlobalServiceLocator.GameService.SetFactionTarget(m_selectedTarget.Position, 2);
        GlobalServiceLocator.GameService.CancelTarget(1);
        RaiseOnCanceled();
        Hide();
    }

    private void SelectPotion(int potion)
    {
        // SetTarget passes 1 for heal, 2 for attack and 3 for investigate; potion buttons pass
        // their own value.
        selectedPotionType_ = (PotionMasterPotionType)potion;

        switch (selectedPotionType_)
        {
            case PotionMasterPotionType.Heal:
                targetAction_ = "GUI_POTION_MASTER_HEAL";
                break;
            case PotionMasterPotionType.Attack:
                targetAction_ = "GUI_POTION_MASTER_KILL";
                break;
            case PotionMasterPotionType.Investigate:
                targetAction_ = "GUI_POTION_MASTER_REVEAL";
                break;
        }

        // Suffix digit of the _REASON key shown when the target is blocked.
        int reasonIndex = 0;

        // Targeting yourself always ends here with a greyed, unclickable button: heal shows
        // REASON2, attack and investigate REASON3, e.g. GUI_POTION_MASTER_KILL_REASON3.
        if (m_selectedTarget.Position == ActiveGameState.Me.Position)
        {
			switch (selectedPotionType_)
			{
				case PotionMasterPotionType.Attack:
					reasonIndex = 3;
					break;
				case PotionMasterPotionType.Investigate:
					reasonIndex = 3;
					break;
				case PotionMasterPotionType.Heal:
					reasonIndex = 2;
					break;
				// Only a value matching none of the three potions lands here; it shows the generic
				// invalid-selection text.
				default:
					{
						ConfirmButton.interactable = false;
						ConfirmButtonLabel.color = Color.grey;
						ConfirmButtonLabel.SetText(l10n(targetAction_+"_DISABLED"));

						ActionLabel.SetText(l10n("GUI_INVALID_SELECTION_SHORT"));
						return;
					}
			}

			ConfirmButton.interactable = false;
			ConfirmButtonLabel.color = Color.grey;
			ConfirmButtonLabel.SetText(l10n(targetAction_ + "_DISABLED"));

			ActionLabel.SetText(l10n(targetAction_ + "_REASON" + reasonIndex));
			return;
        }


        // A target whose role faction is 3 can still be healed, but attack and investigate are
        // blocked with REASON2; a null role skips this check.
        if (m_selectedTarget.CurrentRole != null && m_selectedTarget.CurrentRole.Faction == 3 && m_selectedTarget.Position != ActiveGameState.Me.Position && selectedPotionType_ != PotionMasterPotionType.Heal)
        {
            {
                switch (selectedPotionType_)
                {
                    case PotionMasterPotionType.Attack:
                        reasonIndex = 2;
                        break;
                    case PotionMasterPotionType.Investigate:
                        reasonIndex = 2;
                        break;
                    default:
                        {
                            ConfirmButton.interactable = false;
                            ConfirmButtonLabel.color = Color.grey;
                            ConfirmButtonLabel.SetText(l10n(targetAction_ + "_DISABLED"));

                            ActionLabel.SetText(l10n("GUI_INVALID_SELECTION_SHORT"));
                            return;
                        }
                }

                ConfirmButton.interactable = false;
                ConfirmButtonLabel.color = Color.grey;
                ConfirmButtonLabel.SetText(l10n(targetAction_ + "_DISABLED"));

                ActionLabel.SetText(l10n(targetAction_ + "_REASON" + reasonIndex));

                return;
            }
        }

        // Only allowed targets reach this: the button is enabled and white, and the label reads
        // the action, a space, the sprite tag when enabled, then the name.
        ConfirmButton.interactable = true;
        ConfirmButtonLabel.color = Color.white;
        ConfirmButtonLabel.SetText(l10n(targetAction_));

        ActionLabel.SetText(l10n(targetAction_) + " " + StringUtils.GetPlayerSpriteTagIfEnabled(m_selectedTarget.Position) + targetName_);
    }

    public void SetPotionCooldowns(int healPotion, int attackPotion, int investigatePotion)
    {
        Debug.LogFormat("Heal Potion: {0} | Investigate Potion: {1} | Kill Potion: {2}", healPotion, investigatePotion, attackPotion);

        // Each cooldown counts out of 3: cooldown 1 gives fill (3-1)/3 ≈ 0.67 and label "2/3",
        // while 0 gives a full gauge, "3/3", a clickable button and the glow.
        HealPotion.fillAmount = (3f - healPotion) / 3f;
        AttackPotion.fillAmount = (3f - attackPotion) / 3f;
        InvestigatePotion.fillAmount = (3f-investigatePotion) / 3f;

        HealCounterLabel.SetText(string.Format("{0}/{1}", 3 - healPotion, 3));
        AttackCounterLabel.SetText(string.Format("{0}/{1}", 3 - attackPotion, 3));
        InvestigateCounterLabel.SetText(string.Format("{0}/{1}", 3 - investigatePotion, 3));

        HealButton.interactable = healPotion == 0;
        AttackButton.interactable = attackPotion == 0;
        InvestigateButton.interactable = investigatePotion == 0;

        HealGlow.enabled = healPotion == 0;
        AttackGlow.enabled = attackPotion == 0;
        InvestigateGlow.enabled = investigatePotion == 0;
    }
}
