// [type][username...]
using System;

namespace Server
{
    public class PartyMemberLeftMessage : BaseMessage
    {
        public readonly string Username;

        public PartyMemberLeftMessage(byte[] data) : base(data)
        {
            try
            {
                // Username text begins immediately after the type byte; any BytesToString failure
                // is handed to ThrowNetworkMessageFormatException.
                Username = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
