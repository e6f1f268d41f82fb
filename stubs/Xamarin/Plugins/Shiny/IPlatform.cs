// Stand-in for the Shiny library: the platform Shiny runs on, handed to the startup.
namespace Shiny
{
    public interface IPlatform
    {
    }
}
