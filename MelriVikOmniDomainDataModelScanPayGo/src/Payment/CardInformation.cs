using Newtonsoft.Json;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    /// <summary>
    /// A saved payment card, kept as JSON in secure storage. The token is what pays; the rest is
    /// for showing the card.
    /// </summary>
    public class CardInformation
    {
        public string CardToken { get; set; }

        /// <summary>
        /// E.g. "Visa - 1111" or "411111******1111".
        /// </summary>
        public string MaskedCardNumber { get; set; }

        public string CardIssuer { get; set; }
        public string ExpiryDate { get; set; }

        /// <summary>
        /// The last four digits of the masked number, e.g. "1111".
        /// </summary>
        [JsonIgnore]
        public string CardLastFour
        {
            get
            {
                if (string.IsNullOrEmpty(MaskedCardNumber))
                {
                    return string.Empty;
                }

                var digits = new System.Text.StringBuilder();
                for (int i = MaskedCardNumber.Length - 1; i >= 0 && digits.Length < 4; i--)
                {
                    if (char.IsDigit(MaskedCardNumber[i]))
                    {
                        digits.Insert(0, MaskedCardNumber[i]);
                    }
                }

                return digits.ToString();
            }
        }
    }
}
