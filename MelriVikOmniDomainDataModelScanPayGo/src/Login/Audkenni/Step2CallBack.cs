using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni
{
    /// <summary>
    /// The answer after the phone number was sent: the next callbacks, which are posted back
    /// while the user confirms on the phone.
    /// </summary>
    public class Step2CallBack
    {
        public class Root
        {
            public string authId { get; set; }
            public List<Step1CallBack.Callback> callbacks { get; set; }
        }
    }
}
