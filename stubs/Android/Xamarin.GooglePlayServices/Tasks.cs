// Stand-in for Google Play services (Android.Gms.Tasks, Android.Gms.Common): the tasks that the services answer with, and their errors.
using Android.Content;
using Android.Views;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Object result;
        private readonly Java.Lang.Exception exception;

        private Task(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            this.result = result;
            this.exception = exception;
        }

        public static Task FromResult(Java.Lang.Object result)
        {
            return new Task(result, null);
        }

        public static Task FromException(Java.Lang.Exception exception)
        {
            return new Task(null, exception);
        }

        public bool IsSuccessful => exception == null;

        /// <summary>
        /// A failed task throws its exception when it is of the class given, else wraps it in a
        /// RuntimeExecutionException.
        /// </summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType)
        {
            if (exception == null)
            {
                return result;
            }
            if (exceptionType.IsInstance(exception))
            {
                throw exception;
            }
            throw new RuntimeExecutionException(exception);
        }
    }

    public class RuntimeExecutionException : Java.Lang.RuntimeException
    {
        public RuntimeExecutionException(System.Exception cause)
            : base(cause.Message, cause)
        {
        }
    }

    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }
}

namespace Android.Gms.Common.Apis
{
    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    public class ApiException : Java.Lang.Exception
    {
        public ApiException(Statuses status)
            : base(status.StatusCode + ": ")
        {
            StatusCode = status.StatusCode;
        }

        public int StatusCode { get; }
    }
}

namespace Android.Gms.Common
{
    /// <summary>
    /// The "Sign in with Google" button; a click goes to its listener.
    /// </summary>
    public class SignInButton : View
    {
        public const int SizeWide = 1;
        public const int ColorLight = 1;

        public SignInButton(Context context)
            : base(context)
        {
        }

        public void SetSize(int buttonSize)
        {
        }

        public void SetColorScheme(int colorScheme)
        {
        }
    }
}
