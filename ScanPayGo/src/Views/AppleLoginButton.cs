/*
 * A Xamarin.Forms button that carries an Apple login service. The service is assigned after
 * construction through SetLoginService and can only be replaced through that method.
 */
using Xamarin.Forms;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login;

namespace ScanPayGo.Views
{
    public class AppleLoginButton : Button
    {
        public IAppleLoginService LoginService { get; private set; }
        public AppleLoginButton()
        { }

        public void SetLoginService(IAppleLoginService loginService)
        {
            LoginService = loginService;
        }
    }

}
