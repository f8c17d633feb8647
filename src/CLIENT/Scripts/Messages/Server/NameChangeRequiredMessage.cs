/*
 * Reads one flag at index 1 through GetBoolValue instead of subtracting one; a frame holding only
 * the type byte fails as a format error.
 */
using System;

namespace Server
{
    // [type][nameChangeRequired 1|2]
    public class NameChangeRequiredMessage : BaseMessage
    {
        public readonly bool NameChangeRequired;

        public NameChangeRequiredMessage(byte[] data) : base(data)
        {
            try
            {
                NameChangeRequired = GetBoolValue(data[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
