/// <summary>
/// The outcome of redeeming a code (RedeemMessage, its first byte after the message type).
/// </summary>
public enum RedeemResult
{
    /// <summary>
    /// Values start at 1; OnRedeemMessage does nothing for any other number.
    /// </summary>
    Success = 1,
    Failed = 2,
    AlreadyUsed = 3
}
