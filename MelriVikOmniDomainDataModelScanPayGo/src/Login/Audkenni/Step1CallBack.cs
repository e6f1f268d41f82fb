using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni
{
    /// <summary>
    /// The first answer of the Audkenni authentication tree: callbacks whose inputs the app fills
    /// in (client id, phone number, message ...) and posts back unchanged otherwise, so every
    /// field of the answer is kept.
    /// </summary>
    public class Step1CallBack
    {
        public class Root
        {
            public string authId { get; set; }
            public List<Callback> callbacks { get; set; }
        }

        public class Callback
        {
            public string type { get; set; }
            public List<CallbackOutput> output { get; set; }
            public List<CallbackInput> input { get; set; }
            public int _id { get; set; }
        }

        public class CallbackOutput
        {
            public string name { get; set; }
            public object value { get; set; }
        }

        public class CallbackInput
        {
            public string name { get; set; }

            /// <summary>
            /// Text, or a number for choice callbacks.
            /// </summary>
            public object value { get; set; }
        }
    }
}
