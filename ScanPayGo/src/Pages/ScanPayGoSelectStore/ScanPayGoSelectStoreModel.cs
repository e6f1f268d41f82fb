/*
 * Backs a store-selection screen. It finds the phone's position, measures the distance to each
 * cached click-and-collect store, and picks the nearest one when it lies within 0.21 km; otherwise
 * it offers a list the user picks from. The store cache lives in AppData.Stores, which the Stores
 * property reads and writes directly, so every instance shares it. Once SelectedStore is set,
 * LoadScanPayGoAppData fetches that store's setup for the rest of the app. The boolean properties
 * raise change notifications that decide which parts of the screen are visible.
 */
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ScanPayGoSelectStore
{
    public class ScanPayGoSelectStoreModel : BaseModel
    {
        private StoreService storeService;
        /// <summary>
        /// A new source is made on each DistanceFromStore call, and its token goes to the location
        /// request.
        /// </summary>
        private CancellationTokenSource cts;

        private bool inRangeOfStore;
        public bool InRangeOfStore
        {
            get => inRangeOfStore;
            set
            {
                inRangeOfStore = value;
                NotifyPropertyChanged();
            }
        }

        private ICommand showListOfStores;
        public ICommand ShowListOfStores
        {
            get => showListOfStores;
            set
            {
                showListOfStores = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Has no field of its own, so a value set here is the same cache that DistanceFromStore
        /// and LoadStores read; the setter only adds the change notification.
        /// </summary>
        public List<Store> Stores
        {
            get => AppData.Stores;
            set
            {
                AppData.Stores = value;
                NotifyPropertyChanged();
            }
        }

        private bool storeFound;
        public bool StoreFound
        {
            get => storeFound;
            set
            {
                storeFound = value;
                NotifyPropertyChanged();
            }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged();
            }
        }

        private bool showShowListOfStores;
        public bool ShowShowListOfStores
        {
            get => showShowListOfStores;
            set
            {
                showShowListOfStores = value;
                NotifyPropertyChanged();
            }
        }

        private SetupService setupService;
        private Store selectedStore;

        public Store SelectedStore
        {
            get => selectedStore;
            set
            {
                selectedStore = value;
                NotifyPropertyChanged();
            }
        }

        private bool showImages;
        public bool ShowImages
        {
            get => showImages;
            set
            {
                showImages = value;
                NotifyPropertyChanged();
            }
        }

        private bool showAddCreditCard;
        public bool ShowAddCreditCard
        {
            get => showAddCreditCard;
            set
            {
                showAddCreditCard = value;
                NotifyPropertyChanged();
            }
        }

        public ScanPayGoSelectStoreModel()
        {
            setupService = new SetupService(new Infrastructure.Data.Omniservice.ScanPayGo.Setup.SetupRepository());
            storeService = new StoreService(new StoreRepository());
            ShowListOfStores = new Command(DisplayListOfStores);
        }

        /// <summary>
        /// Switches the screen to list mode. LoadStores is async void, so it returns at its first
        /// await, and the flags below are set while the store request may still be running; its
        /// finally later resets IsLoading.
        /// </summary>
        public void DisplayListOfStores()
        {
            if (AppData.Stores == null)
                LoadStores();
            else
            {
                // Assigning the cache to itself changes no data but raises the Stores
                // notification, so a bound list refreshes.
                Stores = AppData.Stores;
            }

            ShowShowListOfStores = true;
            IsLoading = false;
            StoreFound = false;
            InRangeOfStore = false;
            ShowImages = false;
        }

        /// <summary>
        /// Any failure shows the setup error dialog, returns false and leaves the earlier AppData
        /// values as they were. This includes a null SelectedStore, whose Id access throws inside
        /// the try.
        /// </summary>
        public async Task<bool> LoadScanPayGoAppData()
        {
            try
            {
                ScanPayGoSetup setup = await setupService.GetScanPayGoSetupAsync(SelectedStore.Id);

                if (setup == null)
                {
                    // A null setup is turned into an exception so it takes the same error-dialog
                    // path as a failed request.
                    throw new NullReferenceException();
                }

                // The store is recorded only after a setup is known to be present, and the setup
                // goes to both AppData and ScanPayGoAppData.
                AppData.ScanPayGoAppSetup = setup;
                ScanPayGoAppData.AppSetup = setup;
                AppData.ScanPayGoStore = SelectedStore;
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ScanPayGoSelectStorePage_SetupErrorTitle, AppResources.ScanPayGoSelectStorePage_SetupErrorMessage, AppResources.App_Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches only when location permission is already granted and the cache is null or empty;
        /// it never asks for permission itself. When either check fails, no code here resets
        /// IsLoading.
        /// </summary>
        public async void LoadStores()
        {
            IsLoading = true;

            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                if (AppData.Stores == null || !AppData.Stores.Any())
                {
                    try
                    {
                        // Only click-and-collect stores are kept. A failed load is shown and
                        // leaves the cache as it was.
                        Stores = (await storeService.GetStoresAsync()).FindAll(x => x.IsClickAndCollect);
                    }
                    catch (Exception ex)
                    {
                        HandleUiException(ex, AppResources.Error_Title, AppResources.Error_StoreModelLodingStoresMessage);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a store lies within 0.21 km, after making it SelectedStore.
        /// Without permission it asks once and, if granted, starts over. A denied request, no
        /// location fix or no stores ends with IsLoading false and a false result.
        /// </summary>
        public async Task<bool> DistanceFromStore() 
        {
            IsLoading = true;
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                // A one-second timeout keeps the screen from waiting long for a fix; no location,
                // also with location switched off, ends the loading with false.
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1));
                cts = new CancellationTokenSource();
                Location location = null;
                try
                {
                    location = await Geolocation.GetLocationAsync(request, cts.Token);
                }
                catch (Exception)
                {
                }

                if (location == null)
                {
                    IsLoading = false;
                    return false;
                }

                if (AppData.Stores == null || !AppData.Stores.Any())
                {
                    try
                    {
                        // This writes the cache directly, so no Stores notification is raised. A
                        // failed request leaves the cache empty, and the distance block below is
                        // skipped.
                        AppData.Stores = (await storeService.GetStoresAsync()).FindAll(x => x.IsClickAndCollect);
                    }
                    catch (Exception ex)
                    {
                        HandleUiException(ex);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }

                var positionPhone = new Store.Position
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                };

                if (AppData.Stores != null && AppData.Stores.Any())
                {
                    foreach (var store in AppData.Stores)
                    {
                        var storePosition = new Store.Position
                        {
                            Longitude = store.Longitude,
                            Latitude = store.Latitude
                        };

                        // Each store's Distance, in kilometres, is overwritten on every call.
                        double distance = store.CalculateDistance(positionPhone, storePosition, Store.DistanceType.Kilometers);
                        store.Distance = distance;
                    }

                    // Aggregate starts from the first store and keeps the smaller distance, and
                    // ties keep the earlier store: distances 0.5, 0.2, 0.2 pick the second. The
                    // Any() check above keeps Aggregate off an empty list, on which it would
                    // throw.
                    var nearestStore = AppData.Stores.Aggregate((curMin, x) => (curMin == null || x.Distance < curMin.Distance) ? x : curMin);

                    IsLoading = false;

                    // A nearest store at 0.15 km is selected; one at 0.30 km is not.
                    if (nearestStore.Distance < 0.21)
                    {
                        SelectedStore = nearestStore;

                        InRangeOfStore = true;
                        StoreFound = false;
                        ShowImages = true;
                        return true;
                    }
                    else
                    {
                        // Out of range: the selection is cleared, StoreFound is set, and the
                        // method goes on to return false.
                        ShowImages = true;
                        SelectedStore = null;
                        InRangeOfStore = false;
                        StoreFound = true;
                    }
                }
            }
            else if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == Xamarin.Essentials.PermissionStatus.Granted)
            {
                // The retry checks the status again and now takes the granted branch.
                return await DistanceFromStore();
            }

            IsLoading = false;
            return false;
        }
    }
}
