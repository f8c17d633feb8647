/*
 * Parses cauldron status from the UTF-8 text after the type byte, where '*' separates records and
 * ',' separates fields. Record 0 holds five status fields, record 1 the available potion ids, and
 * each further record one award of three integers that becomes a ProductItem. Any missing or
 * non-numeric field throws, and the constructor reports it as a NetworkMessageParseException.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][text "cauldronType,progress,progressTarget,isCompleted 0|1,cooldownSeconds*potionId,potionId...*itemType,itemId,quantity*..."] decimal; one record per award
    public class CauldronStatusMessage : BaseMessage
    {
        public readonly int CauldronType;
        public readonly int Progress;
        public readonly int ProgressTarget;
        public readonly bool IsCompleted;
        public readonly int CooldownSeconds;
        public readonly List<int> AvailablePotions = new List<int>();
        public readonly List<ProductItem> Awards = new List<ProductItem>();

        public CauldronStatusMessage(byte[] data) : base(data)
        {
            try
            {
                string[] records = BytesToString(data, 1).Split('*');
                string[] status = records[0].Split(',');
                CauldronType = int.Parse(status[0]);
                Progress = int.Parse(status[1]);
                ProgressTarget = int.Parse(status[2]);
                // Only the exact text "1" sets IsCompleted; "0" or any other text means false.
                IsCompleted = status[3] == "1";
                CooldownSeconds = int.Parse(status[4]);
                // An empty potion record gives an empty list instead of failing on int.Parse(""),
                // but the record must still be present, so text without any '*' throws.
                if (records[1].Length > 0)
                {
                    foreach (string potion in records[1].Split(','))
                    {
                        AvailablePotions.Add(int.Parse(potion));
                    }
                }
                // Awards start at record 2; e.g. "3,5,10,0,60*7,9*1,20,2" gives potions 7 and 9
                // and one award built from 1, 20 and 2.
                for (int i = 2; i < records.Length; ++i)
                {
                    string[] award = records[i].Split(',');
                    Awards.Add(new ProductItem(int.Parse(award[0]), int.Parse(award[1]), int.Parse(award[2])));
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
