/// <summary>
/// The server's answer to a referral code the user entered (ReferralFeedbackMessage).
/// </summary>
public class FriendReferralFeedback
{
    /// <summary>
    /// Values start at 1, so a default status of 0 matches no member.
    /// </summary>
    public enum FriendReferralFeedbackStatus
    {
        INVALID_CODE = 1,
        CODE_USED = 2,
        REFERRAL_MISMATCH = 3,
        REFERRAL_SUCCESS = 4,
        UNLOCKED_MORE_CODES = 5
    }

    public FriendReferralFeedbackStatus Status;

    // REFERRAL_SUCCESS: the player whose code was used
    public string ReferrerUsername = string.Empty;

    // REFERRAL_MISMATCH: the two players the user's referral is claimed by
    public string ReferrerMismatchUsername1 = string.Empty;
    public string ReferrerMismatchUsername2 = string.Empty;

    /// <summary>
    /// Only the status is set here; the username fields the status uses are filled afterwards and
    /// otherwise stay empty strings.
    /// </summary>
    public FriendReferralFeedback(FriendReferralFeedbackStatus status)
    {
        Status = status;
    }
}
