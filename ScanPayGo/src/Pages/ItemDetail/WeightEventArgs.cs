/*
 * Holds an item together with a decimal weight, so both values can be passed as one object; it has
 * no behavior or validation of its own.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ItemDetail
{
    public class WeightEventArgs
    {
        public LoyItem Item { get; set; }
        public decimal Weight { get; set; }
    }
}
