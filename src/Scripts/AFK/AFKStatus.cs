/// What the AFK detector tells the server about the user (AFKMessage).
public enum AFKStatus
{
    /// <summary>
    /// This is the first member, so default(AFKStatus) is Active.
    /// </summary>
    Active,
    Timeout,
    AFK
}
