/// <summary>
/// The user's game counts (UserStatisticsMessage); a struct, so it is there before the server sends it.
/// </summary>
public struct UserStatistics
{
    public int GamesPlayed;
    public int GamesWon;
    public int GamesLost;
    public int GamesDrawn;
    public int GamesDisconnected;
    public int FriendsReferred;
}
