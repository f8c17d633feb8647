// [type][ticketId as decimal text]
using System;

namespace Server
{
    public class TicketConsumedMessage : BaseMessage
    {
        public readonly int ticketId;

        public TicketConsumedMessage(byte[] data) : base(data)
        {
            try
            {
                // The ticket id comes as decimal text with no plus-one offset; '8' gives 8, and
                // text that Int32.Parse rejects goes to the catch.
                ticketId = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
