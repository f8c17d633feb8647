/// <summary>
/// Confidential object to return from the server that contains only a
/// username and an AccountID. It is used to show all the friends/potential
/// friends that a user has and perform actions on them.
/// </summary>
public class Friend {
    /// <summary>
    /// Fields are public and writable, so Status or OwnsCoven can be changed in place after
    /// construction.
    /// </summary>
    public Friend(string userName, int accountId, ActivityStatus status, bool ownsCoven)
    {
        this.UserName = userName;
        this.AccountId = accountId;
        this.Status = status;
        this.OwnsCoven = ownsCoven;
    }

    public string UserName;
	public int AccountId;
	public ActivityStatus Status;
    public bool OwnsCoven;
}
