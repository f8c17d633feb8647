// [type][username,accountId,status,ownsCoven(0|1)] as one FriendListMessage record
using System;

namespace Server
{
    public class AddFriendMessage : BaseMessage
    {
        public readonly Friend Friend;

        public AddFriendMessage(byte[] data) : base(data)
        {
            try
            {
                // Reads the text after the type byte with FriendListMessage.ParseFriend, so a
                // single added friend is read the same way as a friend list record.
                Friend = FriendListMessage.ParseFriend(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
