/*
 * Gives manually created list items (IsManualItem true) their own template and regular items the
 * standard one; every item is cast to OneListItem, so the list must hold only those.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ShoppingListPageDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OneListItemTemplate { get; set; }
        public DataTemplate CreatedOneListItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (((OneListItem)item).IsManualItem)
            {
                return CreatedOneListItemTemplate;
            }
            else
                return OneListItemTemplate;
        }
    }
}
