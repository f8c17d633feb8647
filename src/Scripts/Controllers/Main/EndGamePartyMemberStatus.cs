/// Whether a player of the finished game is still in its end-game lobby.
public enum EndGamePartyMemberStatus
{
    /// <summary>
    /// Joined is 0, the default for an unset field of this type.
    /// </summary>
    Joined,
    Left,
    Disconnected
}
