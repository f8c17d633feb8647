/*
 * Reads the game mode from one byte sent plus one, so byte 1 gives GameMode 0, kept as a plain
 * int.
 */
using System;

namespace Server
{
    // [type][gameMode+1]
    public class PickNamesMessage : BaseMessage
    {
        public readonly int GameMode;

        public PickNamesMessage(byte[] data) : base(data)
        {
            try
            {
                GameMode = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
