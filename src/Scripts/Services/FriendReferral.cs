/// <summary>
/// One of the user's refer-a-friend codes, with its state and the name of the player
/// who redeemed it (empty while nobody has).
/// </summary>
public class FriendReferral
{
    public string Code;
    public FriendReferralStatus Status;
    public string ReferredUsername;

    /// <summary>
    /// The constructor stores the values as given, including null.
    /// </summary>
    public FriendReferral(string code, FriendReferralStatus status, string referredUsername)
    {
        Code = code;
        Status = status;
        ReferredUsername = referredUsername;
    }
}
