/*
 * Parses a party invite update from star-separated text into a username and an invite status.
 */
using System;
using UnityEngine;

namespace Server
{
    public class PendingPartyInviteStatusMessage : BaseMessage
    {
        public readonly PartyMemberInviteStatus Status;
        public readonly string Username;

        public PendingPartyInviteStatusMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = this.BytesToString(data, 1).Split(new char[] {'*'});

                Username = parts[0];
                // The status is the character code of the second field's first character, cast to
                // the enum; a missing or empty second field leaves Status at its default zero.
                if (parts.Length > 1 && parts[1].Length > 0) Status = (PartyMemberInviteStatus)parts[1][0];
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
