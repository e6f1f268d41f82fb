/*
 * Asks the store's security service to accept a fresh door code and, once it does, shows that code
 * as a QR image with a countdown that pops the page when it runs out. Each of the three public
 * entry points makes a new GUID code, requests location permission, tries to read a position
 * within five seconds and sends code, store id, position text and user id to OpenGateAsync; they
 * differ only in the two boolean flags. An empty error string means success: OpenDoorCode is set
 * for binding and StartTimer begins one-second ticks through which CountDown shrinks TotalSeconds.
 * IsLoading is true while a request runs.
 */
using System;
using System.Threading;
using ScanPayGo.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Common;
using MelriVik.Omni.Domain.Services.ScanPayGo.Security;
using Infrastructure.Data.Omniservice.ScanPayGo.Security;
using ScanPayGo.Utils;

namespace ScanPayGo.Extensions.OpenGate
{
    public class OpenGateQrCodeModel : BaseModel
    {
        private string openDoorCode;
        /// <summary>
        /// Starts at 15 minutes (0 days, 0 hours, 15 minutes, 0 seconds), which is 900 one-second
        /// ticks; only the constructor sets it, so a countdown started by a later code continues
        /// from whatever is left.
        /// </summary>
        private TimeSpan totalSeconds = new TimeSpan(0, 0, 15, 0);
        private Timer time;
        /// <summary>
        /// Holds the timer created by StartTimer that drives CountDown, so StopTimer can end it.
        /// </summary>
        private Timer aTimer;

        SecurityService securityService;

        public TimeSpan TotalSeconds
        {
            get => totalSeconds;
            set
            {
                totalSeconds = value;
                NotifyPropertyChanged("TotalSeconds");
            }
        }
        /// <summary>
        /// A new 500 by 500 options object is returned on every read, sizing the QR image.
        /// </summary>
        public ZXing.Common.EncodingOptions BarcodeOptions
        {
            get
            {
                return new ZXing.Common.EncodingOptions { Height = 500, Width = 500 };
            }
        }

        public Timer Time
        {
            get => time;
            set
            {
                time = value;
                NotifyPropertyChanged("Time");
            }
        }

        /// <summary>
        /// Replaced on every location lookup and passed to GetLocationAsync.
        /// </summary>
        private CancellationTokenSource cts;
        bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public string OpenDoorCode
        {
            get => openDoorCode;
            set
            {
                openDoorCode = value;
                NotifyPropertyChanged("OpenDoorCode");
            }
        }

        #region Constructors
        public OpenGateQrCodeModel()
        {
            securityService = new SecurityService(new SecurityRepository());
            // Assigning through the property raises the TotalSeconds change notification for the
            // starting value.
            TotalSeconds = totalSeconds;
        }
        #endregion
        #region Methods

        public void StartTimer()
        {
            // Ticks every second, and each tick calls CountDown.
            aTimer = new Timer(TimeSpan.FromSeconds(1), () => { CountDown(); });
            aTimer.Start();
        }

        /// <summary>
        /// Does nothing when no timer was started, e.g. when the gate did not take the code.
        /// </summary>
        public void StopTimer()
        {
            aTimer?.Stop();
        }

        /// <summary>
        /// Each tick takes one second off the display. Once the value is exactly zero, the timer
        /// stops and the current page is popped instead.
        /// </summary>
        async void CountDown()
        {
            // substract time
            if (totalSeconds.TotalSeconds == 0)
            {
                // From the starting 900 seconds, the value reaches zero on the 900th tick, and the
                // 901st tick stops the timer and pops the page.
                StopTimer();
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();

            }
            else
            {
                // Assigning through the property raises the notification that refreshes the
                // displayed time.
                TotalSeconds = totalSeconds.Subtract(TimeSpan.FromSeconds(1));
            }
        }

        /// <summary>
        /// Async void, so the caller regains control at the first await and cannot wait for the
        /// outcome; IsLoading is the progress signal. Passes the flags false, true to OpenGateAsync
        /// and, unlike the two leaving methods, creates a new SecurityService before the request.
        /// </summary>
        public async void StartShoppingQRCode()
        {
            IsLoading = true;
            var qrCode = GenerateDoorCode();
            securityService = new SecurityService(new SecurityRepository());
            string openGateError = "";

            // The permission is asked for when not yet granted. When it is refused, no gate
            // request is made, no code is shown and IsLoading is not reset.
            if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                try
                {
                    // Medium accuracy with a five-second timeout; when GetLocationAsync returns
                    // null, the request is sent with an empty position string.
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
                    cts = new CancellationTokenSource();

                    var location = await Geolocation.GetLocationAsync(request, cts.Token);
                    // The position text looks like Latitude: 10.5, Longitude: 20.25, and the user
                    // id is the logged-on user's Id, or an empty string when nobody is logged on.
                    // A null AppData.ScanPayGoStore throws here and lands in the catch below.
                    if (location != null)
                        if (AppData.UserLoggedOn != null)
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", AppData.UserLoggedOn.Id, false, true);

                        }
                        else
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", "", false, true);

                        }
                    else
                    if (AppData.UserLoggedOn != null)
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", AppData.UserLoggedOn.Id, false, true);
                    }
                    else
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", "", false, true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in locating or in the gate request goes to HandleUiException;
                    // IsLoading is cleared, and no code is shown and no timer started.
                    HandleUiException(ex);
                    IsLoading = false;
                    return;
                }


                // The service signals success with a null or empty error; any other text becomes
                // the alert message, and OpenDoorCode keeps its previous value.
                if (string.IsNullOrEmpty(openGateError))
                {
                    OpenDoorCode = qrCode;
                    StartTimer();
                }
                else
                {
                    // The alert is awaited, so IsLoading stays true until the user dismisses it.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Strings.AppResources.ResourceManager.GetString("OpenGateQrCodePage_OpenDoorDidntWork"), openGateError, Strings.AppResources.ResourceManager.GetString("App_Ok"), Strings.AppResources.ResourceManager.GetString("App_Cancel"), FlowDirection.LeftToRight);
                }

                IsLoading = false;
            }
        }

        /// <summary>
        /// Same flow as StartShoppingQRCode with the flags false, false, but it reuses the
        /// SecurityService created in the constructor; when location permission is refused nothing
        /// is sent and IsLoading stays true.
        /// </summary>
        public async void LeavingShopAfterTransactionQrCode()
        {
            IsLoading = true;
            var qrCode = GenerateDoorCode();

            string openGateError = "";

            if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                try
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
                    cts = new CancellationTokenSource();

                    var location = await Geolocation.GetLocationAsync(request, cts.Token);
                    if (location != null)
                        if (AppData.UserLoggedOn != null)
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", AppData.UserLoggedOn.Id, false, false);

                        }
                        else
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", "", false, false);

                        }
                    else
                    if (AppData.UserLoggedOn != null)
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", AppData.UserLoggedOn.Id, false, false);
                    }
                    else
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", "", false, false);
                    }
                }
                catch (Exception ex)
                {
                    HandleUiException(ex);
                    IsLoading = false;
                    return;
                }

                // Success shows the code and starts a new countdown from whatever TotalSeconds
                // holds.
                if (string.IsNullOrEmpty(openGateError))
                {
                    OpenDoorCode = qrCode;
                    StartTimer();
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Strings.AppResources.ResourceManager.GetString("OpenGateQrCodePage_OpenDoorDidntWork"), openGateError, Strings.AppResources.ResourceManager.GetString("App_Ok"), Strings.AppResources.ResourceManager.GetString("App_Cancel"), FlowDirection.LeftToRight);
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same flow with the flags true, false and the constructor's SecurityService; when
        /// permission is refused nothing is sent and IsLoading stays true.
        /// </summary>
        public async void LeavingShopWithoutTransactionQrCode()
        {
            IsLoading = true;
            var qrCode = GenerateDoorCode();

            string openGateError = "";

            if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                try
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
                    cts = new CancellationTokenSource();

                    var location = await Geolocation.GetLocationAsync(request, cts.Token);
                    if (location != null)
                        if (AppData.UserLoggedOn != null)
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", AppData.UserLoggedOn.Id, true, false);
                        }
                        else
                        {
                            openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, $"Latitude: {location.Latitude}, Longitude: {location.Longitude}", "", true, false);
                        }
                    else
                    if (AppData.UserLoggedOn != null)
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", AppData.UserLoggedOn.Id, true, false);
                    }
                    else
                    {
                        openGateError = await securityService.OpenGateAsync(qrCode, AppData.ScanPayGoStore.Id, "", "", true, false);
                    }
                }
                catch (Exception ex)
                {
                    HandleUiException(ex);
                    IsLoading = false;
                    return;
                }

                // On failure the alert shows the service's error text, and IsLoading clears only
                // after the alert closes.
                if (string.IsNullOrEmpty(openGateError))
                {
                    OpenDoorCode = qrCode;
                    StartTimer();
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Strings.AppResources.ResourceManager.GetString("OpenGateQrCodePage_OpenDoorDidntWork"), openGateError, Strings.AppResources.ResourceManager.GetString("App_Ok"), Strings.AppResources.ResourceManager.GetString("App_Cancel"), FlowDirection.LeftToRight);
                }
                IsLoading = false;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// A new GUID per request, in its 36-character hyphenated form, so each gate request and QR
        /// image carries a different code.
        /// </summary>
        string GenerateDoorCode()
        {
            return Guid.NewGuid().ToString();
        }
        #endregion

    }
}
