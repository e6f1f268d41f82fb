// Stand-in for the maker's client framework: a currency and how its amounts are written.
using System;
using System.Globalization;

namespace MelriVik.Omni.Domain.DataModel.Base.Setup
{
    public class Currency
    {
        /// <summary>
        /// ISO 4217 code, e.g. "ISK" or "USD".
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Written before the number, e.g. "$".
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Written after the number, e.g. " kr.".
        /// </summary>
        public string Postfix { get; set; }

        public int DecimalPlaces { get; set; } = 2;

        /// <summary>
        /// Rounds to the currency's decimal places and groups thousands by the current culture,
        /// e.g. 1234.5 with prefix "$" gives "$1,234.50" in en-US; with no decimals and postfix
        /// " kr." it gives "1,235 kr.".
        /// </summary>
        public string FormatDecimal(decimal amount)
        {
            int decimals = Math.Max(0, DecimalPlaces);
            decimal rounded = Math.Round(amount, decimals, MidpointRounding.AwayFromZero);
            return (Prefix ?? string.Empty)
                + rounded.ToString("N" + decimals, CultureInfo.CurrentCulture)
                + (Postfix ?? string.Empty);
        }
    }
}
