/*
 * Fills the end-game stats panel with win, loss and draw counts, plus rating, season-high and
 * rank-up details for ranked modes. ShowStats runs on every enable. It chooses ranked or regular
 * from the game mode's lobby type, finds the matching ranked info, and hands off to
 * ShowRankedStats or ShowRegularStats. The stored counts already include the game just played. So
 * each method subtracts one from the count for this game's result and shows a +1 marker beside it.
 * Ranked display then splits into placement progress or rating details.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndGameStatsPanelController : UIController
{
    public GameObject  rankedStatsPanel;
    public GameObject  regularStatsPanel;
    public GameObject  inRankedPanel;
    public GameObject  inPlacementPanel;

    public TextMeshProUGUI winRegularNumLabel;
    public TextMeshProUGUI lossRegularNumLabel;
    public TextMeshProUGUI drawRegularNumLabel;
    public TextMeshProUGUI gamesUntilRankedNumLabel;
    public TextMeshProUGUI practiceGamesNumLabel;
    public TextMeshProUGUI placementGamesPlayedNumLabel;

    public TextMeshProUGUI winRankedNumLabel;
    public TextMeshProUGUI lossRankedNumLabel;
    public TextMeshProUGUI drawRankedNumLabel;

    public TextMeshProUGUI rankLabel;
    public TextMeshProUGUI seasonRatingNumLabel;
    public TextMeshProUGUI seasonRatingPlusELO;
    public TextMeshProUGUI seasonHighLabel;
    public TextMeshProUGUI seasonHighRatingPlusELO;
    public TextMeshProUGUI rankUpNumLabel;
    public Image rankImage;

    public GameObject rankedWinPlusOne;
    public GameObject rankedLossPlusOne;
    public GameObject rankedDrawPlusOne;
    public GameObject regularWinPlusOne;
    public GameObject regularLossPlusOne;
    public GameObject regularDrawPlusOne;
    public GameObject seasonHighRatingPlusELO_GO;

    /// <summary>
    /// Fallback keys into RankedInfoMap, used by permission level when the active mode has no entry
    /// of its own.
    /// </summary>
    const int CLASSIC_RANKED = 6;
    const int COVEN_RANKED   = 12;

    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    void OnEnable()
    {
        // Stats are rebuilt on every enable from whatever ActiveEndGameData the game service holds
        // at that moment.
        ShowStats();
    }

    public void ShowStats()
    {
        EndGameData endGameData   = GlobalServiceLocator.GameService.ActiveEndGameData;
        GameMode    activeGameMode = GlobalServiceLocator.GameRulesService.GetGameRules().GameModes[endGameData.GameModeId];
        bool        isRanked       = (activeGameMode.LobbyType == LobbyType.Ranked);

        rankedStatsPanel.SetActive(isRanked);
        regularStatsPanel.SetActive(!isRanked);

        // With no ranked map at all, regular stats are shown with zero practice games.
        if (GlobalServiceLocator.UserService.RankedInfoMap != null)
        {
            RankedInformation rankedInfo;
            // A mode with its own entry uses it directly: ranked modes show ranked stats and other
            // modes show regular stats.
            if (GlobalServiceLocator.UserService.RankedInfoMap.ContainsKey(activeGameMode.Id))
            {
                rankedInfo = GlobalServiceLocator.UserService.RankedInfoMap[activeGameMode.Id];
                if (isRanked)
                {
                    ShowRankedStats(endGameData, rankedInfo);
                }
                else
                {
                    ShowRegularStats(endGameData, rankedInfo);
                }
            }
            else
            {
                // With no entry for this mode, the ranked info keyed by the mode's permission
                // level is used. Any other level logs a warning and passes null.
                switch(activeGameMode.PermissionLevel)
                {
                    case PermissionLevel.Classic:
                        rankedInfo = GlobalServiceLocator.UserService.RankedInfoMap[CLASSIC_RANKED];
                        break;
                    case PermissionLevel.Coven:
                        rankedInfo = GlobalServiceLocator.UserService.RankedInfoMap[COVEN_RANKED];
                        break;
                    default:
                        Debug.LogWarningFormat("Unrecognized permission level: {0}", activeGameMode.PermissionLevel);
                        rankedInfo = null;
                        break;
                }

                ShowRegularStats(endGameData, rankedInfo);
            }
        }
        else
        {
            ShowRegularStats(endGameData, null);
        }
    }

    void ShowRankedStats(EndGameData endGameData, RankedInformation rankedInfo)
    {
        // Null ranked info falls back to regular stats.
        if (rankedInfo == null) {
            ShowRegularStats(endGameData, rankedInfo);
            return;
        }

        // Offseason counts are shown as stored with no subtraction, and the +1 markers below stay
        // hidden.
        if (rankedInfo.IsOffseason)
        {
            winRankedNumLabel .SetText(rankedInfo.SeasonWins.ToString());
            lossRankedNumLabel.SetText(rankedInfo.SeasonLosses.ToString());
            drawRankedNumLabel.SetText(rankedInfo.SeasonDraws.ToString());
        }
        else
        {
            // Remove x amount off of the rankedInfo for each value that the game result was returned on.
            int  seasonWins =  endGameData.GameResult == EndGameResult.Win  ? rankedInfo.SeasonWins - 1   : rankedInfo.SeasonWins;
            // The same rule applies to losses and draws as to wins, e.g. SeasonLosses 4 after a
            // loss shows 3 next to a +1 marker.
            int  seasonLosses =  endGameData.GameResult == EndGameResult.Loss  ? rankedInfo.SeasonLosses - 1 : rankedInfo.SeasonLosses;
            int  seasonDraws   = endGameData.GameResult == EndGameResult.Draw  ? rankedInfo.SeasonDraws - 1  : rankedInfo.SeasonDraws;

            // Format the ranked info and then set the number labels to the ranked info.
            winRankedNumLabel.SetText(seasonWins.ToString());
            lossRankedNumLabel.SetText(seasonLosses.ToString().Replace("-", ""));
            drawRankedNumLabel.SetText(seasonDraws.ToString());
        }

        // The placement view is used while placements are running and also for the game that
        // finishes them.
        bool inPlacement = rankedInfo.InPlacementMatches() || rankedInfo.FinishedPlacementMatchesThisGame();
        inRankedPanel.SetActive(!inPlacement);
        inPlacementPanel.SetActive(inPlacement);
        if ( inPlacement ) {
            ShowPlacementStats(rankedInfo);
        } else {
            ShowRankedStatsDetails(endGameData, rankedInfo);
        }

        // Show a little +1 next to the stat that was just changed!
        rankedWinPlusOne  .SetActive(endGameData.GameResult == EndGameResult.Win  && !rankedInfo.IsOffseason);
        rankedLossPlusOne .SetActive(endGameData.GameResult == EndGameResult.Loss && !rankedInfo.IsOffseason);
        rankedDrawPlusOne .SetActive(endGameData.GameResult == EndGameResult.Draw && !rankedInfo.IsOffseason);
    }

    void ShowPlacementStats(RankedInformation rankedInfo)
    {
        // Shown as played/required, e.g. 3/10; null info shows 0/0.
        int placementGamesPlayed = rankedInfo != null ? rankedInfo.RankedGamesSeasonPlayed() : 0;
        int placementGamesNeeded = rankedInfo != null ? rankedInfo.PlacementGamesRequired : 0;
        placementGamesPlayedNumLabel.SetText( string.Format("{0}/{1}", placementGamesPlayed, placementGamesNeeded));
    }

    void ShowRankedStatsDetails(EndGameData endGameData, RankedInformation rankedInfo)
    {
        // Null info reads every rating as 0.
        int newRating = rankedInfo != null ? rankedInfo.SeasonRating : 0;
        int oldRating = rankedInfo != null ? rankedInfo.PreviousSeasonRating : 0;
        int newHigh   = rankedInfo != null ? rankedInfo.SeasonHighRating : 0;
        int oldHigh   = rankedInfo != null ? rankedInfo.PreviousSeasonHigh : 0;

        // The rank shown is the tier of the season high rating, not of the current rating.
        RatingTier highestRatingTierReached = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(newHigh);

        string rankText = l10n("GUI_POST_GAME_LOBBY_RANK_X");
        // The pending text is used when no tier matches the high rating.
        string highestRatingTierReachedText = l10n("GUI_PARTY_PENDING");
        if (highestRatingTierReached != null) {
            highestRatingTierReachedText = highestRatingTierReached.Name;
        }

        // Each %x% is first wrapped in a white colour tag and then replaced, so the tier name
        // shows in white inside the localized sentence.
        rankText = rankText.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", highestRatingTierReachedText);
        rankLabel.SetText(rankText);

        if (highestRatingTierReached != null)
        {
            string divisionImageFileBase = highestRatingTierReached.Icon;

            if (divisionImageFileBase != string.Empty)
            {
                Debug.LogFormat("Attempting to load sprite {0}", divisionImageFileBase);

                CreateSprite(divisionImageFileBase).Then(sprite =>
                {
                    rankImage.sprite   = sprite;
                    rankImage.enabled  = true;
                    rankImage.preserveAspect = true;
                });
            }
        }

        int eloDiff = endGameData.ELOChange;
        // When the game changed the rating, the label shows the old rating plus a signed change.
        // E.g. oldRating 1200 with ELOChange 20 shows 1200 and +20, and with -15 shows 1200 and
        // -15. Otherwise the new rating is shown with empty change text.
        if (oldRating >= 0 && eloDiff != 0)
        {
            string eloDiffText = eloDiff.ToString();
            if (eloDiff >= 0) {
                eloDiffText = "+" + eloDiffText;
            }
            seasonRatingPlusELO.SetText(eloDiffText);
            seasonRatingNumLabel.SetText(oldRating.ToString());
        }
        else
        {
            seasonRatingPlusELO.SetText(string.Empty);
            seasonRatingNumLabel.SetText(newRating.ToString());
        }

        // High season stat
        string seasonHighDescription = l10n("GUI_SEASON_HIGH_X");   
        string peakRatingText        = l10n("GUI_PARTY_PENDING");
        int highEloChange = newHigh - oldHigh;
        // The old high plus the gain is shown only when the high rose, e.g. 1400 to 1450 shows
        // 1400 and +50. Otherwise the new high is shown and the gain object is hidden.
        if (oldHigh >= 0 && highEloChange > 0) {
            peakRatingText = oldHigh.ToString();
            string eloDiffText = highEloChange.ToString();
            eloDiffText = "+" + eloDiffText;

            seasonHighRatingPlusELO.SetText(eloDiffText);
            seasonHighRatingPlusELO_GO.SetActive(true);
            seasonHighDescription = seasonHighDescription.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", peakRatingText);
        } else {
            peakRatingText = newHigh.ToString();
            seasonHighDescription = seasonHighDescription.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", peakRatingText);
            seasonHighRatingPlusELO_GO.SetActive(false);
        }
        seasonHighLabel.SetText(seasonHighDescription);
        
        // Rank up stat
        string upgradeNextRankText = string.Empty;
        RatingTier maxTier = GlobalServiceLocator.GameRulesService.GetHighestPossibleRatingTier();
        // There is no rank-up hint at the top tier or when no tier was found. Otherwise the hint
        // is one above the tier's maximum, e.g. MaximumRating 1499 gives 1500.
        if (highestRatingTierReached != null && highestRatingTierReached.Id != maxTier.Id)
        {
            int nextRankTier = highestRatingTierReached != null ?
                               highestRatingTierReached.MaximumRating+1 :
                               0;
            upgradeNextRankText = l10n("GUI_RANK_UP_AT_X");
            upgradeNextRankText = upgradeNextRankText.Replace("%x%", "<color=white>%x%</color>").Replace("%x%", nextRankTier.ToString());
        }
        rankUpNumLabel.SetText(upgradeNextRankText);
    }

    void ShowRegularStats(EndGameData endGameData, RankedInformation rankedInfo)
    {
        // Practice games default to 0 without ranked info.
        int practiceGamesPlayed = rankedInfo != null ? rankedInfo.PracticeGamesPlayed : 0;

        UserStatistics stats = GlobalServiceLocator.UserService.Statistics;

        // Remove x amount off of the rankedInfo for each value that the game result was returned on.
        int gamesWon =  endGameData.GameResult == EndGameResult.Win  ? stats.GamesWon - 1   : stats.GamesWon;
        // As with ranked stats, the count for this result is reduced by one, e.g. GamesLost 7
        // after a loss shows 6 with a +1 marker.
        int gamesLost =  endGameData.GameResult == EndGameResult.Loss  ? stats.GamesLost - 1 : stats.GamesLost;
        int gamesDraw   = endGameData.GameResult == EndGameResult.Draw  ? stats.GamesDrawn - 1  : stats.GamesDrawn;

        // Format the ranked info and then set the number labels to the ranked info.
        winRegularNumLabel.SetText(gamesWon.ToString());
        lossRegularNumLabel.SetText(gamesLost.ToString().Replace("-", ""));
        drawRegularNumLabel.SetText(gamesDraw.ToString());

        const int MAX_GAMES                 = 50;
        const int MAX_PRACTICE_GAMES        = 10;
        // Progress values are capped, e.g. 73 games played shows 50/50 and 12 practice games shows
        // 10/10.
        int numGamesPlayed = System.Math.Min(MAX_GAMES, stats.GamesPlayed);
        string gamesUntilRankedText = string.Format("{0}/{1}", numGamesPlayed, MAX_GAMES);
        gamesUntilRankedNumLabel.SetText(gamesUntilRankedText);

        int numPracticeGamesPlayed = System.Math.Min(MAX_PRACTICE_GAMES, practiceGamesPlayed);
        string practiceGamesPlayedText = string.Format("{0}/{1}", numPracticeGamesPlayed, MAX_PRACTICE_GAMES);
        practiceGamesNumLabel.SetText(practiceGamesPlayedText);

        // Show a little +1 next to the stat that was just changed!
        regularWinPlusOne .SetActive(endGameData.GameResult == EndGameResult.Win);
        regularLossPlusOne.SetActive(endGameData.GameResult == EndGameResult.Loss);
        regularDrawPlusOne.SetActive(endGameData.GameResult == EndGameResult.Draw);
    }

    // Update is called once per frame
    void Update()
    {

    }

}
