/// <summary>
/// The user's ranked record in one ranked game mode, as RankedInfoUpdateMessage sends it.
/// UserService keeps one per game mode and fills PreviousSeasonHigh and PreviousSeasonRating
/// from the record it held before the update, so the end of a game can show what changed.
/// </summary>
public class RankedInformation
{
    // Games a player must have played, and practice games too, before ranked play opens.
    private const int GAMES_PLAYED_REQUIRED = 50;
    private const int PRACTICE_GAMES_REQUIRED = 10;

    public int GameMode;
    public int PracticeGamesPlayed;

    // Career
    public int CareerWins;
    public int CareerLosses;
    public int CareerDraws;
    public int CareerLeaves;
    public int CareerHighRating;

    // Season
    public int SeasonNumber;
    public bool IsOffseason;
    public int PlacementGamesRequired;
    public int SeasonWins;
    public int SeasonLosses;
    public int SeasonDraws;
    public int SeasonLeaves;
    public int SeasonHighRating;
    public int SeasonRating;

    // From the record held before the last update
    public int PreviousSeasonHigh;
    public int PreviousSeasonRating;

    /// <summary>
    /// Ranked play is open once the player has played enough games in all
    /// (gamesPlayed, from the user's statistics) and enough ranked practice games.
    /// </summary>
    public bool IsRankedPlayQualified(uint gamesPlayed)
    {
        // Both limits must be met. Example: 60 games in all but only 9 practice games gives false.
        return gamesPlayed >= GAMES_PLAYED_REQUIRED && PracticeGamesPlayed >= PRACTICE_GAMES_REQUIRED;
    }

    /// <summary>
    /// Ranked games finished this season (leaves are counted apart).
    /// </summary>
    public int RankedGamesSeasonPlayed()
    {
        // Leaves are left out, so a game the player left does not count towards placement.
        return SeasonWins + SeasonLosses + SeasonDraws;
    }

    /// <summary>
    /// Ranked games finished over the whole career (leaves are counted apart).
    /// </summary>
    public int RankedGamesCareerPlayed()
    {
        return CareerWins + CareerLosses + CareerDraws;
    }

    /// <summary>
    /// The season's placement games are not all played yet: the player has no rating to show.
    /// </summary>
    public bool InPlacementMatches()
    {
        // Example: with 10 required, 6 wins, 2 losses and 1 draw make 9, so the player is still
        // placing. With 0 required this is never true.
        return RankedGamesSeasonPlayed() < PlacementGamesRequired;
    }

    /// <summary>
    /// The game just finished was the season's last placement game.
    /// </summary>
    public bool FinishedPlacementMatchesThisGame()
    {
        // True only while the count equals the requirement exactly; one game later it is false
        // again.
        return PlacementGamesRequired > 0 && RankedGamesSeasonPlayed() == PlacementGamesRequired;
    }
}
