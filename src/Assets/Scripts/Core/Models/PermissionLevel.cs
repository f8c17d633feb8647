/// The brand a game mode needs (GameRules.xml Mode/PermissionLevel): Classic or the Coven
/// expansion; also the brand the user has chosen. Read from its number, so the order matters.
public enum PermissionLevel
{
    Unspecified = -1,
    Classic = 0,
    Coven = 1
}
