/*
 * Backs the store-selection page: lists click-and-collect stores sorted by distance from the
 * device, preselects the nearest, and loads the scan-and-go setup for the chosen store. The list
 * lives in AppData.Stores, so it is shared across model instances and reused on later visits
 * instead of fetched again. SelectedStore must be set before LoadScanPayGoAppData runs; with no
 * store selected, that call fails and shows the setup error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Essentials;
using ScanPayGoSetupRepository = Infrastructure.Data.Omniservice.ScanPayGo.Setup.SetupRepository;

namespace ScanPayGo.Pages.OpenGate
{
    public class OpenGateModel : BaseModel
    {
        readonly StoreService storeService;
        CancellationTokenSource cts;

        bool isLoading;
        readonly SetupService setupService;
        private Store selectedStore;

        private bool showListOfStores, showLocationBasedStore, closeStoreFeatureFlag;
        private bool showAddCreditCard;

        /// <summary>
        /// Has no field of its own: assigning here replaces the shared AppData list and notifies
        /// bindings.
        /// </summary>
        public List<Store> Stores
        {
            get => AppData.Stores;

            set
            {
                AppData.Stores = value;
                NotifyPropertyChanged(nameof(Stores));
            }
        }

        public bool ShowListOfStores
        {
            get
            {
                return showListOfStores;
            }
            set
            {
                showListOfStores = value;

                NotifyPropertyChanged(nameof(ShowListOfStores));
            }
        }

        public bool ShowLocationBasedStore
        {
            get => showLocationBasedStore;
            set
            {
                showLocationBasedStore = value;

                NotifyPropertyChanged(nameof(ShowLocationBasedStore));
            }
        }

        public bool ShowAddCreditCard
        {
            get => showAddCreditCard;
            set
            {
                showAddCreditCard = value;

                NotifyPropertyChanged(nameof(ShowAddCreditCard));
            }
        }

        public bool CloseStoreFeatureFlag
        {
            get => closeStoreFeatureFlag;
            set
            {
                closeStoreFeatureFlag = value;
                NotifyPropertyChanged(nameof(CloseStoreFeatureFlag));
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        public Store SelectedStore
        {
            get => selectedStore;
            set
            {
                selectedStore = value;
                NotifyPropertyChanged(nameof(SelectedStore));
            }
        }

        public OpenGateModel()
        {
            setupService = new SetupService(new ScanPayGoSetupRepository());
            storeService = new StoreService(new StoreRepository());
        }

        /// <summary>
        /// Returns true only when a setup came back and was stored. On any failure it shows the
        /// setup error popup and returns false, leaving AppData untouched.
        /// </summary>
        public async Task<bool> LoadScanPayGoAppData()
        {
            try
            {
                // A null selectedStore throws here and is caught below like any other failure.
                var scanPayGoSetup = await setupService.GetScanPayGoSetupAsync(selectedStore.Id);
                
                if (scanPayGoSetup == null)
                {
                    // Turns an empty result into an exception so it takes the same error path as a
                    // failed call.
                    throw new NullReferenceException();
                }
                
                AppData.ScanPayGoAppSetup = scanPayGoSetup;
                ScanPayGoAppData.AppSetup = scanPayGoSetup;
                AppData.ScanPayGoStore = selectedStore;
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ScanPayGoSelectStorePage_SetupErrorTitle, 
                    AppResources.ScanPayGoSelectStorePage_SetupErrorMessage, AppResources.App_Ok);
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// async void, so callers cannot await it; they observe IsLoading and the Stores and
        /// SelectedStore notifications instead. If permission is already granted, it loads from the
        /// cache or the server. If permission is newly granted, it re-enters. If permission is
        /// refused, it shows whatever list is cached.
        /// </summary>
        public async void LoadStores()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                IsLoading = true;

                // Only fetches when nothing is cached; an empty list counts as nothing.
                if (AppData.Stores == null || !AppData.Stores.Any())
                {
                    try
                    {
                        // Writes straight to AppData rather than through Stores, so no change is
                        // raised until the sorted list is assigned.
                        AppData.Stores = (await storeService.GetStoresAsync()).FindAll(x => x.IsClickAndCollect);

                        // Medium accuracy with a one-second timeout keeps the wait short; if no
                        // location comes back, Stores and SelectedStore stay unset and the shared
                        // list is fetched again next time, when the distances can be computed.
                        var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1));

                        cts = new CancellationTokenSource();
                        var location = await Geolocation.GetLocationAsync(request, cts.Token);

                        if (location != null)
                        {
                            var currentPosition = new Store.Position
                            {
                                Latitude = location.Latitude,
                                Longitude = location.Longitude
                            };

                            foreach (var store in AppData.Stores)
                            {
                                if (!store.IsClickAndCollect) continue;

                                var storePosition = new Store.Position
                                {
                                    Longitude = store.Longitude,
                                    Latitude = store.Latitude
                                };

                                // The distance is stored on the store so later sorts from the
                                // cache can reuse it.
                                var distanceInKm =
                                    store.CalculateDistance(currentPosition, storePosition, Store.DistanceType.Km);

                                store.Distance = distanceInKm;
                            }

                            // Assigning through Stores replaces the cache with the sorted copy.
                            // For example, stores at 3.2 km and 0.8 km become [0.8, 3.2], and the
                            // 0.8 km store is preselected. An empty list leaves SelectedStore
                            // null.
                            Stores = AppData.Stores.OrderBy(x => x.Distance).ToList();
                            SelectedStore = Stores.FirstOrDefault();
                        }
                        else
                        {
                            AppData.Stores = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The shared list is fetched again next time.
                        AppData.Stores = null;
                        // Both texts are non-empty, so they are shown unless the exception carries
                        // a status code that BaseModel maps to its own text.
                        HandleUiException(ex, AppResources.Error_Title, AppResources.Error_StoreModelLodingStoresMessage);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
                else
                {
                    // Cached stores keep the distances computed when they were fetched; nothing is
                    // recomputed for the current position.
                    Stores = AppData.Stores.OrderBy(x => x.Distance).ToList();
                    SelectedStore = Stores.FirstOrDefault();
                    IsLoading = false;
                }
            }
            else if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                // Starts over so the status check at the top runs again.
                LoadStores();
            }
            else
            {
                // Without permission nothing is fetched. A cached list is shown sorted by its
                // stored distances; with no cache, Stores and SelectedStore become null.
                Stores = AppData.Stores?.OrderBy(x => x.Distance).ToList();
                SelectedStore = Stores?.FirstOrDefault();
            }
        }
    }
}
