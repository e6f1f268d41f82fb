/*
 * Picks the row template for a mixed list: LoyItem and HierarchyPoint entries share
 * LoyItemTemplate, while OneListItem entries use OneListTemplate.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    class LoyItemOrOneListItemConverter: DataTemplateSelector
    {
        public DataTemplate LoyItemTemplate { get; set; }
        public DataTemplate OneListTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is LoyItem ||
                item is HierarchyPoint)
            {
                return LoyItemTemplate;
            }
            if (item is OneListItem)
            {
                return OneListTemplate;
            }
            // Any other type, including null, yields no template.
            return null;
        }
    }
}
