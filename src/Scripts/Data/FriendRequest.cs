/// <summary>
/// A request from another player to become friends (FriendRequestNotificationMessage).
/// </summary>
public class FriendRequest
{
    /// <summary>
    /// Neither argument is checked; the values are stored exactly as given.
    /// </summary>
    public FriendRequest(string userName, int accountId)
    {
        UserName = userName;
        AccountId = accountId;
    }

    public string UserName;
    public int AccountId;
}
