// Stand-in for the Facebook SDK for Android: log-in, whose screen asks the host for the account's e-mail address, and the Graph API "me" request that answers for that account.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static bool IsInitialized { get; private set; }

        public static void SdkInitialize(Context applicationContext)
        {
            IsInitialized = true;
        }
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message)
            : base(message)
        {
        }
    }

    public interface IFacebookCallback
    {
        void OnSuccess(Java.Lang.Object result);

        void OnCancel();

        void OnError(FacebookException error);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create()
        {
            return new CallbackManager();
        }
    }

    /// <summary>
    /// Hands the log-in screen's result to the callbacks registered for its request code.
    /// </summary>
    internal class CallbackManager : ICallbackManager
    {
        private readonly Dictionary<int, Func<int, Intent, bool>> callbacks = new Dictionary<int, Func<int, Intent, bool>>();

        public void RegisterCallback(int requestCode, Func<int, Intent, bool> callback)
        {
            callbacks[requestCode] = callback;
        }

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            return callbacks.TryGetValue(requestCode, out var callback) && callback(resultCode, data);
        }
    }

    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string email)
        {
            Email = email;
            UserId = UserIdOf(email);
            // The token is a new random value at each log-in and no server checks it, unlike a
            // real Facebook token.
            Token = Guid.NewGuid().ToString("N");
        }

        public string Token { get; }

        /// <summary>
        /// Facebook's number for the account; the same e-mail address always has the same one.
        /// </summary>
        public string UserId { get; }

        internal string Email { get; }

        private static string UserIdOf(string email)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()));
            return (BitConverter.ToUInt64(hash, 0) % 10000000000000000UL).ToString();
        }
    }

    public class GraphResponse : Java.Lang.Object
    {
    }

    public class GraphRequestAsyncTask : Java.Lang.Object
    {
    }

    public class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken accessToken;
        private readonly IGraphJSONObjectCallback callback;

        private GraphRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            this.accessToken = accessToken;
            this.callback = callback;
        }

        public Bundle Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            return new GraphRequest(accessToken, callback);
        }

        /// <summary>
        /// Answers with the fields asked for of the token's account, later on the UI thread.
        /// </summary>
        public GraphRequestAsyncTask ExecuteAsync()
        {
            var me = new JSONObject();
            foreach (var field in (Parameters?.GetString("fields") ?? "id,name").Split(','))
            {
                switch (field.Trim())
                {
                    case "id":
                        me.Put("id", accessToken.UserId);
                        break;
                    case "name":
                        // The name is the part of the address before the at sign, where the real
                        // Graph API answers the profile's name; fields other than id, name and
                        // email are skipped without error.
                        me.Put("name", accessToken.Email.Split('@')[0]);
                        break;
                    case "email":
                        me.Put("email", accessToken.Email);
                        break;
                }
            }
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                callback.OnCompleted(me, new GraphResponse());
            }
            else
            {
                context.Post(_ => callback.OnCompleted(me, new GraphResponse()), null);
            }
            return new GraphRequestAsyncTask();
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject @object, GraphResponse response);
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        /// <summary>
        /// The request code the log-in screen is started with.
        /// </summary>
        public const int LoginRequestCode = 0xface;

        public static LoginManager Instance { get; } = new LoginManager();

        public AccessToken CurrentAccessToken { get; private set; }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).RegisterCallback(LoginRequestCode, (resultCode, data) =>
            {
                var email = data?.GetStringExtra(FacebookActivity.ExtraEmail);
                if (resultCode == (int)Result.Ok && !string.IsNullOrEmpty(email))
                {
                    CurrentAccessToken = new AccessToken(email);
                    callback.OnSuccess(new LoginResult(CurrentAccessToken));
                }
                else
                {
                    callback.OnCancel();
                }
                return true;
            });
        }

        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            // The permissions are ignored here, while the real SDK asks the user to grant them.
            activity.StartActivityForResult(new Intent(activity, typeof(FacebookActivity)), LoginRequestCode);
        }

        public void LogOut()
        {
            CurrentAccessToken = null;
        }
    }

    /// <summary>
    /// The log-in screen: it waits for the host, whose answer is the e-mail address to log in
    /// with, or "cancel".
    /// </summary>
    internal class FacebookActivity : Activity
    {
        public const string ExtraEmail = "facebook.email";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UserRequests.Ask("Facebook log-in: answer an e-mail address or cancel", answer =>
            {
                if (!string.IsNullOrWhiteSpace(answer) && answer.Trim() != "cancel")
                {
                    SetResult(Result.Ok, new Intent().PutExtra(ExtraEmail, answer.Trim()));
                }
                Finish();
            });
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    /// <summary>
    /// The "Continue with Facebook" button: a click goes to its listener and then starts the
    /// log-in with the permissions set.
    /// </summary>
    public class LoginButton : global::Android.Widget.Button
    {
        private IList<string> permissions = new List<string>();

        public LoginButton(Context context)
            : base(context)
        {
        }

        public void SetPermissions(IList<string> permissions)
        {
            this.permissions = permissions;
        }

        public override bool PerformClick()
        {
            base.PerformClick();
            LoginManager.Instance.LogInWithReadPermissions(Context as Activity, permissions);
            return true;
        }
    }
}
