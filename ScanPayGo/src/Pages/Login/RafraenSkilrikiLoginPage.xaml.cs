using ScanPayGo.Pages.Offers;
using ScanPayGo.Strings;
using ScanPayGo.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RafraenSkilrikiLoginPage : ContentPage
    {
        public RafraenSkilrikiLoginPage()
        {
            // Creates the RafraenSkilrikiLoginModel declared in the XAML as BindingContext.
            InitializeComponent();
        }

        /// <summary>
        /// Assumes the BindingContext is still the RafraenSkilrikiLoginModel created in the XAML;
        /// replacing it with another type makes this cast throw.
        /// </summary>
        private void LoginButton(object sender, EventArgs e)
        {
            ((RafraenSkilrikiLoginModel)this.BindingContext).AudkenniStep1();
        }
    }
}
