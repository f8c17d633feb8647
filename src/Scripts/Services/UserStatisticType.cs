/// <summary>
/// A count of UserStatistics that the client raises itself at the end of a game.
/// </summary>
public enum UserStatisticType
{
    GamesPlayed,
    GamesWon,
    GamesLost,
    GamesDrawn,
    GamesDisconnected
}
