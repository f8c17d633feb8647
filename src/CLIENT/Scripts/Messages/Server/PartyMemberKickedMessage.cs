// [type][username...]
using System;

namespace Server
{
    public class PartyMemberKickedMessage : BaseMessage
    {
        public readonly string Username;

        public PartyMemberKickedMessage(byte[] data) : base(data)
        {
            try
            {
                // Nothing precedes the name, so the username is decoded from index 1, right after
                // the type byte.
                Username = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
