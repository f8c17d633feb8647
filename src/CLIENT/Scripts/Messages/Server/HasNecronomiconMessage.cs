/*
 * Reads a 1|2 flag from byte 1 and a count from byte 2 sent one higher, so a byte of 4 means three
 * nights; shorter messages fail parsing.
 */
using System;

namespace Server
{
    // [type][hasNecronomicon 1|2][nightsUntilNecronomicon+1]
    public class HasNecronomiconMessage : BaseMessage
    {
        public readonly bool HasNecronomicon;
        public readonly int NightsUntilNecronomicon;

        public HasNecronomiconMessage(byte[] data) : base(data)
        {
            try
            {
                HasNecronomicon = GetBoolValue(data[1]);
                NightsUntilNecronomicon = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
