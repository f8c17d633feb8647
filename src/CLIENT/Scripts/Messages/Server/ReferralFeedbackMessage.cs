/*
 * Reads a referral feedback status from the second byte. Depending on that status, it then reads
 * zero, one or two usernames from the text after it.
 */
using System;
using UnityEngine;

namespace Server
{
	public class ReferralFeedbackMessage : BaseMessage 
	{
        public readonly FriendReferralFeedback Feedback;

		public ReferralFeedbackMessage(byte[] data) : base(data) 
		{
            try
            {
                // Converting the byte to a string and parsing it back yields the byte's own
                // numeric value, so byte 3 gives status 3.
                int intStatus = int.Parse(data[1].ToString());

                Feedback = new FriendReferralFeedback(
                    (FriendReferralFeedback.FriendReferralFeedbackStatus)intStatus);

                if (Feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_MISMATCH)
                {
                    // A mismatch carries two comma-separated usernames. With fewer than two
                    // fields, parts[1] is out of range and the code throws.
                    string[] parts = BytesToString(data, 2).Split( new char[] { ',' } );

                    Feedback.ReferrerMismatchUsername1 = parts[0];
                    Feedback.ReferrerMismatchUsername2 = parts[1];
                }
                else if( Feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_SUCCESS)
                {
                    // On success, the whole remaining text is the referrer username. Any other
                    // status reads no text.
                    Feedback.ReferrerUsername = BytesToString(data, 2);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
	}
}
