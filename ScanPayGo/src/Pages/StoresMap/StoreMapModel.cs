/*
 * Backs a store map page. LoadData fills the shared AppData.Stores cache from the store service
 * only when it is empty, keeping just click-and-collect stores, then builds one map pin per cached
 * store. Tapping a pin or its info window finds the matching store and sets SelectedStore, which
 * recomputes the driving distance from the device's last known location. DirectionsCommand opens
 * the platform map app at the selected store.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Location = Xamarin.Essentials.Location;

namespace ScanPayGo.Pages.StoresMap
{
    // ReSharper disable once InaccessibleBaseClass
    public class StoreMapModel : BaseModel
    {
        private ObservableCollection<Pin> pins;
        public ObservableCollection<Pin> Pins
        {
            get
            {
                return pins;
            }
            // The setter raises a change notification so a bound map sees the replacement
            // collection, not only items added later.
            private set
            {
                pins = value;
                NotifyPropertyChanged("Pins");
            }
        }

        private StoreService storeService;
        private bool isLoading;
        private Store selectedStore;
        private string selectedStoreDistance;
        private ICommand directionsCommand;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public Store SelectedStore
        {
            get 
            { 
                return selectedStore; 
            } 
            set
            {
                selectedStore = value;
                // UpdateDistance is async void and is not awaited, so SelectedStore is announced
                // before the distance may have been computed; the distance arrives through its own
                // notification.
                UpdateDistance();
                NotifyPropertyChanged("SelectedStore");
            } 
        }

        public string SelectedStoreDistance
        {
            get
            {
                return selectedStoreDistance; 
            }
            set
            {
                selectedStoreDistance = value;
                NotifyPropertyChanged("SelectedStoreDistance");
            }
        }

        public ICommand DirectionsCommand
        {
            get
            {
                return directionsCommand;
            }
            set
            {
                directionsCommand = value;
                NotifyPropertyChanged("DirectionsCommand");
            }
        }

        /// <summary>
        /// The service is created once per model, and the command is wired here so the page can
        /// bind to it immediately.
        /// </summary>
        public StoreMapModel()
        {
            storeService = new StoreService(new StoreRepository());
            DirectionsCommand = new Command(ShowDirections);
        }

        /// <summary>
        /// Opens the device's map app at the selected store's coordinates, labelled with its
        /// description; any exception from OpenAsync is swallowed so the page keeps running.
        /// </summary>
        private async void ShowDirections()
        {
            var location = new Location(SelectedStore.Latitude, SelectedStore.Longitude);
            var options = new MapLaunchOptions
            {
                Name = SelectedStore.Description,
            };

            try
            {
                await Xamarin.Essentials.Map.OpenAsync(location, options);
            }
            catch (Exception)
            {
                // No map application available to open
            }
        }

        public async Task LoadData()
        {
            // A fresh collection on each call means repeated loads replace the pins instead of
            // adding duplicates.
            Pins = new ObservableCollection<Pin>();
            // The service is queried only when the cache is null or empty; on failure the error is
            // shown and the cache keeps its previous value.
            if (AppData.Stores == null || !AppData.Stores.Any())
            {
                try
                {
                    IsLoading = true;
                    // "Click and Collect" if IsClickAndCollect == true
                    AppData.Stores = (await storeService.GetStoresAsync()).FindAll(x => x.IsClickAndCollect);
                }
                catch (Exception e)
                {
                    HandleUiException(e, AppResources.Error_Title, AppResources.Error_StoreModelLodingStoresMessage, "", null);
                }
                finally
                {
                    // Runs on success and failure alike, so the loading indicator is always
                    // cleared.
                    IsLoading = false;
                }
            }

            if (AppData.Stores != null)
            {
                foreach (var store in AppData.Stores)
                {
                    Pin myPin = new Pin()
                    {
                        Label = store.Description,
                        Address = store.Address.Address1,
                        Position = new Position(store.Latitude, store.Longitude),
                        Type = PinType.Place,
                    };

                    myPin.MarkerClicked += PinOnMarkerClicked;
                    // Tapping the marker and tapping its info window both go to the same handler.
                    myPin.InfoWindowClicked += PinOnMarkerClicked;

                    Pins.Add(myPin);
                }
            }
        }

        private void PinOnMarkerClicked(object sender, PinClickedEventArgs e)
        {
            // Suppresses the platform info window, since the selection is shown through
            // SelectedStore instead.
            e.HideInfoWindow = true;

            var pin = (Pin)sender;

            if (pin != null)
            {
                // Matches on the description and first address line copied into the pin; if two
                // stores share both values, the first wins, and no match sets null, which leaves
                // the distance at zero.
                SelectedStore = AppData.Stores.FirstOrDefault(x => x.Description == pin.Label && pin.Address == x.Address.Address1);
            }
        }

        private async void UpdateDistance()
        {
            // Resets to zero first so an earlier store's distance doesn't linger while the
            // location is fetched or if fetching fails.
            SelectedStoreDistance = string.Format(AppResources.StoreMapPage_Distance, "0");

            if (SelectedStore == null)
            {
                return;
            }

            try
            {
                // If no location is returned, reading its coordinates throws and the general catch
                // keeps the zero distance.
                var location = await Geolocation.GetLastKnownLocationAsync();
                var distance = SelectedStore.CalculateDistance(new Store.Position { Latitude = location.Latitude, Longitude = location.Longitude }, 
                    new Store.Position { Latitude = SelectedStore.Latitude, Longitude = SelectedStore.Longitude }, Store.DistanceType.Driving); 

                // One decimal place, so a distance of 3.456 is shown as "3.5".
                SelectedStoreDistance = string.Format(AppResources.StoreMapPage_Distance, distance.ToString("0.0"));
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                // Not supported on device
            }
            catch (FeatureNotEnabledException)
            {
                // Not enabled on device
            }
            catch (PermissionException)
            {
                // Permission not granted
            }
            catch (Exception)
            {
                // Unable to get location
            }
        }
    }
}
