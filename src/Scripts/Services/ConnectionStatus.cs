/// <summary>
/// The state of the connection that the server reports (ConnectionStatusMessage.Status). Each has
/// its text GUI_CONNECTION_STATUS_n (or GUI_CONNECTION_STATUS_n_REASON_r); FAILED to FROZEN_ACCOUNT are failures.
/// </summary>
public enum ConnectionStatus
{
    /// <summary>
    /// Values start at 1, so default(ConnectionStatus), which is 0, matches no member.
    /// </summary>
    CONNECTING = 1,
    CONNECTED = 2,
    AUTHENTICATING = 3,
    DISCONNECTED = 4,
    FAILED = 5,
    KICKED = 6,
    BANNED = 7,
    SUSPENSION = 8,
    COMMUNICATION = 9,
    VERSION_MISMATCH = 10,
    FROZEN_ACCOUNT = 11,
    APPLICATION_ID = 12,
    SHOW_CHANGE_PASSWORD = 13,
    DIRECT_MESSAGE = 14
}
