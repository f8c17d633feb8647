/// <summary>
/// The currencies of the shop: Town Points are bought, Merit Points earned; USD is real money.
/// </summary>
public enum CurrencyType
{
    /// <summary>
    /// No explicit values, so TownPoints is 0 and is the default.
    /// </summary>
    TownPoints,
    MeritPoints,
    USD
}
