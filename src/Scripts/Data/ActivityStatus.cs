/// <summary>
/// Whether a friend is online (Friend.Status).
/// </summary>
public enum ActivityStatus
{
    /// <summary>
    /// Member order fixes the values, so Offline is 0 and is also the default.
    /// </summary>
    Offline,
    Online,
    Active,
    AFK
}
