/*
 * Reads pairs of bytes after the type byte, position then status, each sent 1 greater, into a
 * dictionary keyed by position. [type][3][2] maps position 2 to status 1.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type]([position+1][status+1])... one pair per player whose status changed
    public class AfterGameScreenUserInfoMessage : BaseMessage
    {
        public readonly Dictionary<int, EndGamePartyMemberStatus> UserState = new Dictionary<int, EndGamePartyMemberStatus>();

        public AfterGameScreenUserInfoMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; i += 2)
                {
                    // An odd byte count overruns data[i + 1], and a repeated position makes Add
                    // throw; both end in ThrowNetworkMessageFormatException.
                    UserState.Add(data[i] - 1, (EndGamePartyMemberStatus)(data[i + 1] - 1));
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
