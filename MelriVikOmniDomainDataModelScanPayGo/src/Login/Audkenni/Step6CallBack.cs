namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni
{
    /// <summary>
    /// The user info answer: sub is the person's id, name the person's name.
    /// </summary>
    public class Step6CallBack
    {
        public class Root
        {
            public string sub { get; set; }
            public string name { get; set; }
        }
    }
}
