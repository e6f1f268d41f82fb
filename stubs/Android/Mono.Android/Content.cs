// Stand-in for the Android platform (Android.Content): contexts, intents and the broadcasts that registered receivers get.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public Context ApplicationContext => Application.Context;

        /// <summary>
        /// Every permission is granted on this device.
        /// </summary>
        public Permission CheckSelfPermission(string permission)
        {
            return Permission.Granted;
        }

        /// <summary>
        /// The receiver stays registered for the life of the process.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add((receiver, filter));
            }
            return null;
        }

        /// <summary>
        /// Hands the intent to every registered receiver whose filter has its action, later on the
        /// UI thread when called there.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> matching;
            lock (receivers)
            {
                matching = receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            }
            var context = SynchronizationContext.Current;
            foreach (var receiver in matching)
            {
                if (context == null)
                {
                    receiver.OnReceive(this, intent);
                }
                else
                {
                    context.Post(_ => receiver.OnReceive(this, intent), null);
                }
            }
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public void AddAction(string action)
        {
            actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return actions.Contains(action);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// An intent for the activity class given.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        /// <summary>
        /// The activity class the intent starts.
        /// </summary>
        public Type Component { get; }

        /// <summary>
        /// Null until an extra is put.
        /// </summary>
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            (Extras ??= new Bundle()).PutObject(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras?.GetString(name);
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return Extras?.GetObject(name) as Java.Lang.Object;
        }

        public object GetSerializableExtra(string name)
        {
            return Extras?.GetObject(name);
        }
    }

    public class IntentSender : Java.Lang.Object
    {
        public IntentSender(Intent intent)
        {
            Intent = intent;
        }

        /// <summary>
        /// The intent that sending starts.
        /// </summary>
        public Intent Intent { get; }

        public class SendIntentException : Java.Lang.Exception
        {
            public SendIntentException(string message)
                : base(message)
            {
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}
