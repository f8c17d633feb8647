/*
 * Reads three night counts, one byte each and sent plus one, in the order heal, attack,
 * investigate; a byte of 1 gives 0 nights and a byte of 4 gives 3. A frame shorter than four bytes
 * fails as a format error.
 */
using System;

namespace Server
{
    // [type][nightsUntilHeal+1][nightsUntilAttack+1][nightsUntilInvestigate+1]
    public class PotionMasterPotionsMessage : BaseMessage
    {
        public readonly int NightsUntilHealAvailable;
        public readonly int NightsUntilAttackAvailable;
        public readonly int NightsUntilInvestigateAvailable;

        public PotionMasterPotionsMessage(byte[] data) : base(data)
        {
            try
            {
                NightsUntilHealAvailable = data[1] - 1;
                NightsUntilAttackAvailable = data[2] - 1;
                NightsUntilInvestigateAvailable = data[3] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
