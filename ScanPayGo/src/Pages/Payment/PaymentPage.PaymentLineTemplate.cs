/*
 * Builds, entirely in code, the cell view used for each payment line: a four-column grid holding a
 * quantity badge, a rounded product image, a stack of description, variant, weight or unit, and
 * discount text, and the line amount. Every visual property is bound to the row's binding context,
 * so one call to LoadDataTemplate yields a view that can be reused for any line object. Styles,
 * colours and converters come from FindResource, which consults the elements in parentValues
 * before the application's resources, so parentValues must be set before LoadDataTemplate runs if
 * page-level resources should apply.
 */
using FFImageLoading.Forms;
using ScanPayGo.Strings;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace ScanPayGo.Pages.Payment
{
    public partial class PaymentPage
    {
        private sealed partial class PaymentLineTemplate
        {
            /// <summary>
            /// Candidate resource owners, searched in array order by FindResource; when null, only
            /// application resources are used.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns a new Grid each call; nothing is cached, so every invocation creates an
            /// independent set of controls and bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    MinimumHeightRequest = 60,
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Column 0 (48) holds the quantity badge, column 1 (60) the image, column 2 takes
                // the remaining width for text, and column 3 sizes to the amount.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // A second row fixed at one unit high sits beneath the content row.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var image = new CachedImage
                {
                    HeightRequest = 48,
                    WidthRequest = 48
                };
                // The dotted path binds to the StreamURL of the line's Image object.
                image.SetBinding(CachedImage.SourceProperty, "Image.StreamURL");

                // CornerRadius 24 is half the 48-unit image size, giving the image fully rounded
                // corners; the 12 left margin plus the 48 width exactly fills the 60-wide column.
                var imageView = new PancakeView
                {
                    Margin = new Thickness(12, 6, 0, 6),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = new CornerRadius(24),
                    Content = image
                };
                Grid.SetColumn(imageView, 1);
                Grid.SetRow(imageView, 0);
                grid.Children.Add(imageView);

                var quantityLabel = new Label
                {
                    Style = (Style)FindResource("Body2Style"),
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The decimal quantity passes through the converter before display, so its
                // formatting is decided there and not here.
                quantityLabel.SetBinding(Label.TextProperty, new Binding("DisplayQty", converter: (IValueConverter)FindResource("DecimalToStringConverter")));

                var quantityFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(12, 0, 0, 0),
                    Padding = new Thickness(6),
                    CornerRadius = 6f,
                    HasShadow = false,
                    BackgroundColor = (Color)FindResource("SecondaryColor"),
                    Content = quantityLabel
                };
                Grid.SetColumn(quantityFrame, 0);
                Grid.SetRow(quantityFrame, 0);
                grid.Children.Add(quantityFrame);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(6)
                };
                Grid.SetColumn(details, 2);
                Grid.SetRow(details, 0);

                var descriptionLabel = new Label
                {
                    Style = (Style)FindResource("Body1Style")
                };
                descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
                details.Children.Add(descriptionLabel);

                var variantLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle")
                };
                variantLabel.SetBinding(Label.TextProperty, "VariantDescription");
                // The variant caption appears only when ItemHasVariant is true.
                variantLabel.SetBinding(VisualElement.IsVisibleProperty, "ItemHasVariant");
                details.Children.Add(variantLabel);

                var weightLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                // Binding "." hands the whole line object to the converter, letting it read
                // several properties to produce the weight text.
                weightLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("OneListItemWeightConverter")));
                // Weight and unit captions share the Immutable flag: the weight label uses it
                // directly, the unit label passes it through BoolToInvisibilityConverter.
                weightLabel.SetBinding(VisualElement.IsVisibleProperty, "Immutable");
                details.Children.Add(weightLabel);

                var unitLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle"),
                    TextColor = Color.Gray
                };
                unitLabel.SetBinding(Label.TextProperty, "UnitOfMeasureId");
                unitLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Immutable", converter: (IValueConverter)FindResource("BoolToInvisibilityConverter")));
                details.Children.Add(unitLabel);

                var discountLabel = new Label
                {
                    Style = (Style)FindResource("CaptionStyle")
                };
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, "ItemHasDiscount");
                // The converter formats DiscountAmount as currency first, then App_Discount is
                // applied as the string format around that text.
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)FindResource("CurrencyConverter"), stringFormat: AppResources.App_Discount));
                discountLabel.TextColor = (Color)FindResource("PositiveColor");
                details.Children.Add(discountLabel);

                grid.Children.Add(details);

                var amountLabel = new Label
                {
                    Style = (Style)FindResource("Body1Style"),
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(amountLabel, 3);
                Grid.SetRow(amountLabel, 0);
                // The same currency converter as the discount label, so amounts and discounts are
                // formatted consistently.
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindResource("CurrencyConverter")));
                grid.Children.Add(amountLabel);

                return grid;
            }

            /// <summary>
            /// Resolves a resource key by returning the first match found in parentValues, then
            /// falls back to Application.Current.Resources, returning null when neither has the
            /// key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no resource
                        // dictionary, are skipped rather than treated as errors.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                        {
                            return elementValue;
                        }
                    }
                }

                // The null-conditional guards the case where no Application instance exists yet.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
