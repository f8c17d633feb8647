// [type][achievementId,...] as decimal text
using System;
using System.Collections.Generic;

namespace Server
{
    public class EarnedAchievementsMessage : BaseMessage
    {
        public readonly List<int> achievements = new List<int>();

        public EarnedAchievementsMessage(byte[] data) : base(data)
        {
            try
            {
                // A message made of the type byte alone gives an empty list; otherwise splitting
                // the empty text would yield one empty id that int.Parse rejects.
                if (data.Length > 1)
                {
                    foreach (string id in BytesToString(data, 1).Split(','))
                    {
                        // Ids are kept in the order they arrive, and duplicates are not removed.
                        achievements.Add(Int32.Parse(id));
                    }
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
