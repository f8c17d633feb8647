/// <summary>
/// Account item ids (UserItemType.AccountItem) that are not account flags.
/// </summary>
public enum UserAccountItemType
{
    /// <summary>
    /// Account item id 0 is also the id that OnRedeemMessage and IsMaxOwned treat as reserved.
    /// </summary>
    NAMECHANGE = 0
}
