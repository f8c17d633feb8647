/// <summary>
/// The indexes of UserServerFlags. While SelfRestricted is set, the Coven brand's offer is not shown.
/// </summary>
public enum ServerFlags : uint
{
    /// <summary>
    /// This is an index into the list in UserServerFlags, not a bit mask.
    /// </summary>
    SelfRestricted = 0
}
