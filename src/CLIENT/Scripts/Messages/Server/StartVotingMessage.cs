/*
 * Reads the voting time remaining in seconds from the second byte, with no offset, so the value
 * ranges from 0 to 255.
 */
using System;
using UnityEngine;

namespace Server
{
    public class StartVotingMessage : BaseMessage
    {
        public readonly int TimeRemainingSeconds;

        public StartVotingMessage(byte[] data) : base(data)
        {
            try
            {
                TimeRemainingSeconds = Convert.ToByte(data[1]);
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
