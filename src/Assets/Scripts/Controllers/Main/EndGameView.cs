/// The panels the end-game scene shows in turn.
public enum EndGameView
{
    Splash,
    GameResults,
    RankUp,
    EndGameLobby
}
