// Stand-in for the Rg.Plugins.Popup library: a page shown above the current page, with the animation it appears with.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// Back closes the popup unless the popup says it handled back itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
