using Xamarin.Forms;
using FFImageLoading.Forms;
using ScanPayGo.Strings;

namespace ScanPayGo.Pages.Payment
{
    public partial class PaymentPage
    {
        private sealed partial class BasketItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    MinimumHeightRequest = 60d,
                    ColumnSpacing = 0d,
                    RowSpacing = 0d
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var imageFrame = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(12, 6, 0, 6),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = new CornerRadius(24)
                };
                Grid.SetColumn(imageFrame, 1);
                Grid.SetRow(imageFrame, 0);
                var image = new CachedImage
                {
                    HeightRequest = 48d,
                    WidthRequest = 48d
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("Image.StreamURL"));
                imageFrame.Content = image;
                grid.Children.Add(imageFrame);

                var quantityFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(12, 0, 0, 0),
                    Padding = new Thickness(6),
                    CornerRadius = 6f,
                    HasShadow = false
                };
                Grid.SetColumn(quantityFrame, 0);
                Grid.SetRow(quantityFrame, 0);
                quantityFrame.BackgroundColor = (Color)FindResource("SecondaryColor");
                var quantityLabel = new Label
                {
                    Style = (Style)FindResource("Body2Style")
                };
                quantityLabel.SetBinding(Label.TextProperty, new Binding("DisplayQty", converter: (IValueConverter)FindResource("DecimalToStringConverter")));
                quantityLabel.TextColor = Color.White;
                quantityLabel.HorizontalOptions = LayoutOptions.Center;
                quantityLabel.VerticalOptions = LayoutOptions.Center;
                quantityFrame.Content = quantityLabel;
                grid.Children.Add(quantityFrame);

                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(6)
                };
                Grid.SetColumn(detailsLayout, 2);
                Grid.SetRow(detailsLayout, 0);

                var descriptionLabel = new Label
                {
                    Style = (Style)FindResource("Body1Style")
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ItemDescription"));
                detailsLayout.Children.Add(descriptionLabel);

                var variantLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle")
                };
                variantLabel.SetBinding(Label.TextProperty, new Binding("VariantDescription"));
                variantLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemHasVariant"));
                detailsLayout.Children.Add(variantLabel);

                var weightLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                weightLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("OneListItemWeightConverter")));
                weightLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Immutable"));
                detailsLayout.Children.Add(weightLabel);

                var unitLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                unitLabel.SetBinding(Label.TextProperty, new Binding("UnitOfMeasureId"));
                unitLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Immutable", converter: (IValueConverter)FindResource("BoolToInvisibilityConverter")));
                detailsLayout.Children.Add(unitLabel);

                var discountLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle")
                };
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemHasDiscount"));
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)FindResource("CurrencyConverter"), stringFormat: AppResources.App_Discount));
                discountLabel.TextColor = (Color)FindResource("PositiveColor");
                detailsLayout.Children.Add(discountLabel);
                grid.Children.Add(detailsLayout);

                var amountLabel = new Label
                {
                    Style = (Style)FindResource("Body1Style"),
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(amountLabel, 3);
                Grid.SetRow(amountLabel, 0);
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindResource("CurrencyConverter")));
                grid.Children.Add(amountLabel);
                return grid;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    ResourceDictionary resources = (parent as VisualElement)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
