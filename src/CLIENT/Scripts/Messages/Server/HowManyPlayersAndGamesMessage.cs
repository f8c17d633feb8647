// [type][players,games as decimal text]
using System;

namespace Server
{
    public class HowManyPlayersAndGamesMessage : BaseMessage
    {
        public readonly int PlayerCount;
        public readonly int GameCount;

        public HowManyPlayersAndGamesMessage(byte[] data) : base(data)
        {
            try
            {
                // E.g. the text "1200,85" gives 1200 players and 85 games; text without a comma
                // throws at parts[1].
                string[] parts = BytesToString(data, 1).Split(',');
                PlayerCount = Int32.Parse(parts[0]);
                GameCount = Int32.Parse(parts[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
