/*
 * Lets the user pick a taunt from TauntList inside a Drawer: Start forwards each chosen item to
 * OnTauntSelected after a click sound, and Show, Hide and Close only open or close the Drawer.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Menu that shows list of Taunts
/// </summary>
public class TauntMenuController : UIController
{
    public Drawer Drawer;
    public TauntMenuListController TauntList;
    #region Events
    public Action<TauntItem> OnTauntSelected = delegate {};
    #endregion

    private Player currentTauntee_;
    public Player CurrentTauntee
    {
        get
        {
            return currentTauntee_;
        }

        set
        {
            currentTauntee_ = value;
            if (TauntTitleLabel != null) {
                // Puts the player's sprite tag and name, in yellow, in place of %name% in the
                // title, so the tauntee must be non-null whenever the label is set.
                TauntTitleLabel.SetText(this.l10n("GUI_TAUNT_MENU_TITLE").Replace("%name%", string.Format("<color=yellow>{0}</color>", StringUtils.GetPlayerSpriteTagIfEnabled(currentTauntee_.Position) + currentTauntee_.Name)));
            }
        }
    }
    public TextMeshProUGUI TauntTitleLabel;

    public void Start() {
        TauntList.OnItemChosen += (arg1, arg2) => {
            this.PlaySound("Sound/Common/ClickSound");
            OnTauntSelected(arg2);
        };
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Closes the menu
    /// </summary>
    public void Close() {
        PlaySound("Sound/Common/ClickSound");
        Hide();
    }

    public void Show() {
        Drawer.Show();
    }

    public void Hide() {
        Drawer.Hide();
    }

}
