/// <summary>
/// Where an account item can be shown and bought.
/// </summary>
public enum UserAccountFlagPlatform
{
    /// <summary>
    /// Declaration order sets the values; All is 0, the default of a field of this type.
    /// </summary>
    All,
    Web,
    Mobile,
    WebAndMobile,
    WebAndSteam,
    MobileAndSteam
}
