// Stand-in for the LSPay client library: the currencies a card payment can be made in, by ISO 4217 code.
namespace LSPay.Domain
{
    /// <summary>
    /// Each currency carries its ISO 4217 number. UNKNOWN and Unknown name the same value.
    /// </summary>
    public enum CurrencyCode
    {
        Unknown = 0,
        UNKNOWN = Unknown,
        DKK = 208,
        ISK = 352,
        NOK = 578,
        SEK = 752,
        GBP = 826,
        USD = 840,
        EUR = 978
    }
}
