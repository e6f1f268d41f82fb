/*
 * Chooses the scanner template when the item is the exact string ScannerPage, and the
 * shopping-list template for any other string, including null.
 */
using ScanPayGo.Pages.ShoppingList;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ScannerPageDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ScannerPageTemplate { get; set; }
        public DataTemplate ShoppingListPageTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if ((string)item == "ScannerPage")
            {
                return ScannerPageTemplate;
            }
            else
                return ShoppingListPageTemplate;
        }
    }
}
