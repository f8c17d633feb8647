/// The server's answer to a request to change the account name.
public enum NameChangeResultCode
{
    /// <summary>
    /// Values follow declaration order from 0, so a new member belongs at the end.
    /// </summary>
    Success,
    NameUnavailable,
    DoesNotOwnNameChange
}
