// [type][username,accountId,status,ownsCoven(0|1)*...] status: ActivityStatus as decimal; nothing after the type for no friends
using System;
using System.Collections.Generic;

namespace Server
{
    public class FriendListMessage : BaseMessage
    {
        public readonly List<Friend> friends = new List<Friend>();

        public FriendListMessage(byte[] data) : base(data)
        {
            try
            {
                // A message made of the type byte alone means no friends; this check keeps one
                // empty record from reaching ParseFriend.
                if (data.Length > 1)
                {
                    // One bad record fails the whole message, so callers never receive a partly
                    // filled list.
                    foreach (string record in BytesToString(data, 1).Split('*'))
                    {
                        friends.Add(ParseFriend(record));
                    }
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }

        /// One friend: username,accountId,status,ownsCoven(0|1).
        public static Friend ParseFriend(string record)
        {
            string[] parts = record.Split(',');
            // Fields after the fourth are ignored, and only the text "1" sets the last flag.
            return new Friend(parts[0], Int32.Parse(parts[1]), (ActivityStatus)Int32.Parse(parts[2]), parts[3] == "1");
        }
    }
}
