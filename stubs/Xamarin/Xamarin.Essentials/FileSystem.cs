// Stand-in for Xamarin.Essentials: the app's private data folder.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The folder the host names in the app context ("AppDataDirectory"), else ScanPayGo under
        /// the user's local application data; it is created when missing.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                string directory = AppContext.GetData("AppDataDirectory") as string;
                if (string.IsNullOrEmpty(directory))
                {
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScanPayGo");
                }

                Directory.CreateDirectory(directory);
                return directory;
            }
        }
    }
}
