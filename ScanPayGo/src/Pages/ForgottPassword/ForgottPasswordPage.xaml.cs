using System;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ForgottPassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgottPasswordPage : ContentPage
    {
        public ForgottPasswordPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once the code is sent, the reset page takes this page's place, so that a finished reset
        /// goes back to the page that asked for it.
        /// </summary>
        async void SendCodeClicked(object sender, EventArgs e)
        {
            if (await ((ForgottPasswordModel)BindingContext).SendCode())
            {
                Navigation.InsertPageBefore(PageGenerator.GetPage(PageType.ResetPassword), this);
                await Navigation.PopAsync();
            }
        }
    }
}
