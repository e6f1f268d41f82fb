// Stand-in for Google Play services (Android.Gms.Auth): Google sign-in, whose account screen asks the host for the account's e-mail address.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Auth.Api.SignIn
{
    /// <summary>
    /// Imitates Google sign-in: the client's intent opens an activity that asks the host for an
    /// e-mail address, and GetSignedInAccountFromIntent turns that address into an account or, when
    /// none came back, into a failure with the cancelled status code.
    /// </summary>
    public class GoogleSignInOptions : Java.Lang.Object
    {
        public static readonly GoogleSignInOptions DefaultSignIn = new GoogleSignInOptions();

        public class Builder
        {
            public Builder(GoogleSignInOptions options)
            {
            }

            public Builder RequestEmail()
            {
                return this;
            }

            public Builder RequestId()
            {
                return this;
            }

            public GoogleSignInOptions Build()
            {
                return new GoogleSignInOptions();
            }
        }
    }

    public static class GoogleSignIn
    {
        /// <summary>
        /// The status code of a sign-in that the user cancelled.
        /// </summary>
        public const int SignInCancelled = 12501;

        public static GoogleSignInClient GetClient(Activity activity, GoogleSignInOptions options)
        {
            return new GoogleSignInClient(activity);
        }

        public static Tasks.Task GetSignedInAccountFromIntent(Intent data)
        {
            var email = data?.GetStringExtra(SignInHubActivity.ExtraEmail);
            if (string.IsNullOrEmpty(email))
            {
                return Tasks.Task.FromException(new ApiException(new Statuses(SignInCancelled)));
            }
            return Tasks.Task.FromResult(new GoogleSignInAccount(email));
        }
    }

    public class GoogleSignInClient : Java.Lang.Object
    {
        private readonly Activity activity;

        public GoogleSignInClient(Activity activity)
        {
            this.activity = activity;
        }

        public Intent SignInIntent => new Intent(activity, typeof(SignInHubActivity));
    }

    public class GoogleSignInAccount : Java.Lang.Object
    {
        public GoogleSignInAccount(string email)
        {
            Email = email;
            Id = AccountId(email);
            // The display name here is the part of the e-mail address before the @, unlike Google,
            // which gives the account's profile name.
            DisplayName = email.Split('@')[0];
        }

        /// <summary>
        /// Google's number for the account; the same e-mail address always has the same one.
        /// </summary>
        public string Id { get; }

        public string Email { get; }

        public string DisplayName { get; }

        private static string AccountId(string email)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()));
            return BitConverter.ToUInt64(hash, 0).ToString();
        }
    }

    /// <summary>
    /// The account picker: it waits for the host, whose answer is the e-mail address to sign in
    /// with, or "cancel".
    /// </summary>
    internal class SignInHubActivity : Activity
    {
        public const string ExtraEmail = "googleSignInAccount.email";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UserRequests.Ask("Google sign-in: answer an e-mail address or cancel", answer =>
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

namespace Android.Gms.Auth.Api.Identity
{
    public class BeginSignInResult : Java.Lang.Object
    {
        public BeginSignInResult(PendingIntent pendingIntent)
        {
            PendingIntent = pendingIntent;
        }

        public PendingIntent PendingIntent { get; }
    }
}
