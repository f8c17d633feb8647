/// <summary>
/// The answer to a login (LoginResultMessage). The failures 7 to 11 have their own texts,
/// GUI_LOGIN_STATUS_7 to GUI_LOGIN_STATUS_11.
/// </summary>
public enum LoginStatus
{
    /// <summary>
    /// The numbers are the server's, so they must not be renumbered; 5 and 6 have no member here.
    /// </summary>
    Success = 1,
    Authenticating = 2,
    InvalidUsernamePassword = 3,
    FacebookIdNotRegistered = 4,
    InvalidSteamId = 7,
    InvalidFacebookId = 8,
    InvalidFacebookToken = 9,
    SteamIdInvalid = 10,
    SteamAuthTicketInvalid = 11
}
