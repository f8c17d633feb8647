namespace Client
{
    /// The platform the client runs on; sent to the server with each login.
    public enum Platform
    {
        /// <summary>
        /// Values are implicit (STEAM is 0), so reordering changes each member's number.
        /// </summary>
        STEAM,
        WEB,
        IOS,
        ANDROID
    }
}
