// Stand-in for Xamarin.Essentials: the installed app's version and build.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => "1.0";

        public static string BuildString => "1";
    }
}
