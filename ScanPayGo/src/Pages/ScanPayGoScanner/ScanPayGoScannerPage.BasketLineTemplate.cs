/*
 * Builds, in code, the row template for basket lines on the scanner page. Each row is a swipe
 * view: swiping reveals a delete item on the right, and under it sits a four-column grid holding a
 * quantity badge, a round product image, a block of text and the line amount. Styles, colours and
 * converters are fetched by key through GetResource. That method looks in the page's own resources
 * first and then in the application's. The bound object of each row is the basket line itself, so
 * every binding path below is a property of that line.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using ScanPayGo.Strings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ScanPayGoScanner
{
    public partial class ScanPayGoScannerPage : ContentPage
    {
        /// <summary>
        /// GetResource is called inside the factory lambda, so keys are resolved each time a row is
        /// built, not when this method runs. A missing key therefore fails only when the first row
        /// appears.
        /// </summary>
        private DataTemplate CreateCartItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var deleteIcon = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    MinimumWidthRequest = 30,
                    MinimumHeightRequest = 30,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ScanPayGo.Resources.delete.svg")
                };
                // EnableSolidColor paints the whole SVG in the one tint colour, so the icon shows
                // in the WhiteColorHex colour over the NegativeColor panel below.
                deleteIcon.Transformations.Add(new TintTransformation
                {
                    HexColor = (string)GetResource("WhiteColorHex"),
                    EnableSolidColor = true
                });

                // The height of 60 matches the grid's minimum row height, so the revealed delete
                // panel is as tall as the row.
                var deleteLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 60,
                    Spacing = 0,
                    WidthRequest = 90,
                    BackgroundColor = (Color)GetResource("NegativeColor")
                };
                deleteLayout.Children.Add(deleteIcon);

                var deleteItem = new SwipeItemView { Content = deleteLayout };
                // The "." binding passes the whole basket line as CommandParameter, so the handler
                // can tell which line was swiped.
                deleteItem.Invoked += SwipeItemView_Delete;
                deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

                // In Reveal mode the delete panel stays open after the swipe and must be tapped. A
                // swipe alone does not delete.
                var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
                swipeItems.Add(deleteItem);

                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    MinimumHeightRequest = 60,
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Column widths: 48 for the quantity badge, then 60 for the image (a 48 image plus
                // a 12 left margin), then the remaining width for the text block, then the amount
                // sized to its content.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var itemImage = new CachedImage
                {
                    HeightRequest = 48,
                    WidthRequest = 48
                };
                itemImage.SetBinding(CachedImage.SourceProperty, new Binding("Image.StreamURL"));

                // A corner radius of 24 is half the 48 image size, which clips the picture to a
                // circle.
                var imageView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(12, 6, 0, 6),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = new CornerRadius(24),
                    Content = itemImage
                };
                // The image sits in column 1 and the quantity badge in column 0, so the badge
                // comes first even though the image is declared first.
                Grid.SetColumn(imageView, 1);
                Grid.SetRow(imageView, 0);
                grid.Children.Add(imageView);

                var qtyLabel = new Label
                {
                    Style = (Style)GetResource("Body2Style"),
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                qtyLabel.SetBinding(Label.TextProperty, new Binding("DisplayQty", converter: (IValueConverter)GetResource("DecimalToStringConverter")));

                var qtyFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(12, 0, 0, 0),
                    Padding = new Thickness(6),
                    CornerRadius = 6,
                    HasShadow = false,
                    BackgroundColor = (Color)GetResource("SecondaryColor"),
                    Content = qtyLabel
                };
                Grid.SetColumn(qtyFrame, 0);
                Grid.SetRow(qtyFrame, 0);
                grid.Children.Add(qtyFrame);

                var infoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(6)
                };
                Grid.SetColumn(infoLayout, 2);
                Grid.SetRow(infoLayout, 0);

                var descriptionLabel = new Label { Style = (Style)GetResource("Body1Style") };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ItemDescription"));
                infoLayout.Children.Add(descriptionLabel);

                var variantLabel = new Label { Style = (Style)GetResource("CaptionStyle") };
                variantLabel.SetBinding(Label.TextProperty, new Binding("VariantDescription"));
                // The variant caption is hidden unless the line reports ItemHasVariant.
                variantLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemHasVariant"));
                infoLayout.Children.Add(variantLabel);

                var weightLabel = new Label
                {
                    Style = (Style)GetResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                // Binding to "." hands the whole line to the converter, so the weight text can
                // draw on several of its fields.
                weightLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetResource("OneListItemWeightConverter")));
                // The weight and unit captions toggle on the same Immutable flag, one directly and
                // the other through BoolToInvisibilityConverter. When Immutable is true the weight
                // shows and the unit hides; when it is false the reverse holds.
                weightLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Immutable"));
                infoLayout.Children.Add(weightLabel);

                var unitLabel = new Label
                {
                    Style = (Style)GetResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                unitLabel.SetBinding(Label.TextProperty, new Binding("UnitOfMeasureId"));
                unitLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Immutable", converter: (IValueConverter)GetResource("BoolToInvisibilityConverter")));
                infoLayout.Children.Add(unitLabel);

                var discountLabel = new Label
                {
                    Style = (Style)GetResource("CaptionStyle"),
                    TextColor = (Color)GetResource("PositiveColor")
                };
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemHasDiscount"));
                // The currency converter runs first, and its output is then placed into the
                // App_Discount format string.
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)GetResource("CurrencyConverter"), stringFormat: AppResources.App_Discount));
                infoLayout.Children.Add(discountLabel);

                // The text block is added after its five labels are filled; the grid column was
                // set earlier.
                grid.Children.Add(infoLayout);

                var amountLabel = new Label
                {
                    Style = (Style)GetResource("Body1Style"),
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(amountLabel, 3);
                Grid.SetRow(amountLabel, 0);
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)GetResource("CurrencyConverter")));
                grid.Children.Add(amountLabel);

                // Placing the items on RightItems means a leftward swipe reveals them at the row's
                // right edge.
                return new SwipeView
                {
                    RightItems = swipeItems,
                    Content = grid
                };
            });
        }

        /// <summary>
        /// Looks up the page's Resources when present and returns a match from there. Otherwise it
        /// uses the Application.Current.Resources indexer, which throws if the key is absent there
        /// too. Callers cast the result to Style, Color, string or IValueConverter, so a value of
        /// the wrong type fails at the cast.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
