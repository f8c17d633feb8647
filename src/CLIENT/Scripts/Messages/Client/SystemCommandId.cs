namespace Client
{
    /// Ids of the system commands the debug panel sends (ChatService's table holds them all);
    /// constants because SendSystemCommand takes an int.
    public static class SystemCommandId
    {
        public const int SetRole = 28;
        public const int ResetCauldronCooldown = 35;
    }
}
