/*
 * Second-target picker for an ability that needs two targets. SetTarget takes the first target and
 * fills a list with every player the local player can target. It also prepares the labels and icon
 * and disables the confirm button. Picking a list entry stores the second target and enables
 * confirm. HandleConfirm sends that target as slot 2, posts chat feedback and reports the first
 * target as confirmed, or cancels if nothing was picked. Either way the drawer closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class SecondaryTargetController : AuxAbilityMenuController {

    public TextMeshProUGUI ActionDescriptionLabel;

    public SecondaryTargetListController ListController;

    public Button ConfirmButton;
    public TextMeshProUGUI ConfirmButtonLabel;
    public Color ConfirmButtonDisabledColor;

    [Header("Ability Icon")]
    public SpriteAtlas AbilityIconSpriteAtlas;
    public Image AbilityIcon;

    protected Player firstTarget_;
    protected Player secondTarget_;

    /// <summary>
    /// Captured in Awake from the label's inspector color, so enabling the button can restore it
    /// after the disabled color was applied.
    /// </summary>
    Color confirmButtonActiveColor_;

    void Awake()
    {
        HasCustomChatFeedback = true;
        confirmButtonActiveColor_ = ConfirmButtonLabel.color;
    }

    public override void Show()
    {
        // isShown makes Drawer.Show and Drawer.Hide run only when the state actually changes.
        if (!isShown)
        {
            gameObject.GetComponent<Drawer>().Show();
            isShown = true;
        }
    }

    public override void Hide()
    {
        if (isShown)
        {
            gameObject.GetComponent<Drawer>().Hide();
            isShown = false;
        }
    }

    public override void SetTarget(Player player)
    {
        firstTarget_ = player;
        // Clearing the old second target keeps an earlier pick from being confirmed with a new
        // first target.
        secondTarget_ = null;

        // Populate list with every player the caster can target
        ListController.Clear();
        ListController.OnSelectionChanged += HandlePlayerSelectionChanged;
        foreach (Player secondTarget in ActiveGameState.Players)
        {

            if (ActiveGameState.Me.CanTarget(ActiveGameState, secondTarget))
            {
                ListController.AddItem(secondTarget);
            }
        }

        ConfirmButtonLabel.SetText(l10n("GUI_ROLE_ABILITY_VERB_" + ActiveGameState.Me.CurrentRole.Id));

        // The description shows only if the role has a second-target title string. Its %player%
        // placeholder becomes the first target's name in yellow, with a sprite tag in front when
        // enabled.
        var actionText = "GUI_ROLE_" + GlobalServiceLocator.GameService.ActiveGameState.Me.CurrentRole.Id + "_SECOND_TARGET_TITLE";

        if (GlobalServiceLocator.LocalizationService.StringExists(actionText))
        {
            ActionDescriptionLabel.gameObject.SetActive(true);
            ActionDescriptionLabel.SetText(l10n(actionText).Replace("%player%", string.Format("<color=yellow>{0}</color>", StringUtils.GetPlayerSpriteTagIfEnabled(firstTarget_.Position) + firstTarget_.Name)));
        } else
        {
            ActionDescriptionLabel.gameObject.SetActive(false);
        }

        // If the role has no "target2" icon key, the ability icon is hidden.
        if (ActiveGameState.Me.CurrentRole.Icons.ContainsKey("target2"))
        {
            AbilityIcon.gameObject.SetActive(true);
            AbilityIcon.sprite = AbilityIconSpriteAtlas.GetSprite(ActiveGameState.Me.CurrentRole.Icons["target2"]);
        }
        else
        {
            AbilityIcon.gameObject.SetActive(false);
        }

        SetConfirmButtonActive(false);

        RaiseFirstTargetChatMessage();
    }

    public virtual void RaiseFirstTargetChatMessage()
    {
        // The key ends in X2 when HadPreviousTarget is set and X1 otherwise, so for role 5 it is
        // GUI_ROLE_5_TARGETING_X1.
        var message = l10n(string.Format("GUI_ROLE_{0}_TARGETING_X{1}", ActiveGameState.Me.CurrentRole.Id, (HadPreviousTarget ? "2" : "1")))
            .Replace("%target%", string.Format("<b>{0}</b>", StringUtils.GetPlayerSpriteTag(firstTarget_.Position) + firstTarget_.Name));
        RaiseChatFeedback(message, true);
    }

    public virtual void RaiseSecondTargetChatMessage()
    {
        // Adds _TARGET2 to the key, plus _SELF when the second target is at the local player's
        // position, for example GUI_ROLE_5_TARGETING_X1_TARGET2_SELF.
        var message = l10n(string.Format("GUI_ROLE_{0}_TARGETING_X{1}_TARGET2{2}", ActiveGameState.Me.CurrentRole.Id, (HadPreviousTarget ? "2" : "1") , (ActiveGameState.Me.Position == secondTarget_.Position ? "_SELF" : "")))
            .Replace("%target%", string.Format("<b>{0}</b>", StringUtils.GetPlayerSpriteTag(secondTarget_.Position) + secondTarget_.Name));
        RaiseChatFeedback(message, true);
    }

    void HandlePlayerSelectionChanged()
    {
        // Only the first selected entry becomes the second target. An empty selection clears it
        // and disables confirm.
        if (ListController.GetSelectionData().Count > 0)
        {
            secondTarget_ = ListController.GetSelectionData()[0];
            SetConfirmButtonActive(true);
        }
        else
        {
            secondTarget_ = null;
            SetConfirmButtonActive(false);
        }
    }

    void HandlePlayerSelected(ListItem<Player> selectedItem)
    {
        secondTarget_ = selectedItem.Data;
    }

    public void HandleClose()
    {
        RaiseOnCanceled();

        Hide();
    }

    public virtual void HandleConfirm()
    {

        if (secondTarget_ != null)
        {
            // The second target is sent by seat position as target slot 2, before the chat
            // feedback and the confirmed event.
            GlobalServiceLocator.GameService.TargetPosition(2, secondTarget_.Position);

            RaiseSecondTargetChatMessage();

            RaiseOnConfirmed(firstTarget_);
        }
        else
        {
            RaiseOnCanceled();
        }

        Hide();
    }

    void SetConfirmButtonActive(bool isActive)
    {
        if (isActive)
        {
            ConfirmButton.interactable = true;
            ConfirmButtonLabel.color = confirmButtonActiveColor_;
        }
        else
        {
            ConfirmButton.interactable = false;
            ConfirmButtonLabel.color = ConfirmButtonDisabledColor;
        }
    }
}
