/*
 * Lists the items of a chosen item category and searches them, passing input events to the
 * ProductGroupModel held as BindingContext. When a group item or a search result is selected, it
 * pushes an item detail page for that item.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Pages.ItemDetail;
using ScanPayGo.Routing;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ItemCategories
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductGroupPage : ContentPage
	{
		public ProductGroupPage(ItemCategory selectedItemCategory)
		{
			// Builds the XAML before the BindingContext is cast and loaded with the category.
			InitializeComponent();

			((ProductGroupModel) BindingContext).LoadItemCategories(selectedItemCategory);
		}

		private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Searches when text shrinks, such as a deletion or clear, or when the query exceeds
			// two characters: typing "ab" does not search, but "abc" does. A null old text never
			// counts as shrinking.
			if (e.NewTextValue.Length < e.OldTextValue?.Length ||
			    ((ProductGroupModel) BindingContext).SearchQuery.Length > 2)
			{
				((ProductGroupModel) BindingContext).Search();
			}
		}

		private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
		{
			((ProductGroupModel) BindingContext).Search();
		}

		private async void SearchResultsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The selection is read from the model's bound property rather than from the event
			// arguments.
			var item = ((ProductGroupModel) BindingContext).SelectedSearchResult;

			await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage,
				new object[] { ItemDetailPage.ItemDetailIdentifierType.ItemId, item.Id, ItemDetailPage.ItemDetailMode.AddToShoppingList }));
		}

		private async void
			ProductGroupView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var item = ((ProductGroupModel) BindingContext).SelectedItem;

			// Opens the detail page by item id in add-to-shopping-list mode, like the
			// search-result handler.
			await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage,
				new object[] { ItemDetailPage.ItemDetailIdentifierType.ItemId, item.Id, ItemDetailPage.ItemDetailMode.AddToShoppingList }));
		}
	}
}
