using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.POSEntries;
using ScanPayGo.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.History
{
    public partial class SalesEntryPage : ContentPage
    {
        /// <summary>
        /// Builds the row template for the shopping-list picker; the factory runs once per row, so every row
        /// gets its own grid, tap recognizer and label.
        /// </summary>
        private DataTemplate CreateShoppingListTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.NativeAnimationProperty, true);
                grid.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.PressedBackgroundColorProperty, (Color)LookupResource("ClickEffectColor"));

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Each row's tap carries that list's Id as its command parameter, which
                // ListTapped uses to add the checked lines to that list.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                tap.Tapped += ListTapped;
                grid.GestureRecognizers.Add(tap);

                var description = new Label
                {
                    Style = (Style)LookupResource("Body1Style"),
                    Margin = new Thickness(12),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                description.SetBinding(Label.TextProperty, "Description");
                grid.Children.Add(description);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources win over application resources; a key found in neither makes the indexer
        /// throw, so style keys must exist at one level.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
