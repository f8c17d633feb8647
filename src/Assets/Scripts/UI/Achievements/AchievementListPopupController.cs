using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// Popup shown after the game to list the achievements earned in the game.
/// </summary>
public class AchievementListPopupController: UIController
{
    /// <summary>
    /// Each achievement passed to ShowPopup is appended to this list.
    /// </summary>
    public AchievementsListController achievementListController;
    public PopupTimer popupTimer;

    // Delay in seconds before the popup auto closes.
    private const int CLOSE_POPUP_TIME = 5;

    /// <summary>
    /// Unity callback.
    /// </summary>
    private void Start()
    {
        // Close is the only action when the countdown ends.
        popupTimer.OnCountdownComplete += () => { Close();};
    }

    /// <summary>
    /// Show the popup and show the list of achievements.
    /// </summary>
    /// <param name="achievements">List of achievements earned to display.</param>
    public void ShowPopup(List<Achievements.Achievement> achievements)
    {
        // On a null or empty list nothing is added and the timer is not started, so the popup
        // stays until the close button is used.
        if(achievements != null && achievements.Count > 0)
        {
            foreach(Achievements.Achievement achievement in achievements)
            {            
                achievementListController.AddItem(achievement);
            }

            // Start the delay timer to auto close the popup.
            popupTimer.Seconds = CLOSE_POPUP_TIME;
        }
    }

    /// <summary>
    /// Close the popup when the close button is clicked.
    /// </summary>
    public void HandleOnCloseButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    /// <summary>
    /// Close the popup.
    /// </summary>
    public void Close()
    {
        // Destroying the popup's object removes its list items with it.
        Destroy(gameObject);
    }
}
