/*
 * Android side of the Facebook and Google logins, plus the renderers that put the native login
 * buttons on screen. The Facebook service registers itself with the shared LoginManager and hands
 * itself to MainActivity. When Facebook reports a successful login, it asks the Graph API for the
 * user's id, name and email, ends the Facebook session, and then raises OnLoginSuccess. The Google
 * service builds a sign-in client that asks for email and account id. Its Login starts the sign-in
 * activity under MainActivity.GoogleLoginRequestCode, and HandleLoginResponse turns the returned
 * intent into a success or failure event. Both constructors read Platform.CurrentActivity, so they
 * must run while a MainActivity is current.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Java.Lang;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login;
using Org.Json;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using static Xamarin.Facebook.GraphRequest;
using static Xamarin.Forms.Button;

[assembly: Xamarin.Forms.Dependency(typeof(ScanPayGo.Droid.Login.AndroidFacebookLoginService))]
[assembly: Xamarin.Forms.Dependency(typeof(ScanPayGo.Droid.Login.AndroidGoogleLoginService))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(ScanPayGo.Views.FacebookLoginButton), typeof(ScanPayGo.Droid.Login.AndroidFacebookLoginButton))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(ScanPayGo.Views.GoogleLoginButton), typeof(ScanPayGo.Droid.Login.AndroidGoogleLoginButton))]
namespace ScanPayGo.Droid.Login
{
    public class AndroidFacebookLoginService : Java.Lang.Object, IFacebookLoginService, IFacebookCallback, IGraphJSONObjectCallback
    {
        /// <summary>
        /// Created once per service and registered with the shared LoginManager, so Facebook login
        /// results come back to this object's OnSuccess, OnError and OnCancel.
        /// </summary>
        public ICallbackManager CallbackManager { get; private set; }

        public AndroidFacebookLoginService()
        {
            //Set up the activity for handling Facebook callbacks
            CallbackManager = CallbackManagerFactory.Create();
            LoginManager.Instance.RegisterCallback(CallbackManager, this);
            // Requires the current activity to be MainActivity; otherwise the cast gives null and
            // the next call throws NullReferenceException.
            var activity = Platform.CurrentActivity as MainActivity;
            activity.SetFacebookLoginService(this);
        }

        public void Login()
        {
        }

        /// <summary>
        /// A cancelled Facebook login raises neither OnLoginSuccess nor OnLoginFailure.
        /// </summary>
        public void OnCancel()
        {
        }

        public void OnError(FacebookException error)
        {
            OnLoginFailure?.Invoke(this, error.Message);
        }

        /// <summary>
        /// No success event is raised here yet. The access token from the login result is used to
        /// request the user's profile, and because this object is passed as the Graph callback, the
        /// answer arrives in OnCompleted.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            var request = GraphRequest.NewMeRequest((result as LoginResult).AccessToken, this);
            var parameters = new Bundle();
            // Limits the Graph response to the three fields OnCompleted reads.
            parameters.PutString("fields", "id,name,email");
            request.Parameters = parameters;
            request.ExecuteAsync();
        }

        /// <summary>
        /// GetString throws JSONException when a key is missing, for example when no email comes
        /// back, and then no event is raised.
        /// </summary>
        public void OnCompleted(JSONObject jsonObject, GraphResponse response)
        {
            string id = jsonObject.GetString("id");
            string name = jsonObject.GetString("name");
            string email = jsonObject.GetString("email");

            // Ends the Facebook session as soon as the profile is read, so a later login goes
            // through Facebook again instead of reusing a session.
            LoginManager.Instance.LogOut();

            OnLoginSuccess?.Invoke(this, new FacebookLoginEventArgs
            {
                Id = id,
                Name = name,
                Email = email
            });
        }

        public event EventHandler<FacebookLoginEventArgs> OnLoginSuccess;
        public event EventHandler<string> OnLoginFailure;
    }

    /// <summary>
    /// Google sign-in through Play Services. Login launches the sign-in activity, and
    /// HandleLoginResponse reads the account from the intent that comes back.
    /// </summary>
    public class AndroidGoogleLoginService : Java.Lang.Object, IGoogleLoginService, Android.Gms.Tasks.IOnSuccessListener, Android.Gms.Tasks.IOnFailureListener
    {
        private readonly Android.Gms.Auth.Api.SignIn.GoogleSignInClient googleSignInClient;

        public AndroidGoogleLoginService()
        {
            // Asks for email and account id on top of the default sign-in, which supplies the
            // Email and Id used in HandleLoginResponse.
            Android.Gms.Auth.Api.SignIn.GoogleSignInOptions googleSignInOptions = new Android.Gms.Auth.Api.SignIn.GoogleSignInOptions.Builder(Android.Gms.Auth.Api.SignIn.GoogleSignInOptions.DefaultSignIn)
                  .RequestEmail()
                  .RequestId() // indicates that you want the account ID enabled
                  .Build();
            // The client is bound to whichever activity is current when the service is
            // constructed.
            googleSignInClient = Android.Gms.Auth.Api.SignIn.GoogleSignIn.GetClient(Platform.CurrentActivity, googleSignInOptions);

            var activity = Platform.CurrentActivity as MainActivity;
            // Unlike the Facebook service, a non-MainActivity here only skips registration instead
            // of throwing.
            activity?.SetGoogleLoginService(this);
        }

        public void Login()
        {
            Android.Content.Intent signInIntent = googleSignInClient.SignInIntent;
            // The request code lets the activity's result handling tell this sign-in result apart
            // from other activity results.
            Platform.CurrentActivity.StartActivityForResult(signInIntent, MainActivity.GoogleLoginRequestCode);
        }

        public void HandleLoginResponse(Android.Content.Intent data)
        {
            try
            {
                // GetResult returns the signed-in account, or throws the requested ApiException
                // type when sign-in failed, which the catch below turns into OnLoginFailure.
                Android.Gms.Auth.Api.SignIn.GoogleSignInAccount account = (Android.Gms.Auth.Api.SignIn.GoogleSignInAccount)Android.Gms.Auth.Api.SignIn.GoogleSignIn.GetSignedInAccountFromIntent(data).GetResult(Java.Lang.Class.FromType(typeof(Android.Gms.Common.Apis.ApiException)));

                //returns the account stuff
                if (account != null)
                {
                    OnLoginSuccess?.Invoke(this, new GoogleLoginEventArgs
                    {
                        UserName = account.Id,
                        Email = account.Email,
                        Name = account.DisplayName
                    });
                }
            }
            catch (Android.Gms.Common.Apis.ApiException apiEx)
            {
                OnLoginFailure?.Invoke(this, apiEx.Message);
            }
        }

        /// <summary>
        /// When handed a BeginSignInResult, launches its pending intent under the same request code
        /// as Login, so the result comes back on the same path. Any other result type leaves
        /// signInResult null, and the resulting NullReferenceException is not caught here.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                Android.Gms.Auth.Api.Identity.BeginSignInResult signInResult = result as Android.Gms.Auth.Api.Identity.BeginSignInResult;
                Platform.CurrentActivity.StartIntentSenderForResult(signInResult.PendingIntent.IntentSender, MainActivity.GoogleLoginRequestCode, null, 0, 0, 0);
            }
            catch (Android.Content.IntentSender.SendIntentException se)
            {
                OnLoginFailure?.Invoke(this, se.Message);
            }
        }

        /// <summary>
        /// Forwards only the exception message to subscribers.
        /// </summary>
        public void OnFailure(Java.Lang.Exception e)
        {
            OnLoginFailure?.Invoke(this, e.Message);
        }

        public event EventHandler<GoogleLoginEventArgs> OnLoginSuccess;
        public event EventHandler<string> OnLoginFailure;
    }

    /// <summary>
    /// Replaces the Forms button with Facebook's native LoginButton and passes its clicks on to the
    /// Forms element.
    /// </summary>
    public class AndroidFacebookLoginButton : Xamarin.Forms.Platform.Android.ButtonRenderer, Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Set on every element change, and null when the renderer is detached, so a click after
        /// that is ignored.
        /// </summary>
        private ScanPayGo.Views.FacebookLoginButton baseButton;

        public AndroidFacebookLoginButton(Android.Content.Context context) : base(context)
        { }

        public AndroidFacebookLoginButton()
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            baseButton = e.NewElement as ScanPayGo.Views.FacebookLoginButton;

            if (e.NewElement != null)
            {
                var loginButton = new Xamarin.Facebook.Login.Widget.LoginButton(Context);
                loginButton.TextAlignment = Android.Views.TextAlignment.Center;
                // Asks for the email and public_profile permissions, which back the email and name
                // fields requested in the Graph call.
                loginButton.SetPermissions(new System.Collections.Generic.List<string> { "email", "public_profile" });
                // Clicks come to OnClick below so the Forms button's Clicked handlers run.
                loginButton.SetOnClickListener(this);
                SetNativeControl(loginButton);
            }
        }

        public void OnClick(Android.Views.View v)
        {
            baseButton?.OnClicked();
        }
    }

    /// <summary>
    /// Shows Google's native SignInButton in place of the Forms view and turns its clicks into
    /// OnPressed on the Forms element.
    /// </summary>
    public class AndroidGoogleLoginButton : Xamarin.Forms.Platform.Android.ViewRenderer, Android.Views.View.IOnClickListener
    {
        private ScanPayGo.Views.GoogleLoginButton baseButton;

        public AndroidGoogleLoginButton(Android.Content.Context context) : base(context)
        { }

        public AndroidGoogleLoginButton()
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            baseButton = e.NewElement as ScanPayGo.Views.GoogleLoginButton;

            if (e.NewElement != null)
            {
                // Built from Platform.CurrentActivity rather than the renderer's Context.
                var loginButton = new Android.Gms.Common.SignInButton(Xamarin.Essentials.Platform.CurrentActivity);
                loginButton.SetSize(Android.Gms.Common.SignInButton.SizeWide);
                loginButton.SetColorScheme(Android.Gms.Common.SignInButton.ColorLight);
                loginButton.SetOnClickListener(this);
                SetNativeControl(loginButton);
            }
        }

        public void OnClick(Android.Views.View v)
        {
            // Calls OnPressed, unlike the Facebook renderer, which calls OnClicked.
            baseButton?.OnPressed();
        }
    }
}
