/*
 * Fills one FactionTargetInfo from four required bytes and up to two optional ones, each sent as
 * value plus one, so bytes 2, 9, 4, 1 give Position 1, Role 8, Target 3, TargetBehavior 0. A
 * six-byte frame sets Info but leaves AdditionalInfo untouched, and a frame of fewer than five
 * bytes fails as a format error.
 */
using System;

namespace Server
{
    // [type][position+1][role+1][target+1][targetBehavior+1]([info+1]([additionalInfo+1])) the last two only when the behavior has them
    public class MafiaTargetingMessage : BaseMessage
    {
        public readonly FactionTargetInfo TargetInfo = new FactionTargetInfo();

        public MafiaTargetingMessage(byte[] data) : base(data)
        {
            try
            {
                TargetInfo.Position = data[1] - 1;
                TargetInfo.Role = data[2] - 1;
                TargetInfo.Target = data[3] - 1;
                TargetInfo.TargetBehavior = data[4] - 1;
                if (data.Length > 5)
                {
                    TargetInfo.Info = data[5] - 1;
                }
                if (data.Length > 6)
                {
                    TargetInfo.AdditionalInfo = data[6] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
