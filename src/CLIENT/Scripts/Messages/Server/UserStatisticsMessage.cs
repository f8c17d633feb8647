// [type][played,won,lost,drawn,disconnected,friendsReferred] as decimal text
using System;

namespace Server
{
    public class UserStatisticsMessage : BaseMessage
    {
        public readonly UserStatistics Statistics;

        public UserStatisticsMessage(byte[] data) : base(data)
        {
            try
            {
                // Split has no limit here, so parts past the sixth are ignored and fewer than six
                // make an index below throw into the catch.
                string[] parts = BytesToString(data, 1).Split(',');
                // Fields are filled in wire order; "10,4,5,1,0,2" gives 10 played, 4 won, 5 lost,
                // 1 drawn, 0 disconnected and 2 referred.
                Statistics.GamesPlayed = Int32.Parse(parts[0]);
                Statistics.GamesWon = Int32.Parse(parts[1]);
                Statistics.GamesLost = Int32.Parse(parts[2]);
                Statistics.GamesDrawn = Int32.Parse(parts[3]);
                Statistics.GamesDisconnected = Int32.Parse(parts[4]);
                Statistics.FriendsReferred = Int32.Parse(parts[5]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
