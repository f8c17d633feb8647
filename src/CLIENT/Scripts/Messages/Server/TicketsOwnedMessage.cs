// [type][ticketId*count,...] as decimal text
using System;
using System.Collections.Generic;

namespace Server
{
    public class TicketsOwnedMessage : BaseMessage
    {
        public readonly Dictionary<int, int> tickets = new Dictionary<int, int>();

        public TicketsOwnedMessage(byte[] data) : base(data)
        {
            try
            {
                // A type-only frame leaves the dictionary empty instead of parsing an empty
                // string.
                if (data.Length > 1)
                {
                    foreach (string pair in BytesToString(data, 1).Split(','))
                    {
                        string[] kvp = pair.Split('*');
                        // Text '3*2,7*1' gives {3: 2, 7: 1}; a repeated ticket id makes
                        // Dictionary.Add throw, and a pair without '*' fails on kvp[1].
                        tickets.Add(Int32.Parse(kvp[0]), Int32.Parse(kvp[1]));
                    }
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
