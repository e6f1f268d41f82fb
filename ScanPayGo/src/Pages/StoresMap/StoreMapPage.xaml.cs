/*
 * Shows store pins on a map and a store banner that sits in the lower half of the page. Each time
 * the page appears, it reloads the bound model's data, replaces the map pins and centres the map
 * on a pending selected store or on the last known device location. The banner's bounds follow the
 * page size, can be dragged down to dismiss the selection, and snap back into place afterwards.
 */
using ScanPayGo.Routing;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ScanPayGo.Utils;
using Xamarin.Essentials;

namespace ScanPayGo.Pages.StoresMap
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreMapPage
    {
        public StoreMapPage()
        {
            InitializeComponent();
            SizeChanged += (sender, e) => ResetStoreBanner();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Pins are read only after the load completes, so the map shows the freshly loaded
            // set.
            await ((StoreMapModel)BindingContext).LoadData();

            Map.Pins.Clear();
            foreach (var pin in ((StoreMapModel)BindingContext).Pins)
            {
                Map.Pins.Add(pin);
            }

            //move to selected store
            if (AppData.SelectedStore != null)
            {
                Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(AppData.SelectedStore.Latitude, AppData.SelectedStore.Longitude), Distance.FromKilometers(1)));
                // The selection is consumed here, so the next appearance falls back to the device
                // location.
                AppData.SelectedStore = null;
            }
            else
            {
                try
                {
                    // A null result throws on the next line and lands in the general catch,
                    // leaving the map where it was.
                    var lastKnownLocation = await Geolocation.GetLastKnownLocationAsync();
                    Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lastKnownLocation.Latitude, lastKnownLocation.Longitude), Distance.FromKilometers(1)));
                }
                catch (FeatureNotSupportedException)
                {
                }
                catch (FeatureNotEnabledException)
                {
                }
                catch (PermissionException)
                {
                }
                catch (Exception)
                {
                    // Unable to get location
                }
            }
            

            // Bounds may not be laid out yet when nothing was awaited; SizeChanged sets the banner
            // again once they are.
            ResetStoreBanner();
        }

        private async void FindStoresButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.StorePage));
        }

        private void ResetStoreBanner()
        {
            // With an 400x800 page, the banner spans y 400 to 800, the close area spans the top
            // 400, and the 48-high drag strip starts at x 66.7 with width 266.7.
            AbsoluteLayout.SetLayoutBounds(StoreView, new Rectangle(0, Bounds.Height / 2, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(StoreCloseView, new Rectangle(0, 0, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(StoreGestureView, new Rectangle(Bounds.Width / 6, (Bounds.Height / 2), (Bounds.Width * 2) / 3, 48));
        }
        private void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                // Map scrolling is turned off so the pan moves the banner instead of the map.
                Map.HasScrollEnabled = false;
            }

            if (e.StatusType == GestureStatus.Running)
            {
                // Only downward drags move the banner; upward drags leave it in place.
                if (e.TotalY >= 0)
                {
                   AbsoluteLayout.SetLayoutBounds(StoreView, new Rectangle(0, (Bounds.Height / 2) + e.TotalY, Bounds.Width, Bounds.Height / 2));
                }

                Console.WriteLine(e.TotalX.ToString() + ", " + e.TotalY.ToString());
            }

            if (e.StatusType == GestureStatus.Completed)
            {
                Map.HasScrollEnabled = true;

                // With height 800, a banner dragged to Y 470 is 70 below its rest position and
                // clears the selection; at Y 450 it stays.
                if (StoreView.Bounds.Y - Bounds.Height / 2 > 60)
                {
                    ((StoreMapModel) BindingContext).SelectedStore = null;
                }
                // The banner always snaps back to its rest position, whether or not the selection
                // was cleared.
                AbsoluteLayout.SetLayoutBounds(StoreView, new Rectangle(0, (Bounds.Height / 2), Bounds.Width, Bounds.Height / 2));
            }
        }
        private void StoreCloseView_OnTapped(object sender, EventArgs e)
        {
            ((StoreMapModel)BindingContext).SelectedStore = null;
        }
    }
}
