using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login
{
    /// <summary>
    /// Google sign-in, given by the platform. Login starts it; one of the two events reports how
    /// it ended.
    /// </summary>
    public interface IGoogleLoginService
    {
        void Login();

        event EventHandler<GoogleLoginEventArgs> OnLoginSuccess;
        event EventHandler<string> OnLoginFailure;
    }

    public class GoogleLoginEventArgs : EventArgs
    {
        /// <summary>
        /// The Google account id.
        /// </summary>
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
