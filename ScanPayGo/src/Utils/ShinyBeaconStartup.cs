/*
 * Shiny startup that registers beacon ranging when Shiny builds its service collection.
 */
using Shiny;
using Microsoft.Extensions.DependencyInjection;

namespace ScanPayGo.Utils
{
    public class ShinyBeaconStartup : ShinyStartup
    {
        public override void ConfigureServices(IServiceCollection services, IPlatform platform)
        {
            services.UseBeaconRanging();
        }
    }
}
