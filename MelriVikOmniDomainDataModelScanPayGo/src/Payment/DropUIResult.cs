namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    /// <summary>
    /// What the Braintree drop-in returns: a one-time nonce to pay with and the card type.
    /// </summary>
    public class DropUIResult
    {
        public string Nonce { get; set; }
        public string Type { get; set; }
    }
}
