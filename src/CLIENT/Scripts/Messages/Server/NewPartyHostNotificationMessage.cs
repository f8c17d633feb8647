// [type][username...]
using System;

namespace Server
{
    public class NewPartyHostNotificationMessage : BaseMessage
    {
        public readonly string Username;

        public NewPartyHostNotificationMessage(byte[] data) : base(data)
        {
            try
            {
                // No prefix byte precedes the name, so text decoding starts at index 1 rather than
                // at 2, as in messages that carry a position.
                Username = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
