using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Login
{
    /// <summary>
    /// Sign in with Apple, given by the platform. Login starts it; one of the two events reports
    /// how it ended.
    /// </summary>
    public interface IAppleLoginService
    {
        void Login();

        event EventHandler<AppleLoginEventArgs> OnLoginSuccess;
        event EventHandler<string> OnLoginFailure;
    }

    public class AppleLoginEventArgs : EventArgs
    {
        /// <summary>
        /// The Apple user id.
        /// </summary>
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
