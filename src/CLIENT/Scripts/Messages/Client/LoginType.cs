namespace Client
{
    /// How the user signs in; sent with each login message.
    public enum LoginType
    {
        Mobile,
        MobileFacebook,
        ConnectFacebook,
        SteamUsernamePassword,
        SteamIdAndAuthTicket
    }
}
