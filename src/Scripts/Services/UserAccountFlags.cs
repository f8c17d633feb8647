/// <summary>
/// What the account owns and whether it is restricted or a trial (AccountFlagsMessage).
/// ProductType are the account item ids that grant them.
/// </summary>
public class UserAccountFlags
{
    /// <summary>
    /// OnRedeemMessage, UpdateUserAccountFlag and IsMaxOwned switch on these numbers, so a new
    /// product type needs a case in each of them.
    /// </summary>
    public enum ProductType
    {
        WebPremium = 1,
        Coven = 2,
        Steam = 3,
        WebPremiumItemPack = 4,
        MobilePremium = 5,
        MobilePremiumItemPack = 6,
        Restricted = 7
    }

    public bool OwnsWebPremium;
    public bool OwnsCoven;
    public bool OwnsSteam;
    public bool OwnsMobilePremium;
    /// <summary>
    /// A redeemed Restricted account item sets this to false.
    /// </summary>
    public bool IsRestricted;
    public bool IsTrial;
    public bool WasTrial;
}
