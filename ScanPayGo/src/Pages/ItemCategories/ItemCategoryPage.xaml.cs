/*
 * Code-behind that forwards search-bar input and list selections to the ItemCategoryModel binding
 * context and pushes pages built by PageGenerator. Typing runs Search when the text gets shorter
 * or the query is longer than two characters, while choosing a category or a search result
 * navigates.
 */
using System;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Pages.ItemDetail;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ItemCategories
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemCategoryPage : ContentPage
    {
        public ItemCategoryPage()
        {
            InitializeComponent();

        }

        void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var length = e.NewTextValue.Length;

            var previousTextLength = e.OldTextValue?.Length;

            // With no old text, previousTextLength is null, so the comparison is false and only
            // the more-than-two-character rule applies; "abc" cut to "ab" searches because 2 < 3.
            // The length test reads the model's SearchQuery, not NewTextValue.
            if (length < previousTextLength || ((ItemCategoryModel)BindingContext).SearchQuery.Length > 2)
            {
                ((ItemCategoryModel)BindingContext).Search();
            }

        }

        void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            ((ItemCategoryModel)BindingContext).Search();
        }

        async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var itemcategory = ((ItemCategoryModel)BindingContext).SelectedItemCategory;

            // The SelectedItem binding is two-way, so the model already holds the tapped category
            // when this handler runs; the pushed page is the product group page for that
            // category.
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.ProductGroupPage, new object[] { itemcategory }));

        }

        async void SearchResultsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var searchResult = ((ItemCategoryModel) BindingContext).SelectedSearchResult;

            // Passes the ItemId identifier kind, the result's Id and AddToShoppingList mode, in
            // that order.
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage, new object[] { ItemDetailPage.ItemDetailIdentifierType.ItemId, searchResult.Id, ItemDetailPage.ItemDetailMode.AddToShoppingList }));
        }
    }
}
