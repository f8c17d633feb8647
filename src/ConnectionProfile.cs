/// The values of SharedInfoProfile.NetworkLogLevel.
public static class ConnectionProfile
{
    /// <summary>
    /// These are plain int constants rather than an enum, so they compare directly with an int log
    /// level.
    /// </summary>
    public static class LogLevel
    {
        public const int None = 0;
        public const int MessageTypes = 1;
        public const int AllMessagesAndAllCaptchaPostsToLog = 2;
    }
}
