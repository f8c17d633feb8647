/// <summary>
/// Where an invitation to the party stands for the invited player (PartyMemberInvite.Status).
/// The server sends it as one character (PendingPartyInviteStatusMessage); Left and Kicked
/// are set by FriendService when the member leaves or is removed.
/// </summary>
public enum PartyMemberInviteStatus
{
    Pending = 1,
    Loading = 2,
    Accepted = 3,
    Denied = 4,
    Canceled = 5,
    Failed = 6,
    NoCoven = 7,
    Locale = 8,
    Left = 9,
    Kicked = 10
}
