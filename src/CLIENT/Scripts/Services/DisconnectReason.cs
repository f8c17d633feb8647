/// Why the connection to the server ended without the client asking.
public enum DisconnectReason
{
    UnexpectedError,
    NetworkError
}
