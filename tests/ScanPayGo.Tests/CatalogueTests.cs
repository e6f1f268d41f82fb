/*
 * Tests the item catalogue in its two shapes, categories and hierarchies. They also cover an
 * item's detail page, adding an item to the basket or to a shopping list, offers, the stores list
 * with its map, and the converters for prices and image urls. Most tests drive a Phone with text
 * commands. The others build an ItemHierarchyModel or a converter directly and set Utils.AppData
 * or ScanPayGoAppData.AppSetup by hand. That state is static, so some of these tests put it back
 * in a finally. The default store shows categories, while Smaralind's profile gives the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Converters;
using ScanPayGo.Host;
using ScanPayGo.Pages.ItemCategories;
using ScanPayGo.Pages.ItemHierarchy;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using MapView = Xamarin.Forms.Maps.Map;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The catalogue, an item's detail, offers and stores.
    /// </summary>
    public class CatalogueTests : AppTests
    {
        /// <summary>
        /// Latitude and longitude in the form the Location data takes. From here the stores list
        /// runs Fjordur, Smaralind, Kringlan, nearest first.
        /// </summary>
        private const string Hafnarfjordur = "64.0671,-21.958";

        public CatalogueTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// The map on the page in front. The host does not list a map's pins yet, so the test reads
        /// them from the view.
        /// </summary>
        private static MapView MapOnScreen()
        {
            // Looks for the element named Map on the last visible page.
            return HeadlessPlatform.VisiblePages().Last().FindByName<MapView>("Map");
        }

        /// <summary>
        /// Runs a hierarchy search away from the app's UI thread, whose queue nothing pumps between
        /// commands.
        /// </summary>
        private static bool Search(ItemHierarchyModel model, string storeId)
        {
            // Result blocks until the search ends and gives back its bool. In the tests below that
            // is true only when the text was found as a barcode.
            return Task.Run(() => model.Search(storeId)).Result;
        }

        [Fact]
        public void BrowseACategoryToAnItemAndSearchItemsByPartOfTheirName()
        {
            var phone = StartAtHome();
            phone.Do("tap Items");
            // Row 0 is the first category. The quoted "list #1" is the second list on the screen,
            // whose first row is the milk.
            phone.Do("select list 0");
            Assert.Contains("[3] Free-range eggs, 6 pcs", phone.Show());

            phone.Do("select \"list #1\" 0");
            var screen = phone.Show();
            Assert.StartsWith("== Item Detail", screen);
            Assert.Contains("label: Whole milk 1 l", screen);
            Assert.Contains("label: 229 kr.", screen);

            phone.Do("back");
            phone.Do("back");
            // Typing on the category page searches by part of an item's name. "choc" matches one
            // item and "xyzzy" matches none.
            phone.Do("type entry choc");
            screen = phone.Show();
            Assert.Contains("[0] Dark chocolate 100 g", screen);
            Assert.DoesNotContain("[1]", screen);
            phone.Do("type entry xyzzy");
            Assert.DoesNotContain("[0]", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ACategoryWhoseItemsCannotBeFetchedShowsTheError()
        {
            var phone = StartAtHome();
            phone.Do("tap Items");
            ServiceDown();
            // The categories are already loaded when the service goes down, so only fetching the
            // category's items fails, and that shows a popup.
            phone.Do("select list 0");
            Assert.Contains("popup:", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void AStoreWithTheHierarchyCatalogueBrowsesAndSearchesItsHierarchy()
        {
            var phone = StartAtHome();
            phone.Do("tap \"Select Different Store\"");
            // Smaralind, whose profile has the hierarchy catalogue.
            phone.Do("select list 1");
            phone.Do("back");
            // The tabs are built again when a member logs in, now for Smaralind's catalogue.
            LogIn(phone, "tom", "secret");
            phone.Do("tap Items");
            Assert.Contains("[2] Aisle 3: drinks and household", phone.Show());

            phone.Do("select list 0");
            // Two levels down, from the first aisle to Dairy. Row 3 there is the milk.
            phone.Do("select list 0");
            var screen = phone.Show();
            Assert.StartsWith("== Dairy", screen);
            Assert.Contains("[3] Whole milk 1 l", screen);
            phone.Do("select list 3");
            screen = phone.Show();
            Assert.StartsWith("== Item Detail", screen);
            Assert.Contains("label: 229 kr.", screen);

            phone.Do("back");
            phone.Do("back");
            phone.Do("back");
            // The hierarchy search ignores case: "APPLE" finds "Apples".
            phone.Do("type ContentGrid APPLE");
            screen = phone.Show();
            Assert.Contains("[0] Apples, 1 kg bag", screen);
            Assert.DoesNotContain("[1]", screen);
            phone.Do("type ContentGrid xyzzy");
            Assert.DoesNotContain("[0]", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void InTheStoreAnItemFoundInTheHierarchyGoesTwiceIntoTheBasket()
        {
            var phone = StartAtHome();
            phone.Do("tap \"Yes, Add card\"");
            // Search in the store flow opens the same hierarchy, so the same three rows lead to
            // the milk.
            phone.Do("tap Search");
            phone.Do("select list 0");
            phone.Do("select list 0");
            phone.Do("select list 3");
            // One tap on AddImage raises the quantity from 1 to 2, so 2 × 229 = 458 kr.
            phone.Do("tap AddImage");
            var screen = phone.Show();
            Assert.Contains("label: 2", screen);
            Assert.Contains("label: 458 kr.", screen);

            phone.Do("tap AddToBasketButton");
            screen = phone.Show();
            Assert.StartsWith("== ScanPayGoScannerPage", screen);
            // The basket row carries the quantity and the total across from the detail page.
            Assert.Contains("[0] delete.svg | 2 | Whole milk 1 l | PCS | 458 kr.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void AddAnItemToANewShoppingListFromItsDetailPage()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            phone.Do("tap Items");
            phone.Do("select list 0");
            phone.Do("select \"list #1\" 0");
            phone.Do("tap \"Add to List\"");
            Assert.Contains("label: Select Shopping Lists", phone.Show());
            // The quantity does not go below one.
            phone.Do("tap remove.svg");
            phone.Do("tap add.svg");
            Assert.Contains("label: 2", phone.Show());

            phone.Do("tap \"Create a list\"");
            Assert.Contains("prompt: Add shopping list", phone.Show());
            // Answering the prompt creates the list as row 0. Choosing the list adds the item and
            // closes the picker.
            phone.Do("answer Weekend");
            Assert.Contains("[0] Weekend", phone.Show());
            phone.Do("select list 0");
            Assert.Contains("label: Item added to shopping list", phone.Show());
            Assert.DoesNotContain("Select Shopping Lists", phone.Show());

            phone.Do("back");
            phone.Do("back");
            phone.Do("tap Lists");
            phone.Do("select list 0");
            var screen = phone.Show();
            Assert.StartsWith("== Weekend", screen);
            // Two pieces at 229 kr. give 458 kr.
            Assert.Contains("Whole milk 1 l | 2 pcs | 458 kr.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void TheOffersListOpensOneOffersDetail()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap Offers");
            var screen = phone.Show();
            // A member's personal offers come before the general ones.
            Assert.Contains("[0] Members: 15% off coffee beans", screen);
            Assert.Contains("[1] 20% off vanilla skyr", screen);

            // An offer opens by its text on a page titled Offers. Going back shows the same list
            // in the same order.
            phone.Do("tap \"20% off vanilla skyr\"");
            screen = phone.Show();
            Assert.StartsWith("== Offers", screen);
            Assert.Contains("label: While stocks last", screen);
            Assert.Contains("label: Vanilla skyr 500 g at 20% off for everyone.", screen);

            phone.Do("back");
            Assert.Contains("[1] 20% off vanilla skyr", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void StoresAreListedByDistanceAndTheMapShowsTheirPinsAndDirections()
        {
            var phone = StartAtHome();
            // The location is set before the Stores page opens, so that page orders and centres by
            // it.
            AppContext.SetData("Location", Hafnarfjordur);
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap Stores");
            Assert.Contains("pin: ScanPayGo Kringlan\npin: ScanPayGo Smaralind\npin: ScanPayGo Fjordur (gate)", phone.Show());
            // The map first centres on the user's location; 64.0671 is Hafnarfjordur's latitude,
            // checked to 4 decimals.
            Assert.Equal(64.0671, MapOnScreen().VisibleRegion.Center.Latitude, 4);

            phone.Do("tap \"ScanPayGo Smaralind\"");
            var screen = phone.Show();
            Assert.Contains("label: ScanPayGo Smaralind", screen);
            Assert.Contains("label: Telephone:", screen);
            var opened = new List<string>();
            // Collects each line that Map.Opened reports while Go is tapped. The handler is
            // removed in finally so that no listener stays on the static event.
            EventHandler<string> listen = (sender, line) => opened.Add(line);
            Xamarin.Essentials.Map.Opened += listen;
            try
            {
                phone.Do("tap Go");
            }
            finally
            {
                Xamarin.Essentials.Map.Opened -= listen;
            }
            // Go asks for directions to Smaralind by its coordinates.
            Assert.Equal(new[] { "map: ScanPayGo Smaralind 64.1011,-21.884" }, opened);

            phone.Do("tap \"Find Store\"");
            screen = phone.Show();
            Assert.StartsWith("== Stores", screen);
            // A row on the Stores page is a line that begins with "[" once its leading spaces are
            // trimmed.
            var rows = screen.Split('\n').Where(l => l.TrimStart().StartsWith("[")).ToList();
            Assert.Equal(3, rows.Count);
            Assert.Contains("ScanPayGo Fjordur (gate)", rows[0]);
            Assert.Contains("ScanPayGo Smaralind", rows[1]);
            Assert.Contains("ScanPayGo Kringlan", rows[2]);

            // Choosing Kringlan, row 2, centres the map on it, while all three pins stay.
            phone.Do("select list 2");
            var map = MapOnScreen();
            Assert.Equal(64.13, map.VisibleRegion.Center.Latitude, 4);
            Assert.Equal(3, map.Pins.Count);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void TheCatalogueTypeOfTheSetupDecidesTheCataloguePage()
        {
            Phone.Start(service.Url, NewDataFolder());
            // With the catalogues loaded already, the pages ask the service nothing.
            Utils.AppData.ItemCategories = new List<ItemCategory> { new ItemCategory { Id = "DAIRY", Description = "Dairy and eggs" } };
            Utils.AppData.Hierarchies = new List<Hierarchy> { new Hierarchy { Id = "AISLES", Description = "Aisles" } };
            // Sets the catalogue type and asks the PageGenerator for the catalogue page. Both
            // Hierarchy and SevenPlusOnline give the hierarchy page.
            Page PageFor(ScanPayGoCatalogType type)
            {
                ScanPayGoAppData.AppSetup.CatalogType = type;
                return PageGenerator.GetPage(PageType.ItemCategoryPage);
            }

            Assert.IsType<ItemCategoryPage>(PageFor(ScanPayGoCatalogType.ItemCategory));
            Assert.IsType<ItemHierarchyPage>(PageFor(ScanPayGoCatalogType.Hierarchy));
            Assert.IsType<ItemHierarchyPage>(PageFor(ScanPayGoCatalogType.SevenPlusOnline));
        }

        [Fact]
        public void ACategorySearchStartsAtThreeLettersOrWhenLettersAreDeleted()
        {
            var phone = StartAtHome();
            phone.Do("tap Items");
            // Two letters do not start a search and three letters do. Shortening the text to "m"
            // searches again, and Salmon fillet is among the matches.
            phone.Do("type entry mi");
            Assert.DoesNotContain("[0]", phone.Show());
            phone.Do("type entry mil");
            Assert.Contains("[0] Whole milk 1 l", phone.Show());
            phone.Do("type entry m");
            Assert.Contains("Salmon fillet", phone.Show());
        }

        [Fact]
        public void TheHierarchySearchFindsLeavesAtAnyDepthOnceInAnyCase()
        {
            var apples = new HierarchyLeaf { Id = "1009", Description = "Apples, 1 kg bag" };
            // The apples leaf is in both Fruit and Fresh, but it must come out once. Apple juice
            // comes first in the expected order, though Apples is met first in either node.
            var fruit = new HierarchyNode { Id = "FRUIT", Description = "Fruit", Leafs = { apples, new HierarchyLeaf { Id = "1007", Description = "Bananas" } } };
            var fresh = new HierarchyNode { Id = "FRESH", Description = "Fresh", Nodes = { fruit }, Leafs = { apples, new HierarchyLeaf { Id = "1010", Description = "Apple juice" } } };
            var model = new ItemHierarchyModel { Items = new List<HierarchyPoint> { fresh }, SearchQuery = "APPLE" };

            // With no store id, no barcode is looked up, so the search answers false even though
            // names matched.
            Assert.False(Search(model, ""));
            Assert.Equal(new[] { "Apple juice", "Apples, 1 kg bag" }, model.SearchResults.Select(r => r.Description));

            model.SearchQuery = "xyzzy";
            Search(model, "");
            // A new query that finds nothing clears the results of the one before.
            Assert.Empty(model.SearchResults);
        }

        [Fact]
        public void OfSeveralHierarchiesTheFirstIsBrowsedUntilAnotherIsPicked()
        {
            var aisles = new Hierarchy { Id = "AISLES", Description = "Aisles", Nodes = { new HierarchyNode { Id = "AISLE1", Description = "Aisle 1: fresh" } } };
            var brands = new Hierarchy { Id = "BRANDS", Description = "Brands", Nodes = { new HierarchyNode { Id = "MS", Description = "MS" } } };
            // Hierarchies is static app data, so the finally below sets it back to null.
            Utils.AppData.Hierarchies = new List<Hierarchy> { aisles, brands };
            try
            {
                var model = new ItemHierarchyModel();
                // At first the first hierarchy is the one browsed, and only its nodes become
                // Items.
                model.LoadHierarchies("S0002");
                Assert.True(model.HasMultipleHierarchies);
                Assert.Equal("Aisles", model.SelectedItemHierarchy);
                Assert.Equal("Aisle 1: fresh", Assert.Single(model.Items).Description);

                model.Hierarchies[0].Selected = false;
                model.Hierarchies[1].Selected = true;
                // After the Selected flags are moved to the second hierarchy, loading again
                // browses Brands.
                model.LoadHierarchies("S0002");
                Assert.Equal("Brands", model.SelectedItemHierarchy);
                Assert.Equal("MS", Assert.Single(model.Items).Description);
            }
            finally
            {
                Utils.AppData.Hierarchies = null;
            }
        }

        [Fact]
        public void InTheStoreAHierarchySearchWithNoMatchLooksTheTextUpAsABarcode()
        {
            service.UseService();
            // With no items, no name can match, so the 13-digit text is looked up as a barcode in
            // store S0002 and gives the milk, id 1001.
            var model = new ItemHierarchyModel { Items = new List<HierarchyPoint>(), SearchQuery = "5690000010014" };

            Assert.True(Search(model, "S0002"));
            var found = Assert.Single(model.SearchResults);
            Assert.Equal("1001", found.Id);
            Assert.Equal("Whole milk 1 l", found.Description);

            // Neither a name nor a barcode: the milk found before goes.
            model.SearchQuery = "xyzzy";
            Assert.False(Search(model, "S0002"));
            Assert.Empty(model.SearchResults);
        }

        [Fact]
        public void PricesAreWrittenInTheCurrencyOfTheEnvironment()
        {
            var culture = CultureInfo.CurrentCulture;
            // The current culture is made invariant so that the expected separators hold on any
            // machine. Both it and the environment are put back in finally.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var converter = new CurrencyConverter();
            try
            {
                Utils.AppData.Environment = new OmniEnvironment { Currency = new Currency { Id = "ISK", Postfix = " kr.", DecimalPlaces = 0 } };
                Assert.Equal("229 kr.", converter.Convert(229m, typeof(string), null, culture));
                // With 0 decimal places, 1234.5 is written as 1,235: the half is rounded up.
                Assert.Equal("1,235 kr.", converter.Convert(1234.5m, typeof(string), null, culture));

                Utils.AppData.Environment = new OmniEnvironment { Currency = new Currency { Id = "USD", Prefix = "$", DecimalPlaces = 2 } };
                // A double is formatted as well as a decimal, here with the prefix and 2 decimals.
                Assert.Equal("$3.98", converter.Convert(3.98, typeof(string), null, culture));

                // Before the environment is loaded, amounts are plain two-decimal numbers.
                Utils.AppData.Environment = new OmniEnvironment();
                Assert.Equal("229.00", converter.Convert(229m, typeof(string), null, culture));
                // A null amount gives an empty string.
                Assert.Equal(string.Empty, converter.Convert(null, typeof(string), null, culture));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Utils.AppData.Environment = null;
            }
        }

        [Fact]
        public void ListImagesAreAskedOfTheImageOperationOfTheService()
        {
            Phone.Start(service.Url, NewDataFolder());
            var url = (string)new IdToUrlConverter().Convert("1001", typeof(ImageSource), null, CultureInfo.InvariantCulture);
            var size = Application.Current.Resources["CardImageSize"];
            // The url is the service url with ImageStreamGetById, the id, and a width and height
            // both taken from the CardImageSize resource.
            Assert.Equal(service.Url + "/ImageStreamGetById?id=1001&width=" + size + "&height=" + size, url);
        }
    }
}
