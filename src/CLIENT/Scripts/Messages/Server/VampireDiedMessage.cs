/*
 * Reads an optional position; a message of only the type byte leaves YoungestPosition null.
 */
using System;

namespace Server
{
    // [type]([youngestPosition+1]) the position only while a vampire is left
    public class VampireDiedMessage : BaseMessage
    {
        public readonly int? YoungestPosition;

        public VampireDiedMessage(byte[] data) : base(data)
        {
            try
            {
                // The length check keeps a bare message from throwing; [type,4] gives position 3.
                if (data.Length > 1)
                {
                    YoungestPosition = data[1] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
