// Stand-in for the Android platform (Android.App): the application and the activities that the host starts, and the results they hand back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        private static Application current;

        public Application()
        {
            current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
            : this()
        {
        }

        /// <summary>
        /// The application of this process.
        /// </summary>
        public static Context Context => current;

        /// <summary>
        /// What the system calls when it creates the application, before any activity.
        /// </summary>
        public void PerformCreate()
        {
            OnCreate();
        }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// An activity started for a result hands it back to the activity that started it when it
    /// finishes; one that finishes without setting a result answers Canceled, as on Android.
    /// </summary>
    public class Activity : Context
    {
        private Activity caller;
        private int callerRequestCode;
        private SynchronizationContext callerContext;
        private Result resultCode = Result.Canceled;
        private Intent resultData;

        /// <summary>
        /// The intent that started the activity.
        /// </summary>
        public Intent Intent { get; set; }

        /// <summary>
        /// What the system calls when it creates the activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Every permission is granted on this device, so the answer comes back granted.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var grantResults = permissions.Select(p => CheckSelfPermission(p)).ToArray();
            Post(SynchronizationContext.Current, () => OnRequestPermissionsResult(requestCode, permissions, grantResults));
        }

        /// <summary>
        /// Creates the activity that the intent names and lets it run; its result comes back to
        /// OnActivityResult with the request code when it finishes.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent?.Component == null)
            {
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component, true);
            activity.Intent = intent;
            activity.caller = this;
            activity.callerRequestCode = requestCode;
            activity.callerContext = SynchronizationContext.Current;
            activity.PerformCreate(null);
            activity.PerformStart();
        }

        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, int flagsMask, int flagsValues, int extraFlags)
        {
            StartActivityForResult(intent.Intent, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public virtual void Finish()
        {
            var activity = caller;
            caller = null;
            if (activity != null)
            {
                Post(callerContext, () => activity.OnActivityResult(callerRequestCode, resultCode, resultData));
            }
        }

        /// <summary>
        /// Runs the work later on the UI thread, as Android delivers results; at once when there
        /// is no UI thread.
        /// </summary>
        private static void Post(SynchronizationContext context, Action action)
        {
            if (context == null)
            {
                action();
                return;
            }
            context.Post(_ => action(), null);
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        public PendingIntent(Intent intent)
        {
            IntentSender = new IntentSender(intent);
        }

        public IntentSender IntentSender { get; }
    }

    /// <summary>
    /// Screens of other apps that wait for the user, such as a sign-in asking for the account:
    /// the host shows their titles and answers them with the user's text.
    /// </summary>
    public static class UserRequests
    {
        /// <summary>
        /// Oldest first.
        /// </summary>
        public static List<UserRequest> Pending { get; } = new List<UserRequest>();

        public static void Ask(string title, Action<string> answer)
        {
            Pending.Add(new UserRequest(title, answer));
        }
    }

    public class UserRequest
    {
        private readonly Action<string> answer;

        public UserRequest(string title, Action<string> answer)
        {
            Title = title;
            this.answer = answer;
        }

        public string Title { get; }

        public void Answer(string text)
        {
            UserRequests.Pending.Remove(this);
            answer(text);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool UsesCleartextTraffic { get; set; }
    }
}
