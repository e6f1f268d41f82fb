using System;
using System.Threading.Tasks;
using ScanPayGo.Converters;
using ScanPayGo.Diagnostics;
using ScanPayGo.Pages.Base;
using ScanPayGo.Resources;
using ScanPayGo.Services;
using ScanPayGo.Utils.Logging;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ItemDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Selects how the identifier passed to the constructor is read; only ItemId fills the item
        /// used by the shopping list indicator.
        /// </summary>
        public enum ItemDetailIdentifierType
        {
            ItemId,
            Barcode
        }

        /// <summary>
        /// Flags enum, so checks use HasFlag, but the switch in the click handler matches exact
        /// values only; a combined value falls to the default branch.
        /// </summary>
        [Flags]
        public enum ItemDetailMode
        {
            AddToShoppingList = 1 << 0,
            AddToBasket = 1 << 1
        }

#pragma warning disable 0414
        private readonly ItemDetailIdentifierType _itemDetailIdentifierType = ItemDetailIdentifierType.ItemId;
        private readonly string _identifier;
        private LoyItem _selectedItem;

        private bool _addToListFlag;
        private readonly ItemDetailMode _itemDetailMode = ItemDetailMode.AddToBasket;
#pragma warning restore 0414

        /// <summary>
        /// Loading waits for the first size change of ItemView, because the layout math in LoadPage
        /// needs a real page height.
        /// </summary>
        public ItemDetailPage(string identifier, ItemDetailIdentifierType itemDetailIdentifierType, ItemDetailMode mode = ItemDetailMode.AddToBasket)
        {
            _itemDetailIdentifierType = itemDetailIdentifierType;
            _identifier = identifier;
            _itemDetailMode = mode;

            InitializeComponent();

            StoreViewLayout.Opacity = 0;
            ItemView.Opacity = 0;
            // Height is not laid out yet here, so this translation is usually zero or negative;
            // the fade in LoadPage does the visible reveal.
            ItemView.TranslationY = ItemView.Height;

            ItemView.SizeChanged += OnViewSizeChanged;
            UpdateDarkMode();
        }

        protected override void OnAppearing()
        {
            // Shopping-list mode turns the close control into an active blue button and shows the
            // add-to-list button.
            if (_itemDetailMode.HasFlag(ItemDetailMode.AddToShoppingList))
            {
                ItemDetailView.HeightRequest = ItemView.Height;
                AddToListButton.IsVisible = true;
                ItemCloseView.Padding = new Thickness(18);
                ItemCloseView.Content.BackgroundColor = XamarinExtensions.ToColor("#0059EC");
                Style closeInnerStyle = (Style)Application.Current.Resources["ItemDetailCloseViewInnerEnabledStyle"];
                ItemCloseView.Content.Style = closeInnerStyle;
            }
            base.OnAppearing();
        }

        private void OnViewSizeChanged(object sender, EventArgs e)
        {
            // Unsubscribing first keeps later resizes, such as rotation or the keyboard, from
            // loading and animating again.
            ItemView.SizeChanged -= OnViewSizeChanged;
            LoadPage();
        }

        private void UpdateDarkMode()
        {
            if (!_itemDetailMode.HasFlag(ItemDetailMode.AddToShoppingList))
            {
                StoreHeaderView.Border.Brush = (Brush)Application.Current.Resources["ImageViewBorderColor"];
            }
            ItemGestureView.BackgroundColor = (Color)Application.Current.Resources["BackgroundGaussianColor"];
            ItemDetailView.Content.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
        }

        private static DataTemplate CreateDescriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var descriptionLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["Body1Style"],
                    Margin = new Thickness(12),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");

                var descriptionGrid = new Grid();
                descriptionGrid.SetBinding(TouchEffect.TouchEff.PressedBackgroundColorProperty, "ClickEffectColor");
                descriptionGrid.Children.Add(descriptionLabel);

                return new ViewCell { View = descriptionGrid };
            });
        }

        private async void LoadPage()
        {
            await ViewModel.LoadData(_identifier);
            // Only the ItemId path sets the selected item; in barcode mode
            // UpdateShoppingListIndicator reads a null item.
            if (_itemDetailIdentifierType == ItemDetailIdentifierType.ItemId)
            {
                _selectedItem = ViewModel.LoyCurrentItem;
            }

            // With no item and a connection the page closes itself; offline it stays open so the
            // network state can be shown.
            if (ViewModel.LoyCurrentItem == null)
            {
                if (ViewModel.NetworkState.IsConnected)
                {
                    // Any popup is dismissed before the page is popped, so none is left over the
                    // previous screen.
                    await PopupNavigation.Instance.PopAsync(true);
                    await Navigation.PopAsync();
                    return;
                }
            }

            if (_itemDetailMode.HasFlag(ItemDetailMode.AddToShoppingList))
            {
                UpdateShoppingListIndicator();
            }

            // Negative bottom margin of half the page height pulls the store header under the item
            // card.
            StoreViewLayout.Margin = new Thickness(0, 0, 0, -Height / 2);

            //Animation done here because it looks better, because of the margin bug of the AbsoluteLayout
            await StoreViewLayout.FadeTo(1);
            await ItemView.FadeTo(1);

            // Set after the fade so the close image does not appear before the card is visible.
            ViewModel.ShowCloseImage = _itemDetailMode.HasFlag(ItemDetailMode.AddToShoppingList);
        }

        public ItemDetailPageModel ViewModel
        {
            get => BindingContext as ItemDetailPageModel;
        }

        private async void ItemDetail_SelectItemClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                if (!(BindingContext is ItemDetailPageModel pageModel) || pageModel.LoyCurrentItem == null)
                {
                    return;
                }

                // The shrunk card and dimmed opacity show a pressed state while the async work
                // runs.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    ItemGestureView.Scale = 0.95f;
                }
                ItemView.Opacity = Setup.InactivityOpacity;

                // An item already on the list is removed whatever the mode, so the same button
                // toggles membership.
                if (_addToListFlag)
                {
                    ShoppingListService.RemoveItemFromListById(pageModel.LoyCurrentItem.Id);
                    UpdateShoppingListIndicator();
                    return;
                }

                // Matches exact values only; see the note on the flags enum.
                switch (_itemDetailMode)
                {
                    case ItemDetailMode.AddToBasket:
                        await AddItemToBasket(pageModel);
                        break;
                    case ItemDetailMode.AddToShoppingList:
                        ShoppingListService.AddItemToListById(pageModel.LoyCurrentItem.Id);
                        UpdateShoppingListIndicator();
                        break;
                    default:
                        Crashes.ReportException(
                            $"Unexpected case: _itemDetailMode '${_itemDetailMode}' being passed onto ItemDetail_SelectItemClicked ItemDetailPage.xaml.cs");
                        break;
                }
                // Logged only after a completed add; the removal path returns early without
                // logging.
                ParameterizedLogger.Instance.Log(LoggingRoomParameterType.ItemDetail_SelectItemClicked);
            }
            catch (Exception e)
            {
                // async void handler; without this catch an exception would end the app instead of
                // being reported.
                Crashes.ReportException(e);
            }
        }

        private async Task AddItemToBasket(ItemDetailPageModel pageModel)
        {
            // Zero or several matching items cannot be added directly, so the shopper goes back to
            // scanning.
            if (pageModel.LoyItems.Count != 1)
            {
                TryToEnableViews();

                NavigationService.DismissItemDetailPage();
                NavigationService.NavigateToPage(PageId.BarCodePage);
            }
            else
            {
                ((PancakeView)ItemGestureView.Content).Border.Color = (Color)Application.Current.Resources["ItemDetailGestureViewBorderAnimationColor"];
                // Short grow and shrink with a border flash confirm the tap before the next screen
                // opens.
                await ItemGestureView.ScaleTo(1.05, 100, Easing.Linear);
                ((PancakeView)ItemGestureView.Content).Border.Color = Color.Transparent;
                await ItemGestureView.ScaleTo(1, 100, Easing.Linear);
                await Task.Delay(100);

                // Items with variants open a popup to pick one; the basket add happens from there,
                // not here.
                if (ViewModel.VariantAvailability)
                {
                    await PopupNavigation.Instance.PushAsync(new ItemConfigPopupView(pageModel.LoyCurrentItem));
                }
                else
                {
                    await ViewModel.AddItemToCurrentBasket(pageModel.LoyCurrentItem);

                    await NavigationService.NavigateToHome();
                }
            }
        }

        /// <summary>
        /// Disables the top popup and the top page before navigating, so taps during the transition
        /// are ignored.
        /// </summary>
        private static void TryToEnableViews()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                ((ClickableView)PopupNavigation.Instance.PopupStack[0]).Disable();
            }

            // Index from end takes the topmost page; the cast yields null for pages that are not
            // ClickableView.
            ClickableView page = Shell.Current.Navigation.NavigationStack[^1] as ClickableView;
            page?.Disable();
        }

        private void UpdateShoppingListIndicator()
        {
            Style addToListViewStyle;
            Style closeInnerViewStyle;
            // Membership is checked by description, not id, so two items sharing a description
            // show the same state.
            if (ShoppingListService.CheckIfNameExistsInList(_selectedItem.Description))
            {
                ItemAddedToShoppingListPupUp.Text = Strings.AddedItemToShoppingList;
                addToListViewStyle = (Style)Application.Current.Resources["ItemDetailSelectViewEnabledStyle"];
                closeInnerViewStyle = (Style)Application.Current.Resources["ItemDetailCloseViewInnerEnabledStyle"];
                // The flag drives the next tap: true removes, false adds.
                _addToListFlag = true;
            }
            else
            {
                ItemAddedToShoppingListPupUp.Text = Strings.RemovedItemFromShoppingList;
                addToListViewStyle = (Style)Application.Current.Resources["ItemDetailSelectViewDisabledStyle"];
                closeInnerViewStyle = (Style)Application.Current.Resources["ItemDetailCloseViewInnerDisabledStyle"];
                _addToListFlag = false;
            }

            AddToListButton.Style = addToListViewStyle;
            ItemCloseView.Content.Style = closeInnerViewStyle;
        }
    }
}
