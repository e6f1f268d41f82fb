/*
 * Loads the stores into the shared AppData.Stores list, fetching only click-and-collect stores and
 * only if the list is empty or null. It then tries to get the device location and sort the stores
 * nearest first. StoresPage reads the same shared list by tapped index, so the sorted list is
 * written back through Stores. Location failures leave the list unsorted without any message.
 * Other errors go to HandleUiException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Essentials;

namespace ScanPayGo.Pages.StoresMap
{
    class StoreModel : BaseModel
    {
        private readonly StoreService storeService;
        private CancellationTokenSource cts;

        public StoreModel()
        {
            storeService = new StoreService(new StoreRepository());
        }

        private bool isLoading;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// This property is a view over AppData.Stores and holds no copy, so a write here changes
        /// what every page reading AppData sees.
        /// </summary>
        public List<Store> Stores
        {
            get { return AppData.Stores; }
            set
            {
                AppData.Stores = value;
                NotifyPropertyChanged(nameof(Stores));
            }
        }

        /// <summary>
        /// It is async void, so callers cannot await it; errors are handled inside, and IsLoading
        /// tells the UI when it is done.
        /// </summary>
        public async void LoadStoresAsync()
        {
            try
            {
                IsLoading = true;

                // A cached list is reused, so a second call skips the service and only refreshes
                // distances and order.
                if(AppData.Stores == null || !AppData.Stores.Any())
                {
                    Stores = (await storeService.GetStoresAsync()).FindAll(x => x.IsClickAndCollect == true);
                }

                // The request uses medium accuracy and a one-second timeout. If no fix arrives,
                // location is null and the list keeps the order it was fetched in.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1));
                cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

                if (location != null)
                {
                    Store.Position shopperPosition = new Store.Position();
                    shopperPosition.Latitude = location.Latitude;
                    shopperPosition.Longitude = location.Longitude;

                    foreach(var store in AppData.Stores)
                    {
                        // Only click-and-collect stores get a new Distance; any other store keeps
                        // its previous value when sorting.
                        if(store.IsClickAndCollect)
                        {
                            Store.Position storePosition = new Store.Position();
                            storePosition.Longitude = store.Longitude;
                            storePosition.Latitude = store.Latitude;
                            var distance = store.CalculateDistance(shopperPosition, storePosition, Store.DistanceType.Kilometers);
                            store.Distance = distance;
                        }
                    }

                    // OrderBy gives a new list sorted by ascending Distance. For example, stores
                    // at 5.2, 0.8 and 3.1 km end up as 0.8, 3.1, 5.2, and stores with equal
                    // distances keep their relative order.
                    Stores = AppData.Stores.OrderBy(x => x.Distance).ToList();
                }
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
            catch (Exception ex)
            {
                // This is reached for any failure except the three location exceptions above,
                // which are ignored so a missing location does not block the list.
                HandleUiException(ex, AppResources.Error_Title, AppResources.Error_StoreModelLodingStoresMessage);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
