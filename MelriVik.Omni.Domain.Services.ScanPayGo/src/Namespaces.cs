// Namespaces the pages import that hold no public type yet. A namespace of a referenced
// assembly is only seen when it holds a type, so each holds an internal marker.

namespace MelriVik.Omni.Domain.Services.ScanPayGo.AppNavigation
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Baskets
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.ScanPayGo.DataServices
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Errors
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.ScanPayGo.ShoppingLists
{
    internal static class NamespaceMarker
    {
    }
}
