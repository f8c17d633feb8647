/// The program's scenes (ApplicationService maps each to its scene name and to its Big scene).
public enum Scene
{
    None,
    Reload,
    Loading,
    Login,
    BigLogin,
    Home,
    BigHome,
    Lobby,
    BigLobby,
    PreGame,
    BigPreGame,
    Game,
    BigGame,
    EndGame,
    BigEndGame
}
