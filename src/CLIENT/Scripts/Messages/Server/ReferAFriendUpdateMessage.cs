/*
 * Reads an award type from the second byte. For award types below 5, it also reads a town points
 * count from the text that follows.
 */
using System;
using UnityEngine;

namespace Server
{
    public class ReferAFriendUpdateMessage : BaseMessage
    {
        public readonly int awardType;
        public readonly int townpointsAwarded;
        
        public ReferAFriendUpdateMessage(byte[] data) : base(data)
		{
            try
			{
                this.awardType = data[1];

                if (this.awardType < 5) {
                    string townpointsString = this.BytesToString(data, 2);

                    if (!string.IsNullOrEmpty(townpointsString)) {
                        // TryParse leaves townpointsAwarded at 0 when the text is not a number.
                        // Award types of 5 or more never read this text at all.
                        int.TryParse(townpointsString, out this.townpointsAwarded);
                    }
                }
            }
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
        }
    }
}
