/*
 * Parses four comma-separated fields from the UTF-8 text after the type byte: three integers, then
 * a free-text direct message.
 */
using System;

namespace Server
{
    // [type][text "status,suspensionTime,reason,directMessage"]
    public class ConnectionStatusMessage : BaseMessage
    {
        public readonly int Status;
        public readonly int SuspensionTime;
        public readonly int Reason;
        public readonly string DirectMessage;

        public ConnectionStatusMessage(byte[] data) : base(data)
        {
            try
            {
                // The split stops at four parts, so commas inside the direct message stay in it;
                // e.g. "1,0,2,hi, there" gives DirectMessage "hi, there".
                string[] parts = BytesToString(data, 1).Split(new char[] { ',' }, 4);
                Status = int.Parse(parts[0]);
                SuspensionTime = int.Parse(parts[1]);
                Reason = int.Parse(parts[2]);
                DirectMessage = parts[3];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
