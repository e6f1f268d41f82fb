using System.Text.RegularExpressions;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    /// <summary>
    /// Tells the card brand from a card number given as digits only.
    /// </summary>
    public static class BaseCardValidator
    {
        /// <summary>
        /// Visa: starts with 4; 13, 16 or 19 digits.
        /// </summary>
        public static readonly Regex visaRegex = new Regex(@"^4[0-9]{12}(?:[0-9]{3}){0,2}$");

        /// <summary>
        /// American Express: starts with 34 or 37; 15 digits.
        /// </summary>
        public static readonly Regex amexRegex = new Regex(@"^3[47][0-9]{13}$");

        /// <summary>
        /// Mastercard: starts with 51-55 or 2221-2720; 16 digits.
        /// </summary>
        public static readonly Regex masterRegex = new Regex(@"^(?:5[1-5][0-9]{2}|222[1-9]|22[3-9][0-9]|2[3-6][0-9]{2}|27[01][0-9]|2720)[0-9]{12}$");

        /// <summary>
        /// Diners Club: starts with 300-305, 36 or 38; 14 digits.
        /// </summary>
        public static readonly Regex dinnersRegex = new Regex(@"^3(?:0[0-5]|[68][0-9])[0-9]{11}$");

        /// <summary>
        /// Discover: starts with 6011 or 65; 16 digits.
        /// </summary>
        public static readonly Regex discoverRegex = new Regex(@"^6(?:011|5[0-9]{2})[0-9]{12}$");

        /// <summary>
        /// JCB: starts with 2131 or 1800 (15 digits) or 35 (16 digits).
        /// </summary>
        public static readonly Regex jcbRegex = new Regex(@"^(?:2131|1800|35[0-9]{3})[0-9]{11}$");
    }
}
