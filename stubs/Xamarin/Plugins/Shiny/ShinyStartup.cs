// Stand-in for the Shiny library: the startup class in which the app registers the Shiny services it uses.
using Microsoft.Extensions.DependencyInjection;

namespace Shiny
{
    public abstract class ShinyStartup
    {
        public virtual void ConfigureServices(IServiceCollection services, IPlatform platform)
        {
        }
    }
}
