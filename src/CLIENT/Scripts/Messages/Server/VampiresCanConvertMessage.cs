/*
 * Reads a single flag byte through GetBoolValue into CanConvert.
 */
using System;

namespace Server
{
    // [type][canConvert 1|2]
    public class VampiresCanConvertMessage : BaseMessage
    {
        public readonly bool CanConvert;

        public VampiresCanConvertMessage(byte[] data) : base(data)
        {
            try
            {
                // A message with only the type byte throws here into the catch.
                CanConvert = GetBoolValue(data[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
