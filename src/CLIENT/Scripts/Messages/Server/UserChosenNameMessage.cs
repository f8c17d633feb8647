/*
 * Reads a player's chosen name with a string table id and the player's position, both single bytes
 * sent as value plus one.
 */
using System;

namespace Server
{
    // [type][stringTableId+1][position+1][name]
    public class UserChosenNameMessage : BaseMessage
    {
        public readonly int StringTableId;
        public readonly int Position;
        public readonly string PlayerName;

        public UserChosenNameMessage(byte[] data) : base(data)
        {
            try
            {
                StringTableId = data[1] - 1;
                Position = data[2] - 1;
                // The name is the rest of the array from index 3 on, so it carries no length and
                // must come last.
                PlayerName = BytesToString(data, 3);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
