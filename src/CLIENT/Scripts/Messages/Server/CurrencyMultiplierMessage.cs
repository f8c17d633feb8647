// [type][townPoints,meritPoints] as invariant-culture decimals (e.g. 1.5)
using System;
using System.Globalization;

namespace Server
{
    public class CurrencyMultiplierMessage : BaseMessage
    {
        public readonly float TownPoints;
        public readonly float MeritPoints;

        public CurrencyMultiplierMessage(byte[] data) : base(data)
        {
            try
            {
                // The split on ',' depends on invariant-culture decimals never containing a comma;
                // any third part is ignored.
                string[] parts = BytesToString(data, 1).Split(',');
                // Invariant culture reads '.' as the decimal point whatever the device locale, so
                // "1.5" gives 1.5 on every machine.
                TownPoints = Single.Parse(parts[0], CultureInfo.InvariantCulture);
                MeritPoints = Single.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
