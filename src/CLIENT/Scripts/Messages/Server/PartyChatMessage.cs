// [type][from,text...]
using System;

namespace Server
{
    public class PartyChatMessage : BaseMessage
    {
        public readonly string From;
        public readonly string Message;

        public PartyChatMessage(byte[] data) : base(data)
        {
            try
            {
                // Splitting at most once keeps commas in the text: 'ann,hi, all' gives From ann
                // and Message 'hi, all'; text without a comma makes parts[1] throw.
                string[] parts = BytesToString(data, 1).Split(new char[] { ',' }, 2);
                From = parts[0];
                Message = parts[1];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
