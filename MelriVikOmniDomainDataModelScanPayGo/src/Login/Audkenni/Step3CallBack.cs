namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni
{
    /// <summary>
    /// The answer once the user has confirmed: the session token (empty while still waiting).
    /// </summary>
    public class Step3CallBack
    {
        public class Root
        {
            public string tokenId { get; set; }
            public string successUrl { get; set; }
            public string realm { get; set; }
        }
    }
}
