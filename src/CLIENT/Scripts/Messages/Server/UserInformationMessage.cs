// [type][accountId,townPoints,meritPoints,username]
using System;

namespace Server
{
    public class UserInformationMessage : BaseMessage
    {
        public readonly string Username;
        public readonly int AccountId;
        public readonly int TownPoints;
        public readonly int MeritPoints;

        public UserInformationMessage(byte[] data) : base(data)
        {
            try
            {
                // The limit of four parts keeps any commas in the username: "7,120,30,a,b" gives
                // id 7, 120 town points, 30 merit points and username "a,b".
                string[] parts = BytesToString(data, 1).Split(new char[] { ',' }, 4);
                // Fewer than four parts, or a number part that is not a valid Int32, throws into
                // the catch.
                AccountId = Int32.Parse(parts[0]);
                TownPoints = Int32.Parse(parts[1]);
                MeritPoints = Int32.Parse(parts[2]);
                Username = parts[3];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
