// [type][oldUsername,newUsername]
using System;

namespace Server
{
    public class FriendsNewUsernameMessage : BaseMessage
    {
        public readonly string OldUsername;
        public readonly string NewUsername;

        public FriendsNewUsernameMessage(byte[] data) : base(data)
        {
            try
            {
                // Only the first two comma-separated parts are read; with fewer than two, the read
                // of parts[1] throws and is reported as a parse error.
                string[] parts = BytesToString(data, 1).Split(',');
                OldUsername = parts[0];
                NewUsername = parts[1];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
