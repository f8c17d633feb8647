/*
 * Shows the player's ranked profile for the Classic or Coven tab. Tabs are toggles whose array
 * index is cast to PermissionLevel. Turning one on, or calling Initialize, runs ShowStats, which
 * loads that mode's RankedInformation into rankedInfo_. It then picks noCovenPanel, the ranked
 * panel or the regular panel. The ranked panel splits further into placement progress or rating,
 * rank and rank-up details. When isTesting is set, GetRankedInfo and GetStatistics return fixed
 * sample data instead of UserService values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static GlobalServiceLocator;

public class RankedProfileController : UIController
{
    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscribers. HandleClickBuyCoven
    /// calls it before opening a store page or popup.
    /// </summary>
    public Action OnRequestCloseBurgerMenu = () => { };

    public TextMeshProUGUI subheaderText;

    /// <summary>
    /// The order must match PermissionLevel values. GetSelectedPermissionLevel casts the index of
    /// the active toggle, and Initialize turns on the toggle at (int)PermissionLevel.Classic.
    /// </summary>
    public Toggle[] tabToggles;

    public GameObject rankedStatsPanel;
    public GameObject regularStatsPanel;
    public GameObject noCovenPanel;
    public GameObject offseasonPanel;
    public GameObject inRankedPanel;
    public GameObject inPlacementPanel;

    [Header("Regular Stats")]
    public TextMeshProUGUI gamesUntilRankedNumLabel;
    public TextMeshProUGUI practiceGamesNumLabel;

    [Header("Placement Stats")]
    public TextMeshProUGUI placementGamesPlayedNumLabel;

    [Header("Ranked Stats")]
    public TextMeshProUGUI winRankedNumLabel;
    public TextMeshProUGUI lossRankedNumLabel;
    public TextMeshProUGUI drawRankedNumLabel;
    public TextMeshProUGUI rankLabel;
    public TextMeshProUGUI seasonRatingNumLabel;
    public TextMeshProUGUI seasonHighLabel;
    public TextMeshProUGUI rankUpNumLabel;
    public Image rankImage;

    private RankedInformation rankedInfo_;
    /// <summary>
    /// Set from UserService.AccountFlags in Initialize and read by ShouldShowMoreInfo.
    /// </summary>
    private bool ownsCoven_;
    /// <summary>
    /// Carries over between ShowStats calls and is recomputed only when rankedInfo_ is not null. It
    /// starts as false.
    /// </summary>
    private bool isRankedPlayQualified_;

    /// <summary>
    /// Passed as GameModeId to GetRankedInfo, which uses them as keys into
    /// UserService.RankedInfoMap.
    /// </summary>
    private const int CLASSIC_RANKED = 6;
    private const int COVEN_RANKED = 12;

    /// <summary>
    /// When true, GetRankedInfo and GetStatistics return fixed sample data instead of UserService
    /// values.
    /// </summary>
    private bool isTesting = false;

    // Start is called before the first frame update
    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        // Tabs
        foreach (Toggle tab in tabToggles)
        {
            // Only a toggle turning on plays the click and refreshes the stats; a toggle turning
            // off does nothing.
            tab.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    PlaySound("Sound/Common/ClickSound");
                    ShowStats();
                }
            });
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Activates the object if needed, caches Coven ownership, selects the Classic tab, then
    /// refreshes the panels.
    /// </summary>
    public void Initialize()
    {
        if (!isActiveAndEnabled)
        {
            gameObject.SetActive(true);
        }

        ownsCoven_ = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;

        tabToggles[(int) PermissionLevel.Classic].isOn = true;
        // A Toggle raises onValueChanged only when its value changes. ShowStats is therefore
        // called directly, so the panels refresh even when Classic was already on.
        ShowStats();
    }

    /// <summary>
    /// On Steam, the DLC store page opens only when the controller is ready and SteamService is
    /// both supported and initialized. Otherwise a warning is logged and the menu stays open. On
    /// other platforms the menu closes and the premium popup is shown.
    /// </summary>
    public void HandleClickBuyCoven()
    {
        PlaySound("Sound/Common/ClickSound");

        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            if (IsReady && GlobalServiceLocator.SteamService.IsSupported && GlobalServiceLocator.SteamService.IsInitialized)
            {
                OnRequestCloseBurgerMenu();
                GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
            }
            else
            {
                Debug.LogWarning("SteamService is not available.");
            }
        }
        else
        {
            OnRequestCloseBurgerMenu();
            GlobalServiceLocator.ShopService.ShowPremiumPopup();
        }
    }

    /// <summary>
    /// A tab other than Classic or Coven, including Unspecified when no toggle is on, logs a
    /// warning and leaves every panel as it was.
    /// </summary>
    private void ShowStats()
    {

        PermissionLevel selectedPermissionLevel = GetSelectedPermissionLevel();
        switch (selectedPermissionLevel)
        {
            case PermissionLevel.Classic:
                rankedInfo_ = GetRankedInfo(CLASSIC_RANKED);
                break;

            case PermissionLevel.Coven:
                rankedInfo_ = GetRankedInfo(COVEN_RANKED);
                break;

            default:
                Debug.LogWarningFormat("Unrecognized permission level: {0}", selectedPermissionLevel);
                return;
        }

        // On the Coven tab, a player who is not SelfRestricted and does not own Coven sees only
        // noCovenPanel. The offseason and detail panels are left untouched.
        if (selectedPermissionLevel == PermissionLevel.Coven && ShouldShowMoreInfo())
        {
            rankedStatsPanel.SetActive(false);
            regularStatsPanel.SetActive(false);
            noCovenPanel.SetActive(true);
            return;
        }

        // Qualification is decided by RankedInformation from the total GamesPlayed in the user's
        // statistics.
        if (rankedInfo_ != null)
        {
            int gamesPlayed = GetStatistics().GamesPlayed;
            isRankedPlayQualified_ = rankedInfo_.IsRankedPlayQualified((uint)gamesPlayed);
        }

        rankedStatsPanel.SetActive(isRankedPlayQualified_);
        regularStatsPanel.SetActive(!isRankedPlayQualified_);
        noCovenPanel.SetActive(false);

        if (isRankedPlayQualified_)
        {
            ShowRankedStats();
        }
        else
        {
            ShowRegularStats();
        }
    }

    /// <summary>
    /// Fills the season win, loss and draw counts and the offseason panel. It then chooses between
    /// placement progress and rating details. With no ranked info, it falls back to the regular
    /// panel.
    /// </summary>
    private void ShowRankedStats()
    {
        // if we couldn't get ranked information, just default to show regular stats
        if (rankedInfo_ == null)
        {
            rankedStatsPanel.SetActive(false);
            regularStatsPanel.SetActive(true);
            ShowRegularStats();
            return;
        }

        offseasonPanel.SetActive(rankedInfo_.IsOffseason);
        winRankedNumLabel.SetText(rankedInfo_.SeasonWins.ToString());
        lossRankedNumLabel.SetText(rankedInfo_.SeasonLosses.ToString());
        drawRankedNumLabel.SetText(rankedInfo_.SeasonDraws.ToString());

        // A player still in placement, or one who finished placement in this game, sees placement
        // progress instead of rating details.
        bool inPlacement = rankedInfo_.InPlacementMatches() || rankedInfo_.FinishedPlacementMatchesThisGame();
        inRankedPanel.SetActive(!inPlacement);
        inPlacementPanel.SetActive(inPlacement);

        if (inPlacement)
        {
            ShowPlacementStats();
        }
        else
        {
            ShowRankedStatsDetails();
        }
    }

    private void ShowPlacementStats()
    {
        subheaderText.SetText(l10n("GUI_RANKED_PROFILE_IN_PLACEMENT"));

        // Shown as played over required, so 3 of 10 placement games reads 3/10. Missing info reads
        // 0/0.
        int placementGamesPlayed = rankedInfo_ != null ? rankedInfo_.RankedGamesSeasonPlayed() : 0;
        int placementGamesRequired = rankedInfo_ != null ? rankedInfo_.PlacementGamesRequired : 0;
        placementGamesPlayedNumLabel.SetText(string.Format("{0}/{1}", placementGamesPlayed, placementGamesRequired));
    }

    /// <summary>
    /// The rank tier and its icon come from the season high rating, not the current season rating.
    /// </summary>
    private void ShowRankedStatsDetails()
    {
        subheaderText.SetText(l10n("GUI_RANKED_PROFILE_RANKED"));

        int seasonRating = rankedInfo_ != null ? rankedInfo_.SeasonRating : 0;
        int seasonHighRating = rankedInfo_ != null ? rankedInfo_.SeasonHighRating : 0;

        RatingTier tier = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(seasonHighRating);
        string rank = l10n("GUI_POST_GAME_LOBBY_RANK_X");
        string rankName = l10n("GUI_PARTY_PENDING");
        if (tier != null)
        {
            rankName = tier.Name;
        }
        // The first Replace wraps the %x% marker in a white color tag and the second fills it. A
        // template such as "Rank %x%" with tier name N becomes "Rank <color=white>N</color>". With
        // no tier, the pending text is used as the name.
        rank = rank.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", rankName);
        rankLabel.SetText(rank);

        if (tier != null)
        {
            string spriteFile = tier.Icon;
            if (spriteFile != string.Empty)
            {
                Debug.LogFormat("Attempting to load sprite {0}", spriteFile);
                // The sprite is applied when CreateSprite's result arrives. An empty Icon leaves
                // the current image as it is.
                CreateSprite(spriteFile).Then(sprite =>
                {
                    rankImage.sprite = sprite;
                    rankImage.enabled = true;
                    rankImage.preserveAspect = true;
                });
            }
        }

        seasonRatingNumLabel.SetText(seasonRating.ToString());

        string season = l10n("GUI_SEASON_HIGH_X");
        string seasonRate = l10n("GUI_PARTY_PENDING");

        seasonRate = seasonHighRating.ToString();
        season = season.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", seasonRate);

        seasonHighLabel.SetText(season);

        string rankUp = string.Empty;
        RatingTier highestTier = GlobalServiceLocator.GameRulesService.GetHighestPossibleRatingTier();
        // Below the highest tier, or with no tier, the label shows the next threshold. A tier
        // whose MaximumRating is 1199 gives 1200, and no tier gives 0. At the highest tier the
        // label is cleared.
        if (tier == null || tier.Id != highestTier.Id)
        {
            int rankMinRating = tier != null ? tier.MaximumRating + 1 : 0;
            rankUp = l10n("GUI_RANK_UP_AT_X");
            rankUp = rankUp.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", rankMinRating.ToString());
        }

        rankUpNumLabel.SetText(rankUp);
    }

    /// <summary>
    /// Shows progress toward ranked play when the player does not qualify yet, or when ranked info
    /// is missing.
    /// </summary>
    private void ShowRegularStats()
    {
        subheaderText.SetText(l10n("GUI_RANKED_PROFILE_REGULAR"));

        int practiceGamesPlayed = rankedInfo_ != null ? rankedInfo_.PracticeGamesPlayed : 0;
        int gamesPlayed = GetStatistics().GamesPlayed;

        // Games Until Ranked Label
        int numGamesDisplay = Math.Min(50, gamesPlayed);
        // Progress is capped at its target: 73 games shows 50/50, and 7 practice games shows 7/10.
        gamesUntilRankedNumLabel.SetText(String.Format("{0}/{1}", numGamesDisplay, 50));

        // Practice Games Label
        int practiceGamesDisplay = Math.Min(10, practiceGamesPlayed);
        practiceGamesNumLabel.SetText(String.Format("{0}/{1}", practiceGamesDisplay, 10));
    }

    #region Utility

    /// <summary>
    /// Returns the first toggle that is on, cast from its index. With none on, it returns
    /// Unspecified.
    /// </summary>
    private PermissionLevel GetSelectedPermissionLevel()
    {
        for (int i = 0; i < tabToggles.Length; i++)
        {
            if (tabToggles[i].isOn)
            {
                return (PermissionLevel) i;
            }
        }

        return PermissionLevel.Unspecified;
    }

    /// <summary>
    /// True only on the Coven tab, when the server has not flagged the player SelfRestricted and
    /// the player does not own Coven.
    /// </summary>
    private bool ShouldShowMoreInfo()
    {
        // if you're not looking at the permission level tab... no more info
        if (GetSelectedPermissionLevel() != PermissionLevel.Coven) { return false; }

        // if the server deems you at least SelfRestricted, we don't show more info
        if (GlobalServiceLocator.UserService.ServerFlags.CheckFlag((uint) ServerFlags.SelfRestricted)) { return false; }

        // You own coven
        if (ownsCoven_) { return false; }

        return true;
    }

    /// <summary>
    /// Besides returning the map entry, it also stores it in rankedInfo_. ShowStats then assigns
    /// the same result again.
    /// </summary>
    private RankedInformation GetRankedInfo(int GameModeId)
    {
        if (isTesting)
        {
            return GetTestRankedInfo();
        }

        return rankedInfo_ = GlobalServiceLocator.UserService.RankedInfoMap[GameModeId];
    }

    private RankedInformation GetTestRankedInfo()
    {
        return new RankedInformation()
        {
            SeasonWins = 105,
            SeasonLosses = 24,
            SeasonDraws = 22,

            IsOffseason = true,
            PlacementGamesRequired = 10,
            PracticeGamesPlayed = 24,

            PreviousSeasonRating = 990,
            PreviousSeasonHigh = 990,

            SeasonRating = 990,
            SeasonHighRating = 990
        };
    }

    private UserStatistics GetStatistics()
    {
        if (isTesting)
        {
            return GetTestStatistics();
        }

        return GlobalServiceLocator.UserService.Statistics;
    }

    private UserStatistics GetTestStatistics()
    {
        UserStatistics stats = default(UserStatistics);

        stats.GamesWon = 205;
        stats.GamesLost = 135;
        stats.GamesDrawn = 10;
        // GamesPlayed is the sum of the other three: 205 + 135 + 10 = 350.
        stats.GamesPlayed = stats.GamesWon + stats.GamesLost + stats.GamesDrawn;

        return stats;
    }

    #endregion
}
