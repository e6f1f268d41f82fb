/*
 * Maps a currency code string, in any letter case, to the CurrencyCode enum, giving UNKNOWN when
 * it cannot be mapped.
 */
using LSPay.Domain;
using System;

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Payment
{
    public class CurrencyService
    {
        public CurrencyCode GetCurrencyCode(string codeAsString)
        {
            // IsDefined rejects a numeric string that TryParse accepts but that matches no member;
            // a null argument throws on ToUpperInvariant before either check.
            if(Enum.TryParse(codeAsString.ToUpperInvariant(), out CurrencyCode code) && Enum.IsDefined(typeof(CurrencyCode), code))
	        {
                return code;
            }
            else
	        {
                return CurrencyCode.UNKNOWN;
	        }          
        }
    }
}
