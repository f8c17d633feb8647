/*
 * Turns each byte after the type byte into a game mode id by subtracting 1, so [type][3][5] gives
 * modes 2 and 4. A message that holds only the type byte leaves activeModes empty.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][gameMode+1]... the modes open to play
    public class ActiveGameModesMessage : BaseMessage
    {
        public readonly List<int> activeModes = new List<int>();

        public ActiveGameModesMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; ++i)
                {
                    activeModes.Add(data[i] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
