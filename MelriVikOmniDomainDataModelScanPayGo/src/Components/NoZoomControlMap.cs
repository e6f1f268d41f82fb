using Xamarin.Forms.Maps;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Components
{
    /// <summary>
    /// A map without the platform's zoom controls; the Android head's renderer turns them off.
    /// </summary>
    public class NoZoomControlMap : Map
    {
    }
}
