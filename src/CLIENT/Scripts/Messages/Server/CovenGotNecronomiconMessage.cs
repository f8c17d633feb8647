using System;

namespace Server
{
    // [type][gainedPosition+1]([lostPosition+1]) no lost position on the first possession
    public class CovenGotNecronomiconMessage : BaseMessage
    {
        /// <summary>
        /// Only true when the message ends after byte 1.
        /// </summary>
        public readonly bool IsFirstPossession;
        public readonly int GainedPosition;
        /// <summary>
        /// Stays -1 whenever no third byte arrives.
        /// </summary>
        public readonly int LostPosition = -1;

        public CovenGotNecronomiconMessage(byte[] data) : base(data)
        {
            try
            {
                GainedPosition = data[1] - 1;
                // A two-byte message is treated as a first possession; at three or more bytes,
                // byte 2 is read and any later bytes are ignored.
                IsFirstPossession = data.Length < 3;
                if (!IsFirstPossession)
                {
                    LostPosition = data[2] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
