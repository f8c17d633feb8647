/// <summary>
/// The kind of refer-a-friend award (ReferAFriendUpdateMessage, its first byte after the
/// message type). The referrer's awards are 1 to 4: they carry town points and count a friend
/// referred. INVALID marks where they end; the referred friend's own awards start there
/// (ReferAFriendPopupController shows 5 as a character, 6 as a pet, 7 as a lobby icon).
/// </summary>
public enum FRIEND_REFERRAL_AWARD_TYPE
{
    /// <summary>
    /// Shares 5 with FRIEND_CHARACTER_REWARD, so the two compare equal and ToString may print
    /// either name.
    /// </summary>
    INVALID = 5,

    FRIEND_CHARACTER_REWARD = 5,
    FRIEND_PET_REWARD = 6,
    FRIEND_LOBBY_REWARD = 7
}
