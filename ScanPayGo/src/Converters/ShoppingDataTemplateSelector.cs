/*
 * Uses OneListTemplate for OneList items and OneListItemTemplate for everything else, so null or
 * unrelated objects also get the item template.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ShoppingDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OneListTemplate { get; set; }
        public DataTemplate OneListItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is OneList)
            {
                return OneListTemplate;
            }
            else
                return OneListItemTemplate;
        }
    }
}
