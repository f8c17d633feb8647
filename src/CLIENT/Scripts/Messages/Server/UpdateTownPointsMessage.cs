// [type][total as decimal text]
using System;

namespace Server
{
    public class UpdateTownPointsMessage : BaseMessage
    {
        public readonly int TownPoints;

        public UpdateTownPointsMessage(byte[] data) : base(data)
        {
            try
            {
                // The text after the type byte must be a whole decimal number in Int32 range;
                // "1250" gives 1250, and anything else throws into the catch.
                TownPoints = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
