// [type][username,accountId*...]
using System;
using System.Collections.Generic;

namespace Server
{
    public class FriendRequestNotificationMessage : BaseMessage
    {
        public readonly List<FriendRequest> notifications = new List<FriendRequest>();

        public FriendRequestNotificationMessage(byte[] data) : base(data)
        {
            try
            {
                // Only the type byte means no requests, which avoids parsing one empty record.
                if (data.Length > 1)
                {
                    foreach (string record in BytesToString(data, 1).Split('*'))
                    {
                        // Each '*'-separated record needs a name and an account id; a record
                        // missing its comma or with a non-numeric id fails the whole message.
                        string[] parts = record.Split(',');
                        notifications.Add(new FriendRequest(parts[0], Int32.Parse(parts[1])));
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
