// [type][messageId+1] then by id: 5,8,9,36 [text]; 6,7 [username]; 10 [username,accountId,townPoints,elo,suspensions,userLevel,steamId]; 13,24,28-30 [bool 1 false, 2 true]; others nothing
using System;

namespace Server
{
    public class ModeratorMessage : BaseMessage
    {
        public readonly ModeratorMessageInfo MessageInfo = new ModeratorMessageInfo();

        public ModeratorMessage(byte[] data) : base(data)
        {
            try
            {
                // The id is sent plus one, so byte 11 selects case 10 below.
                MessageInfo.MessageId = data[1] - 1;
                // Ids without a case keep only MessageId, and the other MessageInfo fields stay as
                // ModeratorMessageInfo sets them.
                switch (MessageInfo.MessageId)
                {
                    case 5: case 8: case 9: case 36:
                        MessageInfo.Message = BytesToString(data, 2);
                        break;
                    case 6: case 7:
                        MessageInfo.Username = BytesToString(data, 2);
                        break;
                    case 10:
                        // Needs at least seven comma-separated fields, so 'bob,12,300,1500,0,2,77'
                        // gives Username bob, AccountId 12 and SteamId 77; fewer fields or a
                        // non-number throw.
                        string[] parts = BytesToString(data, 2).Split(',');
                        MessageInfo.Username = parts[0];
                        MessageInfo.AccountId = Int32.Parse(parts[1]);
                        MessageInfo.TownPoints = Int32.Parse(parts[2]);
                        MessageInfo.ELO = Int32.Parse(parts[3]);
                        MessageInfo.Suspensions = Int32.Parse(parts[4]);
                        MessageInfo.UserLevel = Int32.Parse(parts[5]);
                        MessageInfo.SteamId = Int32.Parse(parts[6]);
                        break;
                    case 13:
                        // Each boolean case reads the single byte at index 2 through GetBoolValue
                        // and ignores anything after it.
                        MessageInfo.IsDeveloperModeOnly = GetBoolValue(data[2]);
                        break;
                    case 24:
                        MessageInfo.IsSuccess = GetBoolValue(data[2]);
                        break;
                    case 28: case 29: case 30:
                        MessageInfo.IsOn = GetBoolValue(data[2]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Every failure in the switch, Int32.Parse errors and short frames alike, reaches
                // this one handler.
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
