/*
 * Backs a settings screen where the service URL and key are shown, tested and saved to
 * preferences. The constructor starts LoadUrl without waiting, so the fields fill in about a
 * second later while IsLoading is on. Ping tries the entered values against the service without
 * saving them. SaveCurrentUrl writes them to preferences.
 */
using MelriVik.Omni.Infrastructure.Data.Omniservice.Utils;
using ScanPayGo.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.Settings
{
    class SettingsViewModel : BaseModel
    {
        private string serverUrl;
        public string ServerUrl
        {
            get => serverUrl;
            set
            {
                serverUrl = value;
                NotifyPropertyChanged();
            }
        }

        private string lsKey;
        public string LsKey
        {
            get => lsKey;
            set
            {
                lsKey = value;
                NotifyPropertyChanged();
            }
        }

        private bool serverUrlVisible;
        public bool ServerUrlVisible
        {
            get => serverUrlVisible;
            set
            {
                serverUrlVisible = value;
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
        
        /// <summary>
        /// Both strings put the app's version or build into localized templates from AppResources.
        /// </summary>
        public string VersionNr => string.Format(Strings.AppResources.SettingsPage_Version, AppInfo.VersionString);

        public string BuildNr => string.Format(Strings.AppResources.SettingsPage_Build, AppInfo.BuildString);

        public SettingsViewModel()
        {
            LoadUrl();
        }

        /// <summary>
        /// It is async void because the constructor cannot await it. The stored key is read with an
        /// empty default, and the URL with a built-in default used when none is stored.
        /// </summary>
        private async void LoadUrl()
        {
            ServerUrlVisible = true;
            IsLoading = true;
            await System.Threading.Tasks.Task.Delay(1000);
            ServerUrl = Utils.PreferenceUtils.GetString(Utils.PreferenceUtils.ServerUrl, "http://mobiledemo.example/commerceservice/ucjson.svc");
            LsKey = Utils.PreferenceUtils.GetString(Utils.PreferenceUtils.LsKey, string.Empty);
            IsLoading = false;
        }

        /// <summary>
        /// Nothing is saved while the URL is null. Once it is set, the key is written with it
        /// whatever its value.
        /// </summary>
        public void SaveCurrentUrl()
        {
            if (serverUrl != null)
            {
                Utils.PreferenceUtils.SetString(Utils.PreferenceUtils.ServerUrl, serverUrl);
                Utils.PreferenceUtils.SetString(Utils.PreferenceUtils.LsKey, lsKey);
            }
        }

        /// <summary>
        /// Points the shared ConfigStatic settings at the entered URL and key just for this ping.
        /// The finally block puts back the earlier values whether the ping succeeds or fails. The
        /// reply alert is posted to the main thread, so the restore can run before the alert
        /// appears.
        /// </summary>
        public async void Ping()
        {
            var urlBefore = MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.Url;
            var keyBefore = MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.LsKey;
            MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.Url = serverUrl;
            MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.LsKey = lsKey;
            IsLoading = true;
            try
            {
                var msg = await new MelriVik.Omni.Infrastructure.Data.Omniservice.Utils.Utils().PingServerAsync();

                Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("", msg, Strings.AppResources.App_Ok);
                });
            }
            catch (System.Exception ex)
            {
                HandleUiException(ex);
            }
            finally
            {
                MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.LsKey = keyBefore;
                MelriVik.Omni.Infrastructure.Data.Omniservice.Base.ConfigStatic.Url = urlBefore;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Resets the welcome-screen flag so that screen can show again, and clears the cached app
        /// data; the URL and key preferences are not written here.
        /// </summary>
        public void ClearData()
        {
            Utils.PreferenceUtils.SetBool(Utils.PreferenceUtils.WelcomeScreenShown, false);
            Utils.AppData.Clear();
        }
    }
}
