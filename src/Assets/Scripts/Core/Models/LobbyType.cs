/// The kind of lobby a game mode opens (GameRules.xml Mode/LobbyType).
public enum LobbyType
{
    Classic,
    Custom,
    Ranked
}
