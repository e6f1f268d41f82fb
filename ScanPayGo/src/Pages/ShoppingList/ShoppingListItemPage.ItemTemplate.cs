/*
 * Builds, in code, the view for one shopping-list row: a swipe view whose right-side action
 * deletes the item, wrapping a four-column grid with a quantity badge, a round product image,
 * description, weight and variant text, and a formatted amount. A white-on-colour stepper with
 * minus and plus icons sits over the details column and shows only while the bound item's
 * QtyIsVisible is true; during that time the details frame stops taking taps. Each gesture hands a
 * bound identifier to a page handler as its command parameter. Styles, colours and converters are
 * looked up in the page's resources first, then in the application's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ShoppingList
{
    public partial class ShoppingListItemPage : ContentPage
    {
        /// <summary>
        /// Creates a fresh, independent element tree on each call; none of its bindings has a
        /// source, so every path resolves against whatever BindingContext the returned SwipeView
        /// receives.
        /// </summary>
        private View CreateItemTemplateView()
        {
            var deleteIcon = new SvgCachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                MinimumWidthRequest = 30,
                MinimumHeightRequest = 30,
                HeightRequest = 30,
                WidthRequest = 30,
                Source = EmbeddedImage("resource://ScanPayGo.Resources.delete.svg")
            };
            // A solid-colour tint repaints the whole SVG in the WhiteColorHex colour, so the icon
            // stays visible on the NegativeColor background below.
            deleteIcon.Transformations.Add(new TintTransformation
            {
                HexColor = FindResource<string>("WhiteColorHex"),
                EnableSolidColor = true
            });

            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
                Spacing = 0,
                WidthRequest = 90,
                BackgroundColor = FindResource<Color>("NegativeColor")
            };
            deleteLayout.Children.Add(deleteIcon);

            var deleteItem = new SwipeItemView { Content = deleteLayout };
            deleteItem.Invoked += DeleteItem;
            // The row's ItemId becomes the swipe item's CommandParameter, so the Invoked handler
            // can tell from the sender which item to delete.
            deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, "ItemId");

            // Reveal mode leaves the delete button showing after the swipe until it is tapped or
            // the swipe closes, instead of deleting as soon as the swipe completes.
            var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
            swipeItems.Add(deleteItem);

            var grid = new Grid
            {
                BackgroundColor = Color.White,
                MinimumHeightRequest = 60
            };
            // Column widths are fixed for the badge and image, star for the details and auto for
            // the amount; for example, on a 360-wide row with an 80-wide amount, the details
            // column gets 360 - 48 - 60 - 80 = 172.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var quantityBadgeLabel = new Label
            {
                Style = FindResource<Style>("Body2Style"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The badge formats Quantity through DecimalToStringConverter, while the stepper label
            // below uses its own numeric format string.
            quantityBadgeLabel.SetBinding(Label.TextProperty, "Quantity", converter: FindResource<IValueConverter>("DecimalToStringConverter"));

            var quantityBadge = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(12, 0, 0, 0),
                Padding = new Thickness(6),
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = FindResource<Color>("SecondaryColor"),
                Content = quantityBadgeLabel
            };
            Grid.SetColumn(quantityBadge, 0);
            Grid.SetRow(quantityBadge, 0);
            grid.Children.Add(quantityBadge);

            var itemImage = new CachedImage
            {
                Margin = new Thickness(12, 6, 0, 6)
            };
            Grid.SetColumn(itemImage, 1);
            Grid.SetRow(itemImage, 0);
            // The image URL is produced by IdToUrlConverter from the nested Image.Id, not from a
            // URL property on the item.
            itemImage.SetBinding(CachedImage.SourceProperty, "Image.Id", converter: FindResource<IValueConverter>("IdToUrlConverter"));
            var imageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            imageTap.Tapped += TappingImageQty;
            imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            itemImage.GestureRecognizers.Add(imageTap);
            // CircleTransformation crops the loaded bitmap to a circle inside the 60-wide column
            // minus its margins.
            itemImage.Transformations.Add(new CircleTransformation());
            grid.Children.Add(itemImage);

            var detailsFrame = new Frame
            {
                HeightRequest = 72,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false
            };
            Grid.SetColumn(detailsFrame, 2);
            Grid.SetRow(detailsFrame, 0);
            // When QtyIsVisible is true, the details frame becomes input-transparent, so tapping
            // the text cannot open the item details while the stepper covers this cell.
            detailsFrame.SetBinding(VisualElement.InputTransparentProperty, "QtyIsVisible");
            var detailsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            detailsTap.Tapped += ItemDetailTextClicked;
            // This gesture passes the row's Id, whereas the delete, image and stepper gestures
            // pass ItemId.
            detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            detailsFrame.GestureRecognizers.Add(detailsTap);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(8)
            };

            var descriptionLabel = new Label { Style = FindResource<Style>("Body1Style") };
            descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
            detailsLayout.Children.Add(descriptionLabel);

            var weightLabel = new Label
            {
                Style = FindResource<Style>("CaptionStyle"),
                TextColor = Color.Gray
            };
            // The path "." hands the whole item to the converter, so the weight text can be built
            // from several of its properties at once.
            weightLabel.SetBinding(Label.TextProperty, ".", converter: FindResource<IValueConverter>("OneListItemWeightConverter"));
            detailsLayout.Children.Add(weightLabel);

            var variantLabel = new Label { Style = FindResource<Style>("CaptionStyle") };
            variantLabel.SetBinding(Label.TextProperty, "VariantDescription");
            detailsLayout.Children.Add(variantLabel);

            detailsFrame.Content = detailsLayout;
            grid.Children.Add(detailsFrame);

            var amountLabel = new Label
            {
                Style = FindResource<Style>("Body1Style"),
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 12, 0),
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(amountLabel, 3);
            Grid.SetRow(amountLabel, 0);
            // Amount is displayed only after CurrencyConverter formats it; the Auto column then
            // sizes itself to that text.
            amountLabel.SetBinding(Label.TextProperty, "Amount", converter: FindResource<IValueConverter>("CurrencyConverter"));
            grid.Children.Add(amountLabel);

            var quantityFrame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(0, 8),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 160,
                HeightRequest = 50,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = FindResource<Color>("SecondaryColor")
            };
            // No row is set, so the default row 0 applies and the stepper shares cell (2, 0) with
            // the details frame; because it is added to the grid later, it is drawn above the
            // details.
            Grid.SetColumn(quantityFrame, 2);
            // In TwoWay mode, a visibility change made on the frame itself is also written back to
            // QtyIsVisible.
            quantityFrame.SetBinding(VisualElement.IsVisibleProperty, "QtyIsVisible", BindingMode.TwoWay);

            var quantityLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var removeIcon = new SvgCachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = EmbeddedImage("resource://ScanPayGo.Resources.remove.svg")
            };
            var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            removeTap.Tapped += TapRemoveQtyFromItem;
            // The minus and plus taps both send ItemId, so their handlers must look up the item to
            // change by that value.
            removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            removeIcon.GestureRecognizers.Add(removeTap);
            removeIcon.Transformations.Add(new TintTransformation
            {
                HexColor = "#FFFFFF",
                EnableSolidColor = true
            });
            quantityLayout.Children.Add(removeIcon);

            quantityLayout.Children.Add(new BoxView
            {
                HeightRequest = 30,
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            });

            var quantityLabel = new Label
            {
                Style = FindResource<Style>("Body1Style"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Padding = new Thickness(12, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // N0 rounds to whole units and adds group separators; under an en-US culture, 2.75
            // shows as "3" and 1200 as "1,200".
            quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "{0:N0}");
            quantityLayout.Children.Add(quantityLabel);

            quantityLayout.Children.Add(new BoxView
            {
                HeightRequest = 30,
                WidthRequest = 1,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            });

            var addIcon = new SvgCachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = EmbeddedImage("resource://ScanPayGo.Resources.add.svg")
            };
            var addTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            addTap.Tapped += TapToAddQtyOnItem;
            addTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemId");
            addIcon.GestureRecognizers.Add(addTap);
            addIcon.Transformations.Add(new TintTransformation
            {
                HexColor = "#FFFFFF",
                EnableSolidColor = true
            });
            quantityLayout.Children.Add(addIcon);

            quantityFrame.Content = quantityLayout;
            grid.Children.Add(quantityFrame);

            // Because the delete item is in RightItems, the user swipes the row leftward to reveal
            // it at the right edge.
            return new SwipeView
            {
                RightItems = swipeItems,
                Content = grid
            };
        }

        /// <summary>
        /// Keys defined on the page take precedence over application keys of the same name. If a
        /// key exists in neither dictionary, the application indexer throws; a stored value of the
        /// wrong type fails the cast with InvalidCastException.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        private static ImageSource EmbeddedImage(string path)
        {
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(path);
        }
    }
}
