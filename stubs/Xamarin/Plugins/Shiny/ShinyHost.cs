// Stand-in for the Shiny library: the container of the services the startup registered.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Shiny
{
    public static class ShinyHost
    {
        private static IServiceProvider services;

        /// <summary>
        /// Builds the container from the startup's services, as the platform's hooks do when the
        /// application is created; the platform itself is registered too when given. A second
        /// call replaces the container.
        /// </summary>
        public static void Init(IPlatform platform, ShinyStartup startup = null)
        {
            var collection = new ServiceCollection();
            if (platform != null)
            {
                collection.AddSingleton(platform);
            }

            startup?.ConfigureServices(collection, platform);
            services = collection.BuildServiceProvider();
        }

        /// <summary>
        /// Answers null for a service no startup registered.
        /// </summary>
        public static T Resolve<T>()
        {
            if (services == null)
            {
                throw new InvalidOperationException("Shiny is not initialised: the platform hooks have not run ShinyHost.Init.");
            }

            return services.GetService<T>();
        }
    }
}
