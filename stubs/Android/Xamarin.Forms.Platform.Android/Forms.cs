// Stand-in for the Xamarin.Forms Android platform: Forms.Init and the activity that loads the app.
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The activity given to Init, which renderers get as their context.
        /// </summary>
        public static Context Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            HeadlessPlatform.Install();
            Context = activity;
            Registrar.RegisterRenderers(Device.GetAssemblies().SelectMany(HeadlessPlatform.ExportedRenderers).ToArray());
            IsInitialized = true;
        }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            HeadlessPlatform.Sync();
        }

        protected override void OnStart()
        {
            base.OnStart();
            HeadlessPlatform.Dispatcher.Run(() => application?.SendStart());
        }

        /// <summary>
        /// The top modal page, else the main page, gets the back press first; when it does not
        /// use it, a modal page is popped, and on the main page the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main == null)
            {
                base.OnBackPressed();
                return;
            }
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return;
            }
            if (!main.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }
}
