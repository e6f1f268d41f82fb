/*
 * Builds, in code, the view for one shopping-list row: a swipe container whose right-side item
 * deletes the row, wrapping a grid with a round quantity badge, a tappable description area and a
 * quantity stepper laid over that description. Every tappable part passes the bound ItemId as its
 * command parameter and raises a page handler. The QtyIsVisible binding switches the row between
 * two states: description taps active, or the stepper shown and taking input. Colors and styles
 * come through GetStaticResource, which checks the page dictionary first and then the application
 * one.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ScanPayGo.Pages.ShoppingList
{
    public partial class ShoppingListItemPage : ContentPage
    {
        /// <summary>
        /// Keys defined on the page take priority over the application's. If the key is in neither
        /// dictionary, the ResourceDictionary indexer throws KeyNotFoundException, and the casts at
        /// the call sites fail if the stored type differs.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call creates fresh controls whose bindings use only paths, so they resolve against
        /// whatever BindingContext the returned view receives. That object needs ItemId, Quantity,
        /// ItemDescription, VariantDescription and QtyIsVisible.
        /// </summary>
        private View CreateShoppingListItemView()
        {
            var swipeView = new SwipeView();

            var deleteContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 72,
                Spacing = 0,
                WidthRequest = 90,
                BackgroundColor = (Color)GetStaticResource("NegativeColor")
            };
            deleteContent.Children.Add(new Image
            {
                Source = "trashcan",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 30,
                WidthRequest = 30
            });

            var deleteItem = new SwipeItemView { Content = deleteContent };
            deleteItem.Invoked += DeleteItem;
            // Binding CommandParameter to ItemId lets DeleteItem find out which row raised the
            // event from the sender, since one handler serves every row.
            deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, "ItemId");

            // Reveal mode keeps the delete item visible after the swipe until the user taps it or
            // closes the view. The Execute mode would instead fire on a full swipe.
            var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
            swipeItems.Add(deleteItem);
            swipeView.RightItems = swipeItems;

            var grid = new Grid
            {
                BackgroundColor = Color.White,
                MinimumHeightRequest = 72
            };
            // The fixed 60 units fit the 40-unit badge plus its 12-unit left margin (52). The star
            // column takes the remaining width, and the auto column sizes to its content.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var qtyEllipse = new Ellipse
            {
                Fill = (Brush)GetStaticResource("SecondaryColorBrush"),
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(12, 12, 0, 12),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(qtyEllipse, 0);
            Grid.SetRow(qtyEllipse, 0);
            var qtyImageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            qtyImageTap.Tapped += TappingImageQty;
            qtyImageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            qtyEllipse.GestureRecognizers.Add(qtyImageTap);
            grid.Children.Add(qtyEllipse);

            // The label shares cell (0,0) and the same margin with the ellipse, so it is centred
            // over the badge. It is added afterwards, so it draws on top.
            var qtyLabel = new Label
            {
                TextColor = Color.White,
                Margin = new Thickness(12, 12, 0, 12),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(qtyLabel, 0);
            Grid.SetRow(qtyLabel, 0);
            // N0 formats with the current culture and no decimals. For example, 3 shows as "3",
            // and under en-US 1234.5 rounds to "1,235".
            qtyLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "{0:N0}"));
            grid.Children.Add(qtyLabel);

            var detailFrame = new Frame
            {
                HeightRequest = 72,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false
            };
            Grid.SetColumn(detailFrame, 1);
            Grid.SetRow(detailFrame, 0);
            // While QtyIsVisible is true, this frame ignores input, so the detail tap cannot fire
            // through the stepper drawn over it. When the value is false, taps open the item
            // detail.
            detailFrame.SetBinding(VisualElement.InputTransparentProperty, "QtyIsVisible");
            var detailTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            detailTap.Tapped += ItemDetailTextClicked;
            detailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            detailFrame.GestureRecognizers.Add(detailTap);

            var detailStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(8)
            };
            var descriptionLabel = new Label { Style = (Style)GetStaticResource("Body1Style") };
            descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
            detailStack.Children.Add(descriptionLabel);
            var variantLabel = new Label { Style = (Style)GetStaticResource("CaptionStyle") };
            variantLabel.SetBinding(Label.TextProperty, "VariantDescription");
            detailStack.Children.Add(variantLabel);
            detailFrame.Content = detailStack;
            grid.Children.Add(detailFrame);

            // The stepper is also placed in column 1 and added after detailFrame, so when visible
            // it draws over the description. With no row set, it defaults to row 0.
            var qtyFrame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(0, 8),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 160,
                HeightRequest = 50,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = (Color)GetStaticResource("SecondaryColor")
            };
            Grid.SetColumn(qtyFrame, 1);
            // TwoWay writes the frame's IsVisible back to QtyIsVisible whenever it is changed on
            // the control. This keeps the detail frame's InputTransparent binding in step.
            qtyFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("QtyIsVisible", BindingMode.TwoWay));

            var qtyStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var removeImage = new SvgCachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = new EmbeddedResourceImageSource(new Uri("resource://ScanPayGo.Resources.remove.svg"))
            };
            var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            removeTap.Tapped += TapRemoveQtyFromItem;
            removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            removeImage.GestureRecognizers.Add(removeTap);
            // The tint with a solid color recolours the whole SVG white, so the icon stands out on
            // the SecondaryColor background.
            removeImage.Transformations.Add(new TintTransformation { HexColor = "#FFFFFF", EnableSolidColor = true });
            qtyStack.Children.Add(removeImage);

            // A thin vertical white divider separates the minus icon from the quantity value.
            qtyStack.Children.Add(new BoxView
            {
                HeightRequest = 30,
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            });

            var qtyValueLabel = new Label
            {
                Style = (Style)GetStaticResource("Body1Style"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Padding = new Thickness(12, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // This repeats the badge's Quantity binding and format, so the badge and the stepper
            // always show the same number.
            qtyValueLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "{0:N0}"));
            qtyStack.Children.Add(qtyValueLabel);

            qtyStack.Children.Add(new BoxView
            {
                HeightRequest = 30,
                WidthRequest = 1,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            });

            var addImage = new SvgCachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = new EmbeddedResourceImageSource(new Uri("resource://ScanPayGo.Resources.add.svg"))
            };
            var addTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            addTap.Tapped += TapToAddQtyOnItem;
            addTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            addImage.GestureRecognizers.Add(addTap);
            // This is the same white tint as the minus icon, so both stepper buttons match.
            addImage.Transformations.Add(new TintTransformation { HexColor = "#FFFFFF", EnableSolidColor = true });
            qtyStack.Children.Add(addImage);

            qtyFrame.Content = qtyStack;
            grid.Children.Add(qtyFrame);

            // The grid becomes the swipeable content, and the SwipeView is returned as the root of
            // the row.
            swipeView.Content = grid;
            return swipeView;
        }
    }
}
