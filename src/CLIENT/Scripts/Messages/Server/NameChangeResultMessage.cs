/*
 * Maps the byte after the type to a NameChangeResultCode by subtracting one, so byte 1 is the
 * enum's 0 value; short frames become format errors.
 */
using System;

namespace Server
{
    // [type][result+1]
    public class NameChangeResultMessage : BaseMessage
    {
        public readonly NameChangeResultCode Result;

        public NameChangeResultMessage(byte[] data) : base(data)
        {
            try
            {
                Result = (NameChangeResultCode)(data[1] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
