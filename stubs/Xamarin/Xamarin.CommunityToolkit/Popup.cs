// Stand-in for the Xamarin.CommunityToolkit library: the popup, shown here as a view over the page while it is visible.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Popup : ContentView
    {
        public static readonly BindableProperty IsLightDismissEnabledProperty = BindableProperty.Create(nameof(IsLightDismissEnabled), typeof(bool), typeof(Popup), true);

        public bool IsLightDismissEnabled
        {
            get => (bool)GetValue(IsLightDismissEnabledProperty);
            set => SetValue(IsLightDismissEnabledProperty, value);
        }
    }
}
