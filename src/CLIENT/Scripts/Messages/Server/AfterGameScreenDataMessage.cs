/*
 * Splits the text after the type byte on '*'. The first record holds six game-wide numbers, and
 * each later record describes one player. Every number is parsed as sent, without the 1-greater
 * shift that byte fields use. A short record or a field that is not a number ends in
 * ThrowNetworkMessageFormatException.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][text "gameMode,eloChange,endGameSeconds,gameResult,meritPoints,winningGroup*position,name,accountName,status,role,role...*..."] decimal, values as they are
    public class AfterGameScreenDataMessage : BaseMessage
    {
        public readonly int GameMode;
        public readonly int ELOChange;
        public readonly int EndGameTimeSeconds;
        public readonly EndGameResult GameResult;
        public readonly int MeritPointsAwarded;
        public readonly int WinningGroup;
        public readonly List<EndGamePartyMemberInfo> PlayerList = new List<EndGamePartyMemberInfo>();

        public AfterGameScreenDataMessage(byte[] data) : base(data)
        {
            try
            {
                string[] records = BytesToString(data, 1).Split('*');
                string[] game = records[0].Split(',');
                GameMode = int.Parse(game[0]);
                ELOChange = int.Parse(game[1]);
                EndGameTimeSeconds = int.Parse(game[2]);
                GameResult = (EndGameResult)int.Parse(game[3]);
                MeritPointsAwarded = int.Parse(game[4]);
                WinningGroup = int.Parse(game[5]);
                // Starts at 1 because record 0 is the game record; a message with only that record
                // leaves PlayerList empty.
                for (int i = 1; i < records.Length; ++i)
                {
                    string[] fields = records[i].Split(',');
                    // Position is the first field sent but the third constructor argument; name
                    // and account name come first.
                    var player = new EndGamePartyMemberInfo(fields[1], fields[2], int.Parse(fields[0]), (EndGamePartyMemberStatus)int.Parse(fields[3]));
                    // Fields from index 4 on are role ids, of any count, and a player record with
                    // exactly four fields gets no roles. "3,p1,acc1,1,7,12" gives position 3,
                    // status 1 and roles 7 and 12.
                    for (int j = 4; j < fields.Length; ++j)
                    {
                        player.Roles.Add(int.Parse(fields[j]));
                    }
                    PlayerList.Add(player);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
