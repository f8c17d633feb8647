/*
 * Splits the text after the type byte on commas into three integers, in order: item id, quantity
 * consumed and quantity remaining. "12,1,4" gives 12, 1 and 4. Fewer than three parts, or text
 * that is not a number, ends in ThrowNetworkMessageFormatException.
 */
using System;

namespace Server
{
    // [type][text "accountItemId,quantityConsumed,quantityRemaining"]
    public class AccountItemConsumedMessage : BaseMessage
    {
        public readonly int AccountItemId;
        public readonly int QuantityConsumed;
        public readonly int QuantityRemaining;

        public AccountItemConsumedMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = BytesToString(data, 1).Split(',');
                AccountItemId = int.Parse(parts[0]);
                QuantityConsumed = int.Parse(parts[1]);
                QuantityRemaining = int.Parse(parts[2]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
