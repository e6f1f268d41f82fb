// Namespaces the pages import that hold no public type yet. A namespace of a referenced
// assembly is only seen when it holds a type, so each holds an internal marker.

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Authentication.Requests
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Baskets
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Log
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Security
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.ShoppingLists.Requests
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.ShoppingLists.Responses
{
    internal static class NamespaceMarker
    {
    }
}

