/*
 * Reads a merit point total sent as decimal text after the type byte.
 */
using System;

namespace Server
{
    // [type][meritPoints in decimal text]
    public class UpdateMeritPointsMessage : BaseMessage
    {
        public readonly int MeritPoints;

        public UpdateMeritPointsMessage(byte[] data) : base(data)
        {
            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text, such as "abc" or
                // "3000000000", and the catch takes it.
                MeritPoints = int.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
