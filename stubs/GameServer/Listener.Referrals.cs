// Stand-in for the game server's referral codes, kept across connections: the codes handed out to each
// user (twenty characters, the length the client's code field takes), who redeemed each, and whose code
// each user came in with.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class ReferralCode
    {
        public string Code;
        public string Owner;
        public string RedeemedBy;
    }

    public partial class Listener
    {
        public const int ReferralCodeCount = 5;
        private readonly Dictionary<string, ReferralCode> referralCodes_ = new Dictionary<string, ReferralCode>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> referrers_ = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// The user's codes, handed out on the first asking (under FriendsLock).
        public List<ReferralCode> ReferralCodesOf(string username)
        {
            List<ReferralCode> codes = new List<ReferralCode>();
            for (int i = 1; i <= ReferralCodeCount; i++)
            {
                string text = string.Format("RAF-{0:D8}-{1:D7}", AccountId(username), i);
                ReferralCode code;
                if (!referralCodes_.TryGetValue(text, out code))
                {
                    referralCodes_[text] = code = new ReferralCode { Code = text, Owner = username };
                }
                codes.Add(code);
            }
            return codes;
        }

        /// A code handed out, or null (under FriendsLock).
        public ReferralCode FindReferralCode(string text)
        {
            ReferralCode code;
            return referralCodes_.TryGetValue(text, out code) ? code : null;
        }

        /// The name of the user whose code that user came in with, or null (under FriendsLock).
        public string ReferrerOf(string username)
        {
            string referrer;
            return referrers_.TryGetValue(username, out referrer) ? referrer : null;
        }

        /// The user redeems the code: its owner becomes the user's referrer (under FriendsLock).
        public void Redeem(ReferralCode code, string username)
        {
            code.RedeemedBy = username;
            referrers_[username] = code.Owner;
        }
    }
}
