/*
 * Parses a five-field comma-separated offer: promotion id, instance id, discount, duration in
 * seconds and product id, in that order.
 */
using System;
using UnityEngine;
using System.Globalization;

namespace Server
{
    public class PresentPromotionMessage : BaseMessage
    {
        public readonly int PromotionId;
        public readonly int PromotionInstanceId;
        public readonly float Discount;
        public readonly int DurationSeconds;
        public readonly string ProductId;

        public PresentPromotionMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = BytesToString(data, 1).Split(new char[] { ',' });

                PromotionId = Int32.Parse(parts[0]);
                PromotionInstanceId = Int32.Parse(parts[1]);
                // Invariant culture keeps the dot as the decimal separator, so "0.25" parses the
                // same whatever the device locale is.
                Discount = Single.Parse(parts[2], CultureInfo.InvariantCulture.NumberFormat);
                DurationSeconds = Int32.Parse(parts[3]);
                // Fields after the fifth are ignored, and fewer than five fields throw on the
                // missing index.
                ProductId = parts[4];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
