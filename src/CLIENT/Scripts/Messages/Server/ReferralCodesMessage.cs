/*
 * Parses star-separated referral records into FriendReferral objects. Each record is a
 * comma-separated code, a one-character status and an optional third value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class ReferralCodesMessage : BaseMessage
    {
        public readonly List<FriendReferral> referralCodesList = new List<FriendReferral>();

        public ReferralCodesMessage(byte[] data) : base(data) {
            try
            {
                // A payload of only the first byte leaves the list empty instead of trying to
                // parse empty text.
                if (data.Length > 1)
                {
                    string[] parts = BytesToString(data, 1).Split(new char[] { '*' });
                    foreach (string part in parts)
                    {
                        string[] code = part.Split(new char[] { ',' });

                        // Convert.ToChar throws unless the field is exactly one character long.
                        // The enum value is that character's code, so "A" gives 65.
                        int intStatus = Convert.ToInt32(Convert.ToChar(code[1]));

                        // When the record has no third field, an empty string is passed in its
                        // place.
                        FriendReferral referral = new FriendReferral(
                            code[0], 
                            (FriendReferralStatus)intStatus, 
                            code.Length > 2 ? code[2] : "");

                        referralCodesList.Add(referral);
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
