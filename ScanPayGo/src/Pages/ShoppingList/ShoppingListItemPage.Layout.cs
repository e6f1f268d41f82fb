/*
 * Builds the page in code: a bound item list, saving and add-item rows, and a scanner with overlay
 * shown while IsScannerActive holds.
 */
using ScanPayGo.Strings;
using ScanPayGo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;
using ZXing.Mobile;
using System.Collections.Generic;

namespace ScanPayGo.Pages.ShoppingList
{
    public partial class ShoppingListItemPage : ContentPage
    {
        private Grid ContentGrid;
        /// <summary>
        /// Set to the scanner created at the end of InitializeComponent.
        /// </summary>
        private LSScanner LSScannerView;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "DecimalToStringConverter", new Converters.DecimalToStringConverter() },
                { "IdToUrlConverter", new Converters.IdToUrlConverter() },
                { "CurrencyConverter", new Converters.CurrencyConverter() },
                { "OneListItemWeightConverter", new Converters.OneListItemWeightConverter() }
            };
            Resources.Add("OneListItemTemplate", new DataTemplate(CreateItemTemplateView));
            Resources.Add("CreatedOneListItemTemplate", new DataTemplate(CreateShoppingListItemView));

            var shoppingListDataTemplateSelector = new Converters.ShoppingListPageDataTemplateSelector
            {
                OneListItemTemplate = (DataTemplate)Resources["OneListItemTemplate"],
                CreatedOneListItemTemplate = (DataTemplate)Resources["CreatedOneListItemTemplate"]
            };
            Resources.Add("ShoppingListDataTemplateSelector", shoppingListDataTemplateSelector);

            BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            
            ToolbarItem tbi = new ToolbarItem();
            tbi.SetValue(MenuItem.IconImageSourceProperty, new ImageSourceConverter().ConvertFromInvariantString("edit"));
            tbi.SetValue(MenuItem.TextProperty, "ChangeName");
            tbi.Order = ToolbarItemOrder.Primary;
            tbi.Clicked += ChangeNameOnList;
            ToolbarItems.Add(tbi);

            ToolbarItem tbpi = new ToolbarItem();
            tbpi.SetValue(MenuItem.IconImageSourceProperty, new ImageSourceConverter().ConvertFromInvariantString("personadd"));
            tbpi.SetValue(MenuItem.TextProperty, "add person");
            tbpi.Order = ToolbarItemOrder.Primary;
            tbpi.Clicked += AddPersonToList;
            ToolbarItems.Add(tbpi);

            var oneListItemModel = new ShoppingListItemModel();
            SetValue(BindingContextProperty, oneListItemModel);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

            var oneListItemCollectionView = new CollectionView
            {
                HeightRequest = 72,
                ItemTemplate = (DataTemplate)Resources["ShoppingListDataTemplateSelector"],
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    SnapPointsType = SnapPointsType.None,
                    ItemSpacing = 1,
                },
                EmptyView = new ContentView
                {
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = AppResources.ShoppingListItemPageEmptyPageMessage,
                                Margin = new Thickness(10, 25, 10, 10),
                                FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("18"),
                                HorizontalOptions = LayoutOptions.Fill,
                                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                            },
                            new Label
                            {
                                Text = AppResources.ShoppingListItemPageEmptyPageDescription,
                                FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Italic"),
                                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("12"),
                                HorizontalOptions = LayoutOptions.Fill,
                                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                            }
                        }
                    }
                }
            };
            Grid.SetRow(oneListItemCollectionView, 0);
            oneListItemCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("OneList.Items"));

            grid.Children.Add(oneListItemCollectionView);

            //save item
            var savingItemStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)Application.Current.Resources["SecondaryColor"]
            };
            Grid.SetRow(savingItemStackLayout, 1);
            savingItemStackLayout.SetBinding(IsVisibleProperty, new Binding("ShowSavingList"));

            var savingItemLabel = new Label
            {
                Style = Application.Current.Resources["Body1Style"] as Style,
                Margin = new Thickness(12),
                Text = AppResources.ShoppingListItemPage_SavingItem,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            savingItemStackLayout.Children.Add(savingItemLabel);
            grid.Children.Add(savingItemStackLayout);

            var addItemStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 30,
                Padding = new Thickness(8)
            };
            Grid.SetRow(addItemStackLayout, 2);

            var addItemMargin = new OnPlatform<Thickness>();
            addItemMargin.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(6, 6, 6, 24) });
            addItemMargin.Platforms.Add(new On { Platform = new List<string> { "Android", "WinPhone", "Windows" }, Value = new Thickness(6) });
            addItemStackLayout.Margin = addItemMargin;

            var addItemLabel = new Label
            {
                Text = AppResources.ShoppingListItemPage_AddITemToLits,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            var scanItemTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            scanItemTapGestureRecognizer.Tapped += ScanItemToList;

            var scanItemImage = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                HeightRequest = 24,
                Margin = new Thickness(8, 0, 8, 0),
                Source = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ScanPayGo.Resources.scanner.svg"),
                GestureRecognizers = { scanItemTapGestureRecognizer },
                Transformations = { new FFImageLoading.Transformations.TintTransformation { HexColor = "#919799", EnableSolidColor = true } }
            };

            var addItemTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            addItemTapGestureRecognizer.Tapped += AddItemToList;

            var addItemImage = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                HeightRequest = 30,
                Margin = new Thickness(8, 0, 8, 0),
                Source = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ScanPayGo.Resources.add.svg"),
                GestureRecognizers = { addItemTapGestureRecognizer },
                Transformations = { new FFImageLoading.Transformations.TintTransformation { HexColor = "#919799", EnableSolidColor = true } }
            };

            addItemStackLayout.Children.Add(addItemLabel);
            addItemStackLayout.Children.Add(scanItemImage);
            addItemStackLayout.Children.Add(addItemImage);

            grid.Children.Add(addItemStackLayout);

            //transparent overflow
            var exitScannerTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            exitScannerTapGestureRecognizer.Tapped += ExitScanner;

            var overflowGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["TransparentScannerBackground"],
                GestureRecognizers = { exitScannerTapGestureRecognizer }
            };
            Grid.SetRow(overflowGrid, 0);
            Grid.SetRowSpan(overflowGrid, 3);
            overflowGrid.SetBinding(IsVisibleProperty, new Binding("IsScannerActive"));

            grid.Children.Add(overflowGrid);

            //scanner
            var scanner = new LSScanner
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 285,
                HeightRequest = 260
            };
            Grid.SetRow(scanner, 0);
            Grid.SetRowSpan(scanner, 2);
            scanner.SetBinding(IsVisibleProperty, new Binding("IsScannerActive"));
            scanner.OnScanResult += LSScannerView_OnScanResult;
            grid.Children.Add(scanner);

            var scanOverlay = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 285,
                HeightRequest = 260,
                MinimumWidthRequest = 285,
                MinimumHeightRequest = 260,
                Source = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ScanPayGo.Resources.scanner-overlay-small.svg")
            };
            Grid.SetRow(scanOverlay, 0);
            Grid.SetRowSpan(scanOverlay, 2);
            scanOverlay.SetBinding(IsVisibleProperty, new Binding("IsScannerActive"));

            grid.Children.Add(scanOverlay);

            //busy indicator 
            var busyIndicator = new LoadingIndicator();
            Grid.SetRowSpan(busyIndicator, 2);
            busyIndicator.SetBinding(IsVisibleProperty, new Binding("IsLoading"));
            grid.Children.Add(busyIndicator);

            Content = grid;
            ContentGrid = grid;
            LSScannerView = scanner;
        }
    }
}
