/*
 * Drives the post-game screen through a fixed sequence. It waits for services, subscribes to
 * captcha, report and add-friend requests, and reads the active end-game data. It fills the mode,
 * type and merit labels, then plays the result splash, an optional rank-up fanfare, and finally
 * the results view. Per-frame timers count down the daily first-win bonus and the lobby's closing
 * time, and the countdown posts server messages to chat. Every view switch goes through
 * SetActiveView, which toggles all panels and raises OnEndGameViewChanged. Popups are spawned
 * under SafeZone, and at most one report dialog and one add-friend dialog exist at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using UI.EndGame;

public class BaseEndGameSceneController : UIController
{
    [Header("Splash Victory Results")]
    public GameObject splashPanel;
    public TextMeshProUGUI splashResultText;
    public Animator splashAnimator;
    public Image splashGlowRing;
    public Image splashLensFlare;
    [Header("Splash Rank Up")]
    public GameObject rankUpPanel;
    public EndGameRankUpController rankUpController;
    [Header("Full Screen Results Panel")]
    public GameObject resultsPanel;
    [Header("Header Panels")]
    public GameObject headerPanelGameResult;
    public GameObject headerPanelLobby;
    public TextMeshProUGUI winOfTheDayHeaderLabel;
    [Header("Middle Panels")]
    public GameObject mainPanelGameResults;
    public GameObject characterPanel;
    public GameObject petPanel;
    [Header("Footer Panels")]
    public GameObject footerPanelNext;
    public TextMeshProUGUI winOfTheDayFooterText;
    [Header("Details Panels")]
    public GameObject detailsControlPanel;
    public GameObject chatPanel;
    public EndGameDetailsPanelController endGameDetailsPanelController;
    [Header("Popups")]
    public CaptchaPopupController captchaPopupPrefab;
    public ReportPlayerController ReportPlayerPrefab;
    public AddFriendPopupController addFriendPanelPrefab;
    [Header("Other")]
    public ChatController chatController;
    public TextMeshProUGUI headerResultLabel;
    public TextMeshProUGUI gameTypeLabel;
    public TextMeshProUGUI gameModeLabel;
    public TextMeshProUGUI meritPointLabel;
    public TextMeshProUGUI meritPointsEarnedLabel;
    public TextMeshProUGUI meritPointsCalcLabel;
    public TMP_ColorGradient VictoryFontGradient;
    public TMP_ColorGradient DefeatFontGradient;
    public TMP_ColorGradient DrawFontGradient;
    public RectTransform SafeZone;

    // Private -------------------------- These variables are used during the life of the game
    private CaptchaPopupController captchaPopupInstance_ = null;
    /// <summary>
    /// Holds the open report dialog. The dialog is destroyed and replaced when a new report is
    /// requested, so only one is ever open.
    /// </summary>
    protected ReportPlayerController currentReportDialog_ = null;
    protected AddFriendPopupController currentAddFriendDialog_ = null;
    /// <summary>
    /// Lets subclasses fire the event. Because the event starts with an empty delegate, invoking it
    /// never needs a null check.
    /// </summary>
    protected void RaiseOnEndGameViewChanged(EndGameView view) { OnEndGameViewChanged(view); }
    public event Action<EndGameView> OnEndGameViewChanged = delegate { };
    // ----------------------------------------------------------------------------- 

    // Private -------------------------- These variables are used for tracking timing.
    private float secondsUntilLobbyExpiration_ = 0.0F;
    /// <summary>
    /// Per-frame countdowns only run once Start has set this, after the end-game data and localized
    /// strings are loaded.
    /// </summary>
    private bool timerStarted = false;
    /// <summary>
    /// Whole-second time mark. The lobby countdown is processed once Time.time reaches it, so the
    /// check runs about once per second rather than every frame.
    /// </summary>
    private int nextUpdate = 1;
    private bool lobbyExpired = false;
    private float secondsUntilBonusAvailable_;
    private string firstWinAvailableText_;
    private string firstWinAvailableInXText_;
    // ----------------------------------------------------------------------------- 

    // Private - set at the start of the Game, can be null during the first few frames
    private EndGameData endGameData_;
    /// <summary>
    /// Stays null until Start has finished waiting for service initialization.
    /// </summary>
    public EndGameData EndGameData { get { return endGameData_; } }
    // -----------------------------------------------------------------------------

    private IEnumerator Start()
    {
        // Wait for DownloadStaticData() to complete.
        yield return new WaitForServiceInitialization();

        // After services are ready, handlers are subscribed first, so captcha, report or
        // add-friend requests raised during the splash are already caught.
        Debug.Log("Initializing EndGameSceneController listeners.");
        // Add event listeners.
        GlobalServiceLocator.UserService.OnCaptchaQuestion += HandleOnCaptchaQuestion;
        GlobalServiceLocator.GameService.OnEndGameRequestShowReportPlayer += HandleOnEndGameRequestShowReportPlayer;
        GlobalServiceLocator.FriendService.OnRequestShowAddFriend += HandleOnRequestShowAddFriend;

        // Initialize the data.
        endGameData_ = GlobalServiceLocator.GameService.ActiveEndGameData;
        // The bonus strings are cached here because UpdateDailyFirstWinBonusTime reuses them on
        // every frame.
        firstWinAvailableText_ = l10n("GUI_FIRST_WIN_BONUS_AVAILABLE");
        firstWinAvailableInXText_ = l10n("GUI_TIME_UNTIL_UNTIL_WIN_OF_THE_DAY_IS_AVAILABLE");
        secondsUntilBonusAvailable_ = GlobalServiceLocator.UserService.DailyBonusWinTimeRemaining;
        UpdateDailyFirstWinBonusTime();
        // The lobby timer starts 8 seconds short of the server's end-game time. With the default
        // of 100, the countdown starts at 92.
        secondsUntilLobbyExpiration_ = endGameData_.EndGameTimeSeconds - 8;
        timerStarted = true;

        // Both of these read endGameData_, so they must run after it is assigned.
        SetGameTypeAndModeText();
        SetMeritPointText();

        // Default to the splash panel.
        SetActiveView(EndGameView.Splash);


        // Blocks until the splash finishes, which takes about two seconds unless the result is
        // unrecognized.
        yield return StartCoroutine(PlaySplash());

        // The rank-up view only appears on a tier promotion. Otherwise the sequence goes straight
        // to the results.
        if (isRankingUp())
        {
            // Show the temporary Ranking Up panel and fanfare.
            SetActiveView(EndGameView.RankUp);
            yield return StartCoroutine(rankUpController.PlayRankUp(endGameData_));
        }

        // Show the game's results and post-game lobby.
        SetActiveView(EndGameView.GameResults);
        // Shows any captcha question that was already pending before the handler was subscribed.
        CheckForActiveCaptcha();
    }

    /// <summary>
    /// Virtual so subclasses can add per-frame work; they must call base to keep both countdowns
    /// running.
    /// </summary>
    protected virtual void Update()
    {
        if (timerStarted)
        {

            // The bonus countdown runs every frame with no lower bound. Once it reaches zero, the
            // label switches to the "available" text.
            secondsUntilBonusAvailable_    -= Time.deltaTime;
            UpdateDailyFirstWinBonusTime();

            // Once the lobby is marked expired, its countdown stops decreasing.
            if(!lobbyExpired)
            {  

                secondsUntilLobbyExpiration_ -= Time.deltaTime;
                // check Time.time so we can call the same
                // function multiple times per frame
                if (Time.time >= nextUpdate)
                {
                    // Example: at Time.time 4.3 the next check is set to 5, so the update runs
                    // again only after the next whole second.
                    nextUpdate = Mathf.FloorToInt(Time.time) + 1;
                    ProcessLobbyExpirationUpdate();
                }
            }
        }

    }
    /// <summary>
    /// Posts chat messages as the lobby time runs down. Convert.ToInt32 rounds to the nearest
    /// second (29.6 becomes 30), so each milestone is hit by the roughly once-per-second check.
    /// </summary>
    private void ProcessLobbyExpirationUpdate()
    {
        if (lobbyExpired)
            return;
        else if (Convert.ToInt32(secondsUntilLobbyExpiration_) <= 0 && !lobbyExpired)
        {
            // The closing notice is posted once, when the rounded time reaches zero. The milestone
            // checks below find no match at zero or below.
            chatController.AddMessage(string.Format("<b>{0}</b>", l10n("GUI_CLOSING_END_GAME_LOBBY")), EndGameChatStyle.Server);
            lobbyExpired = true;
        }
        string messageL10n = string.Empty; 
        int intTime = Convert.ToInt32(secondsUntilLobbyExpiration_);
        // Multiples of 30 above 30 get minute wording: 60 gives "minute left" and 90 gives
        // "minutes left". From 30 down, messages come every 5 seconds, so 20 and 10 produce output
        // but 6 does not. Each of the last 5 seconds produces one.
        if (intTime > 30 && intTime % 30 == 0)
        {
            if (intTime < 60)
                messageL10n = l10n("GUI_SECONDS_LEFT");
            else if (intTime == 60)
                messageL10n = l10n("GUI_MINUTE_LEFT");
            else
                messageL10n = l10n("GUI_MINUTES_LEFT");
        }
        else if ((intTime <= 30 && intTime > 6 && intTime % 5 == 0) ||
                (intTime <=5 && intTime > 0))
            messageL10n = l10n("GUI_SECONDS_LEFT");
        else
            return;

        // The time is rendered with at most its two largest units and prefixed to the localized
        // suffix, in bold, as a server-style chat line.
        var timeRemaining = TimeUtils.ConvertToDHMSwLargestTwoElements(Convert.ToInt32(secondsUntilLobbyExpiration_));
        var message = string.Format("<b>{0}{1}</b>", timeRemaining, messageL10n);        
        chatController.AddMessage(message, EndGameChatStyle.Server);
    }



    /// <summary>
    /// Unsubscribes from the long-lived services so they stop calling into this destroyed
    /// controller.
    /// </summary>
    private void OnDestroy()
    {
        GlobalServiceLocator.UserService.OnCaptchaQuestion -= HandleOnCaptchaQuestion;
        GlobalServiceLocator.GameService.OnEndGameRequestShowReportPlayer -= HandleOnEndGameRequestShowReportPlayer;
        GlobalServiceLocator.FriendService.OnRequestShowAddFriend -= HandleOnRequestShowAddFriend;
        Debug.Log("EndGameSceneController listeners destroyed.");
    }

    /// <summary>
    /// A non-empty active question means the user still owes an answer, so the popup is reopened.
    /// </summary>
    private void CheckForActiveCaptcha()
    {
        if(GlobalServiceLocator.UserService.CaptchaActiveQuestion.Length>0)
        {
            HandleOnCaptchaQuestion(GlobalServiceLocator.UserService.CaptchaActiveQuestion);
        }
    }

    /// <summary>
    /// Each panel is enabled only for the views listed beside it. Results and middle panels are
    /// shared by GameResults and EndGameLobby, while chat and details appear only in the lobby. The
    /// event fires after all panels are set.
    /// </summary>
    private void SetActiveView(EndGameView view)
    {
        splashPanel.SetActive(view == EndGameView.Splash);
        rankUpPanel.SetActive(view == EndGameView.RankUp);
        resultsPanel.SetActive(view == EndGameView.GameResults || view == EndGameView.EndGameLobby);
        headerPanelGameResult.SetActive(view == EndGameView.GameResults);
        headerPanelLobby.SetActive(view == EndGameView.EndGameLobby);
        mainPanelGameResults.SetActive(view == EndGameView.GameResults || view == EndGameView.EndGameLobby);
        chatPanel.SetActive(view == EndGameView.EndGameLobby);
        characterPanel.SetActive(view == EndGameView.GameResults);
        petPanel.SetActive(view == EndGameView.GameResults);
        detailsControlPanel.SetActive(view == EndGameView.EndGameLobby);
        footerPanelNext.SetActive(view == EndGameView.GameResults);
        
        RaiseOnEndGameViewChanged(view);

        // Entering the lobby always opens the players tab instead of the stats tab that OnEnable
        // selects by default.
        if (view == EndGameView.EndGameLobby)
        {
            endGameDetailsPanelController.SetPlayerListActive();
        }
    }
    
    /// <summary>
    /// Runs every frame while the timer is active. At or below zero it shows the "available" text;
    /// otherwise it shows the zero-padded time above the waiting label. Both labels are optional.
    /// </summary>
    private void UpdateDailyFirstWinBonusTime()
    {
        var message = string.Empty;
        if (Convert.ToInt32(secondsUntilBonusAvailable_) <= 0)
        {
            message = firstWinAvailableText_;
        }
        else
        {
            string timeRemaining = TimeUtils.ConvertToHMSWithZeros(Convert.ToInt32(secondsUntilBonusAvailable_));
            message = string.Format("<color=white>{0}</color>\n{1}", timeRemaining, firstWinAvailableInXText_);
        }

        if (winOfTheDayHeaderLabel != null)
        {
            winOfTheDayHeaderLabel.SetText(message);
        }
        if (winOfTheDayFooterText != null)
        {
            winOfTheDayFooterText.SetText(message);
        }
    }
    private void SetGameTypeAndModeText()
    {
        // The mode is looked up by the id from the end-game data, and that mode object is matched
        // against each game type's mode list below.
        GameMode modeData = GlobalServiceLocator.GameRulesService.GetGameRules().GameModes[endGameData_.GameModeId];
        bool isRanked = modeData.LobbyType == LobbyType.Ranked;
        bool isOffseason = false; 
        if (GlobalServiceLocator.UserService.RankedInfoMap != null && GlobalServiceLocator.UserService.RankedInfoMap.ContainsKey(modeData.Id)) {
            isOffseason = GlobalServiceLocator.UserService.RankedInfoMap[modeData.Id].IsOffseason;
        }
        // The red "offseason" suffix appears only for a ranked mode whose ranked info is marked
        // offseason. A missing ranked entry counts as in-season.
        string offseasonAttribute = isRanked && isOffseason ? " <color=red>(" + l10n("GUI_OFFSEASON") + ")</color>" : ""; 
        gameModeLabel.SetText(modeData.Label + offseasonAttribute);

        // If several game types contain this mode, the last one in the list supplies the name.
        string gameType = GlobalServiceLocator.GameService.ActiveGameRules.GameTypes.FindLast(s => s.GameModes.Contains(modeData)).Name;
        gameTypeLabel.SetText(gameType);
    }
    private void SetMeritPointText()
    {
        // get string from l10n
        string meritPointString = l10n("GUI_POST_GAME_MERIT_POINTS");
        // get Reputation
        int meritPoints = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.MeritPoints];
        // The "%x%" placeholder in the localized template receives the user's total merit points.
        meritPointString = meritPointString.Replace("%x%", meritPoints.ToString());
        meritPointLabel.SetText(meritPointString);

        int meritPointsEarned = endGameData_.MeritPointsAwarded;
        string earnedString = string.Format("+{0}", meritPointsEarned.ToString());
        float multiplier = GlobalServiceLocator.UserService.UserInfo.CurrencyMultiplier[CurrencyType.MeritPoints];
        // The multiplier is shown only when it rounds above 1. For example, 2.0 gives "+15 (X2)",
        // while 1.4 rounds to 1 and shows just "+15".
        if (Convert.ToInt32(multiplier) > 1)
            earnedString = string.Format("{0} (X{1})", earnedString, multiplier);
        meritPointsEarnedLabel.SetText(earnedString);


        GameMode modeData = GlobalServiceLocator.GameRulesService.GetGameRules().GameModes[endGameData_.GameModeId];
        // The calculation label is visible only for rapid modes or custom lobbies.
        meritPointsCalcLabel.gameObject.SetActive(modeData.IsRapid || modeData.LobbyType == LobbyType.Custom);
    }

    /// <summary>
    /// Returns true only for a ranked, in-season mode with a positive season high whose tier id is
    /// higher than the tier of the previous season high. Any missing service, rule, mode or ranked
    /// entry yields false.
    /// </summary>
    private bool isRankingUp()
    {
        // Check if the player is being promoted to a new rank tier.
        var isPromoted = false;
        if (GlobalServiceLocator.GameRulesService != null)
        {
            var gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();
            if (gameRules != null && gameRules.GameModes != null && gameRules.GameModes.ContainsKey(endGameData_.GameModeId))
            {
                var modeData = gameRules.GameModes[endGameData_.GameModeId];
                if (modeData != null)
                {
                    if (GlobalServiceLocator.UserService != null && GlobalServiceLocator.UserService.RankedInfoMap != null &&
                        GlobalServiceLocator.UserService.RankedInfoMap.ContainsKey(modeData.Id))
                    {
                        var rankInfo = GlobalServiceLocator.UserService.RankedInfoMap[modeData.Id];
                        if (rankInfo != null && modeData.LobbyType == LobbyType.Ranked && !rankInfo.IsOffseason && rankInfo.SeasonHighRating > 0)
                        {
                            // Get the tiers for the previous and the current season high ratings.
                            var tierBefore = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(rankInfo.PreviousSeasonHigh);
                            var tierAfter = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(rankInfo.SeasonHighRating);

                            if (tierBefore != null && tierAfter != null)
                            {
                                // Check whether the new tier is higher than the old one.
                                var oldTierId = tierBefore.Id;
                                // A promotion is a strictly greater tier id. For example, moving
                                // from tier 2 to tier 3 counts, while staying in tier 2 does not.
                                if (tierAfter.Id > oldTierId)
                                {
                                    isPromoted = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return isPromoted;
    }

    /// <summary>
    /// Chooses the localized result text and colors, then plays the "Victory" animation state for
    /// every recognized result. If the result text field is unassigned, the text step is skipped
    /// but the animation and wait still run.
    /// </summary>
    private IEnumerator PlaySplash()
    {
        var resultString = string.Empty;
        if (splashResultText != null)
        {
            switch (endGameData_.GameResult)
            {
                case EndGameResult.Win:
                    resultString = l10n("GUI_VICTORY");
                    FormatWinResults(resultString, VictoryFontGradient, Color.green);
                    break;
                case EndGameResult.Loss:
                    resultString = l10n("GUI_DEFEAT");
                    FormatWinResults(resultString, DefeatFontGradient, Color.red);
                    break;
                case EndGameResult.Draw:
                    resultString = l10n("GUI_DRAW");
                    FormatWinResults(resultString, DrawFontGradient, Color.blue);
                    break;
                default:
                    // An unknown result ends the coroutine here, with no animation and no
                    // two-second wait, so Start moves on immediately.
                    Debug.LogWarningFormat("Unrecognized gameResult (w/l/d) in EndGameSceneController: {0}", endGameData_.GameResult);
                    yield break;
            }
        }
        
        splashAnimator.Play("Victory");

        yield return new WaitForSeconds(2.0f);
    }

    /// <summary>
    /// The splash text and the results header both get the same text and gradient, so the two views
    /// agree.
    /// </summary>
    private void FormatWinResults(string resultText, TMP_ColorGradient gradient, Color color)
    {
        splashResultText.SetText(resultText);
        splashResultText.colorGradientPreset = gradient;

        // The lens flare and glow ring are tinted the same color: green for a win, red for a loss,
        // blue for a draw.
        splashLensFlare.color = splashGlowRing.color = color;
        headerResultLabel.SetText(resultText);
        headerResultLabel.colorGradientPreset = gradient;

    }

    /// <summary>
    /// Moves from the results view to the lobby view. This is the only path in this class that
    /// shows the lobby and chat.
    /// </summary>
    public void HandleClickNext()
    {
        PlaySound("Sound/Common/ClickSound");
        SetActiveView(EndGameView.EndGameLobby);
    }

    /// <summary>
    /// Leaving is handled entirely by the game service. This controller changes no view.
    /// </summary>
    public void HandleClickLeave()
    {
        GlobalServiceLocator.GameService.LeaveEndGame();
    }

    public void HandlePlayClickSound()
    {
        PlaySound("Sound/Common/ClickSound");
    }

    /// <summary>
    /// Reuses an existing popup, passing true, or creates one under SafeZone, passing false. If
    /// SafeZone is unassigned, no popup is shown.
    /// </summary>
    private void HandleOnCaptchaQuestion(string question)
    {
        if (captchaPopupInstance_ != null)
        {
            captchaPopupInstance_.ShowPopup(question, true);
        }
        else
        {
            RectTransform parent = SafeZone;
            if (parent != null)
            {
                captchaPopupInstance_ = CreatePrefab<CaptchaPopupController>(captchaPopupPrefab, parent);
                if (captchaPopupInstance_ != null)
                {
                    captchaPopupInstance_.ShowPopup(question, false);
                }
                else
                {
                    Debug.LogError("Unable to instantiate Captcha Popup.");
                }
            }
        }
    }
    private void HandleOnRequestShowAddFriend(string accountName)
    {
        // An empty account name is ignored, so no dialog opens.
        if (accountName.Length < 1)
        {
            return;
        }
        // Any open add-friend dialog is destroyed before a new one is created, keeping at most
        // one.
        if (currentAddFriendDialog_ != null)
        {
            GameObject.Destroy(currentAddFriendDialog_.gameObject);
            currentAddFriendDialog_ = null;
        }
        if (SafeZone != null)
        {
            currentAddFriendDialog_ = CreatePrefab<AddFriendPopupController>(addFriendPanelPrefab, SafeZone);
            currentAddFriendDialog_.PrepopulateFriendName(accountName);
        }
    }

    /// <summary>
    /// Opens a single report dialog for the given party member, replacing any open one. Cancelling
    /// destroys it; submitting sends the report, posts a chat notice and then destroys it.
    /// </summary>
    public void HandleOnEndGameRequestShowReportPlayer(EndGamePartyMemberInfo data)
    {
        if (currentReportDialog_ != null)
        {
            GameObject.Destroy(currentReportDialog_.gameObject);
            currentReportDialog_ = null;
        }
        if (SafeZone != null)
        {
            currentReportDialog_ = CreatePrefab<ReportPlayerController>(ReportPlayerPrefab, SafeZone);
            currentReportDialog_.SetPlayerName(data.AccountName, data.Position);
            currentReportDialog_.OnCancelled.AddListener(delegate
            {
                GameObject.Destroy(currentReportDialog_.gameObject);
                currentReportDialog_ = null;
            });
            // The reported position comes from the dialog's submit argument, not from the data the
            // dialog was opened with.
            currentReportDialog_.OnSubmitted.AddListener(delegate (int position)
            {
                ReportedPlayerInfo reportedPlayerInfo = new ReportedPlayerInfo();
                reportedPlayerInfo.Position = position;
                reportedPlayerInfo.PlayerName = currentReportDialog_.GetPlayerName();
                reportedPlayerInfo.Reason = currentReportDialog_.GetReason();
                // Newlines in the details text are converted to carriage returns before the report
                // is sent.
                reportedPlayerInfo.Description = currentReportDialog_.GetDetails().Replace("\n", "\r");
                GlobalServiceLocator.GameService.ReportPlayer(reportedPlayerInfo);

                string l10nLabel = "GUI_REPORT_FILED_AGAINST_PLAYER";
                // The "%player%" placeholder gets the reported name, and the chat style comes from
                // the same localization key.
                string message = l10n(l10nLabel).Replace("%player%", reportedPlayerInfo.PlayerName);
                chatController.AddMessage(message, l10nStyle(l10nLabel));

                // The dialog is destroyed only after its name, reason and details have been read.
                GameObject.Destroy(currentReportDialog_.gameObject);
                currentReportDialog_ = null;
            });

        }
    }
}
