// Stand-in for the maker's client framework: namespaces the app imports that give it no type.
// A namespace only exists in a referenced assembly when it holds a type, so each holds an
// internal marker.

namespace MelriVik.Omni.Domain.DataModel.Base.BOEnums
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Base.Replication
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Base.Requests
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Base.ScanPayGo.Baskets
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Base.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Offers
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Loyalty.POSEntries
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Periodic
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.Base.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.Base.Setting
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.Base.Setup
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Domain.Services.Base.Setup.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Offers
{
    internal static class NamespaceMarker
    {
    }
}

