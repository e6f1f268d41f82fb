/*
 * Carries the Audkenni OAuth token answer, its property names matching the JSON fields.
 */
namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni
{
    /// <summary>
    /// The OAuth token answer.
    /// </summary>
    public class Step5CallBack
    {
        public class Root
        {
            public string access_token { get; set; }
            public string id_token { get; set; }
            public string token_type { get; set; }
            /// <summary>
            /// Seconds the token lasts, as in OAuth.
            /// </summary>
            public int expires_in { get; set; }
        }
    }
}
