/// <summary>
/// A refer-a-friend award to show the user: its FRIEND_REFERRAL_AWARD_TYPE value and the
/// town points that came with it.
/// </summary>
public class FriendReferralAward
{
    /// <summary>
    /// An int rather than FRIEND_REFERRAL_AWARD_TYPE: the referrer's awards 1 to 4 have no member
    /// there.
    /// </summary>
    public int AwardType;
    public int TownPointsAwarded;

    public FriendReferralAward(int awardType, int townPointsAwarded)
    {
        AwardType = awardType;
        TownPointsAwarded = townPointsAwarded;
    }
}
