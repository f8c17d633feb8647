/*
 * Shows share popups for a win or an achievement a few seconds after the game service reports one,
 * but only when FacebookService is initialized and logged in. The event handlers store the id in a
 * field and schedule a PopupTimer for SECONDS_REMAINING. When the countdown completes, the stored
 * id is checked, and the popup prefab is created under the nearest parent Canvas and loaded with
 * that id. Achievement shares are also limited to the EndGame phase.
 */
using UnityEngine;

public class FacebookShareController : UIController {

    //////////////////// PUBLIC //////////////////////

    // Popups
    [Header("Popups")]
    public ShareAchievementPopupController shareAchievementPopup;
    public ShareWinPopupController shareWinPopup;

    // Timers
    [Header("Timers")]
    public PopupTimer ShareWinTimer;
    public PopupTimer ShareAchievementTimer;

    //////////////////// PRIVATE ////////////////////
    private int winningGroupId_;
    private int achievementId_;

    // Seconds to wait for a round to end before displaying the popup.
    private const int SECONDS_REMAINING = 4;

    //////////////////// UNITY CALLBACKS ////////////////////

    void Start () {
        // Subscribed in Start and removed only in OnDestroy, so events are still handled while the
        // object is disabled.
        GlobalServiceLocator.GameService.OnFacebookShareWin += HandleOnFacebookShareWin;
        GlobalServiceLocator.GameService.OnFacebookShareAchievement += HandleOnFacebookShareAchievement;
    }

    void OnDestroy()
    {
        GlobalServiceLocator.GameService.OnFacebookShareWin -= HandleOnFacebookShareWin;
        GlobalServiceLocator.GameService.OnFacebookShareAchievement -= HandleOnFacebookShareAchievement;
    }

    void Update () {
    }

    //////////////////// PRIVATE METHODS ///////////////////

    private void HandleOnFacebookShareWin(int winningGroupId)
    {
        if (GlobalServiceLocator.FacebookService.IsInitializedAndLoggedIn())
        {
            // The id is read when the timer fires, so a second event before completion changes
            // which id the popup shows.
            winningGroupId_ = winningGroupId;
            InitializeShareWinTimer();
        }
    }

    private void HandleOnFacebookShareAchievement(int achievementId) {
        if (GlobalServiceLocator.FacebookService.IsInitializedAndLoggedIn()) {
            Debug.LogFormat("Facebook Share Achievement | Current Game Phase: {0}", GlobalServiceLocator.GameService.ActiveGameState.CurrentPhase);
            if (GlobalServiceLocator.GameService.ActiveGameState.CurrentPhase == GameState.Phase.EndGame) {
                Debug.LogFormat("Showing Share Achievement: {0}", achievementId);
                achievementId_ = achievementId;
                InitializeShareAchievementTimer();
            }
        }
    }

    private void InitializeShareWinTimer()
    {
        // With no timer assigned, the share is dropped without a message.
        if (ShareWinTimer != null)
        {
            ShareWinTimer.ScheduleFor(SECONDS_REMAINING);
            // Removing before adding keeps a single subscription however often the timer is
            // scheduled, so each completion opens one popup.
            ShareWinTimer.OnCountdownComplete -= HandleOnShareWinCountdownComplete;
            ShareWinTimer.OnCountdownComplete += HandleOnShareWinCountdownComplete;
        }
    }

    private void InitializeShareAchievementTimer()
    {
        if (ShareAchievementTimer != null)
        {
            ShareAchievementTimer.ScheduleFor(SECONDS_REMAINING);
            ShareAchievementTimer.OnCountdownComplete -= HandleOnShareAchievementCountdownComplete;
            ShareAchievementTimer.OnCountdownComplete += HandleOnShareAchievementCountdownComplete;
        }
    }

    private void HandleOnShareWinCountdownComplete()
    {
        Debug.Log("Showing Facebook Share Win popup.");
        // Winning group ids below 1 are rejected, while achievement ids are rejected only below 0.
        if (winningGroupId_ < 1)
        {
            Debug.LogWarningFormat("Unrecognized winning group: {0}", winningGroupId_);
            return;
        }

        // The popup is parented to the RectTransform of the closest Canvas above this object.
        Canvas parentCanvas = GetComponentInParent<Canvas>();
        if (parentCanvas != null)
        {
            CreatePrefab(shareWinPopup, parentCanvas.GetComponent<RectTransform>()).Load(winningGroupId_);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to shareWinPopup.");
        }
    }

    private void HandleOnShareAchievementCountdownComplete()
    {
        Debug.Log("Showing Facebook Share Achievement popup.");
        if (achievementId_ < 0)
        {
            Debug.LogWarningFormat("Unrecognized achievement ID: {0}", achievementId_);
            return;
        }

        Canvas parentCanvas = GetComponentInParent<Canvas>();
        if (parentCanvas != null)
        {
            CreatePrefab(shareAchievementPopup, parentCanvas.GetComponent<RectTransform>()).Load(achievementId_);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to shareAchievementPopup.");
        }
    }
}
