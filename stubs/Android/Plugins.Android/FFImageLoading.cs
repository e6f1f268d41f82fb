// Stand-in for FFImageLoading on Android: the image service's configuration and the cached image renderer's start-up calls.
namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool VerboseLogging { get; set; }

        public bool VerbosePerformanceLogging { get; set; }

        public bool VerboseMemoryCacheLogging { get; set; }

        public bool VerboseLoadingCancelledLogging { get; set; }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Config.Configuration Config { get; private set; } = new Config.Configuration();

        public void Initialize(Config.Configuration configuration)
        {
            Config = configuration;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>
    /// The image views draw nothing here, so there is no renderer to set up.
    /// </summary>
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }

        public static void InitImageViewHandler()
        {
        }
    }
}
