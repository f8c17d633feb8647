/// <summary>
/// The state of one of the user's referral codes (ReferralCodesMessage sends it as one character).
/// The list of codes shows the higher states first.
/// </summary>
public enum FriendReferralStatus
{
    /// <summary>
    /// Starts at 1, so 0 is no state; Redeemed sorts above Available.
    /// </summary>
    Available = 1,
    Redeemed = 2
}
