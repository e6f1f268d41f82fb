using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpView : Rg.Plugins.Popup.Pages.PopupPage
    {
        private readonly Action onButtonClicked;

        /// <summary>
        /// Shows a message with one button; the button closes the popup, then runs onButtonClicked
        /// when one is given.
        /// </summary>
        public PopUpView(string message, string buttonText, Action onButtonClicked = null)
        {
            InitializeComponent();
            MessageLabel.Text = message;
            OkButton.Text = buttonText;
            this.onButtonClicked = onButtonClicked;
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
            onButtonClicked?.Invoke();
        }
    }
}
