/*
 * Reads six account flags from the bytes after the type byte, in a fixed order, each through
 * GetBoolValue (1 = false, 2 = true). They go into a UserAccountFlags object that already exists
 * when the field is declared. A message shorter than seven bytes fails at its first missing index
 * and goes to ThrowNetworkMessageFormatException.
 */
using System;

namespace Server
{
    // [type][ownsWebPremium 1|2][ownsCoven 1|2][ownsSteam 1|2][ownsMobilePremium 1|2][isRestricted 1|2][isTrial 1|2]
    public class AccountFlagsMessage : BaseMessage
    {
        public readonly UserAccountFlags flags = new UserAccountFlags();

        public AccountFlagsMessage(byte[] data) : base(data)
        {
            try
            {
                flags.OwnsWebPremium = GetBoolValue(data[1]);
                flags.OwnsCoven = GetBoolValue(data[2]);
                flags.OwnsSteam = GetBoolValue(data[3]);
                flags.OwnsMobilePremium = GetBoolValue(data[4]);
                flags.IsRestricted = GetBoolValue(data[5]);
                flags.IsTrial = GetBoolValue(data[6]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
