/*
 * Builds in code the list row for one sales entry. Every binding resolves against the row's
 * binding context, and every style, colour and converter comes from FindResource, which looks in
 * the page's resources first and then the application's. The grid has four columns: a checkbox, a
 * 48-unit image, a stack of detail labels and the amount. A tap on the row goes to ItemTapped with
 * the entry's Id as the parameter.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ScanPayGo.Converters;
using ScanPayGo.Strings;

namespace ScanPayGo.Pages.History
{
    public partial class SalesEntryPage : ContentPage
    {
        /// <summary>
        /// Returns the page-level value when one exists, so a page resource overrides an
        /// application resource with the same key; returns null when neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private ViewCell CreateSalesEntryCell()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                BackgroundColor = Color.White
            };
            // The cast to Color throws NullReferenceException if FindResource returns null, so the
            // ClickEffectColor key must resolve to a Color.
            grid.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.PressedBackgroundColorProperty, (Color)FindResource("ClickEffectColor"));
            grid.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.NativeAnimationProperty, true);
            // Columns: Auto for the checkbox, fixed 48 for the image, Star so the details take the
            // leftover width, and Auto for the amount.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The Tapped event delivers CommandParameter in TappedEventArgs.Parameter, so
            // ItemTapped receives the bound Id rather than the whole item.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
            tap.Tapped += ItemTapped;
            grid.GestureRecognizers.Add(tap);

            var checkBox = new CheckBox
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(checkBox, 0);
            // IsCheckedProperty binds two-way by default, so ticking the box writes back to the
            // item's IsChecked.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));

            // CheckBox moves between the "Normal" and "IsChecked" states of the "CommonStates"
            // group, so these names must match exactly for the colour swap to happen.
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = FindResource("CheckBoxUnCheckedColor") });
            var checkedState = new VisualState { Name = "IsChecked" };
            checkedState.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = FindResource("CheckBoxCheckedColor") });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(checkedState);
            VisualStateManager.GetVisualStateGroups(checkBox).Add(commonStates);
            grid.Children.Add(checkBox);

            var image = new CachedImage
            {
                Margin = new Thickness(4)
            };
            Grid.SetColumn(image, 1);
            // The converter turns the nested Image.Id into the image source. If Image is null, the
            // path yields no value and the converter is not consulted.
            image.SetBinding(CachedImage.SourceProperty,
                new Binding("Image.Id", converter: (IValueConverter)FindResource("IdToUrlConverter")));
            // The transformation crops the loaded bitmap to a circle before it is displayed.
            image.Transformations.Add(new CircleTransformation());
            grid.Children.Add(image);

            var details = new StackLayout
            {
                Margin = new Thickness(6),
                Spacing = 0
            };
            Grid.SetColumn(details, 2);

            var descriptionLabel = new Label
            {
                Style = (Style)FindResource("Subtitle1Style"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("ItemDescription"));
            details.Children.Add(descriptionLabel);

            var variantLabel = new Label
            {
                Style = (Style)FindResource("CaptionStyle"),
                Margin = new Thickness(0, 0, 0, 6),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            variantLabel.SetBinding(Label.TextProperty, new Binding("VariantDescription"));
            // The variant line is shown or hidden by passing the same string through the
            // visibility converter.
            variantLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("VariantDescription", converter: (IValueConverter)FindResource("StringToVisibilityConverter")));
            details.Children.Add(variantLabel);

            var discountLabel = new Label
            {
                Style = (Style)FindResource("CaptionStyle")
            };
            discountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemHasDiscount"));
            // The converter runs first and its text is then placed into the App_Discount format
            // string. For example, the currency text for DiscountAmount fills the format's
            // placeholder.
            discountLabel.SetBinding(Label.TextProperty,
                new Binding("DiscountAmount",
                    converter: (IValueConverter)FindResource("CurrencyConverter"),
                    stringFormat: AppResources.App_Discount));
            discountLabel.TextColor = (Color)FindResource("PositiveColor");
            details.Children.Add(discountLabel);

            var quantityLabel = new Label
            {
                Style = (Style)FindResource("CaptionStyle"),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // The "." path passes the whole entry to the converter, so the quantity text can be
            // built from several of its fields.
            quantityLabel.SetBinding(Label.TextProperty,
                new Binding(".", converter: (IValueConverter)FindResource("SalesEntryLineQunatityConverter")));
            details.Children.Add(quantityLabel);

            grid.Children.Add(details);

            // EndAndExpand, together with the Auto column, keeps the amount right-aligned. NoWrap
            // keeps it on a single line.
            var amountLabel = new Label
            {
                Style = (Style)FindResource("Subtitle1Style"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4, 8, 8, 8),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(amountLabel, 3);
            amountLabel.SetBinding(Label.TextProperty,
                new Binding("Amount", converter: (IValueConverter)FindResource("CurrencyConverter")));
            grid.Children.Add(amountLabel);

            // The grid, with its gesture, is the cell's whole view.
            return new ViewCell { View = grid };
        }
	}
}
