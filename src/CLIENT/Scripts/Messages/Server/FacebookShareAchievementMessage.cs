/*
 * Parses the whole UTF-8 text after the type byte as one integer; empty or non-numeric text raises
 * a NetworkMessageParseException.
 */
using System;

namespace Server
{
    // [type][achievementId in decimal text]
    public class FacebookShareAchievementMessage : BaseMessage
    {
        public readonly int AchievementId;

        public FacebookShareAchievementMessage(byte[] data) : base(data)
        {
            try
            {
                AchievementId = int.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
