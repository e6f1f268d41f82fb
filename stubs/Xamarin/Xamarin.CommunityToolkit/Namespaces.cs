// Stand-in for the Xamarin.CommunityToolkit library: namespaces the app imports that give it no type.
// A namespace only exists in a referenced assembly when it holds a type, so each holds an
// internal marker.

namespace Xamarin.CommunityToolkit.Converters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    internal static class NamespaceMarker
    {
    }
}
