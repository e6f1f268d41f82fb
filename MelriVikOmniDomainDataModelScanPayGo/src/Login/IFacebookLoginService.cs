using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login
{
    /// <summary>
    /// Facebook sign-in, given by the platform. Login starts it; one of the two events reports how
    /// it ended.
    /// </summary>
    public interface IFacebookLoginService
    {
        void Login();

        event EventHandler<FacebookLoginEventArgs> OnLoginSuccess;
        event EventHandler<string> OnLoginFailure;
    }

    public class FacebookLoginEventArgs : EventArgs
    {
        /// <summary>
        /// The Facebook user id.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
