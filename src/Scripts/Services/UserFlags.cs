/// <summary>
/// The UserServerFlags indexes under the names the party screens use.
/// </summary>
public static class UserFlags
{
    public static class ServerFlags
    {
        /// <summary>
        /// The same index as ServerFlags.SelfRestricted, kept as a uint so it can go straight to
        /// UserServerFlags.CheckFlag.
        /// </summary>
        public const uint PermanentBrandSwitch = (uint)global::ServerFlags.SelfRestricted;
    }
}
