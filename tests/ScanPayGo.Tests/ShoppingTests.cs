/*
 * Exercises shopping in the headless app: choosing a store or going through a gate store's entry
 * code, scanning into the basket, editing, saving and restoring it, shopping lists and starting
 * checkout. Most tests enter through InStore, which accepts the offered nearest store, then use
 * ScanAndAdd for counted items and ScanWeighed for items priced by weight, asserting on the text
 * phone.Show renders. Some reach past the screen: they read the front page's BindingContext, open
 * OneListContext to see the stored basket, call the services directly, or switch the fixture to a
 * dead URL with ServiceDown. Prices used below are milk 229, skyr 367 and bananas 398 per kg.
 */
using System;
using System.Linq;
using Infrastructure.Data.Sqlite.ScanPayGo.OneLists;
using LSPay.Client;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Extensions.OpenGate;
using ScanPayGo.Host;
using ScanPayGo.Pages.ScanPayGoScanner;
using ScanPayGo.Pages.ScanPayGoSelectStore;
using ScanPayGo.Utils;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// Shopping in the store: choosing it or opening its gate, scanning, and the basket.
    /// </summary>
    public class ShoppingTests : AppTests
    {
        /// <summary>
        /// Barcodes the service knows; the names shown on the basket lines come from the service.
        /// </summary>
        private const string Milk = "5690000010014";
        private const string Skyr = "5690000010021";
        private const string Bananas = "5690000010076";
        /// <summary>
        /// A scale label: scanning it gives an item whose weight is already set, so no weight is
        /// typed.
        /// </summary>
        private const string SalmonLabel = "2301008007427";

        public ShoppingTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// Enters the nearest store (Kringlan, beside the phone) with an empty basket.
        /// </summary>
        private Phone InStore(Phone phone = null)
        {
            // A phone passed in keeps its state, such as a logged-in member or another location;
            // otherwise a fresh app starts beside Kringlan.
            phone ??= StartAtHome();
            // Accepting the offered store enters it; for a gate store this opens the entry-code
            // page instead of the scanner.
            phone.Do("tap \"Yes, Add card\"");
            return phone;
        }

        private static Phone ScanAndAdd(Phone phone, string code)
        {
            // Scanning is started anew for each item, since adding one returns to the basket with
            // the camera closed.
            phone.Do("tap \"Start Scanning\"");
            phone.Do("scan " + code);
            phone.Do("tap AddToBasketButton");
            return phone;
        }

        private static Phone ScanWeighed(Phone phone, string code, string weight)
        {
            phone.Do("tap \"Start Scanning\"");
            phone.Do("scan " + code);
            // The weight field is found by its label; the value is in kilograms, written with a
            // dot.
            phone.Do("type \"Item Weight: kg\" " + weight);
            // Accepting adds the weighed line; cancel.svg would add nothing.
            phone.Do("tap accept.svg");
            return phone;
        }

        [Fact]
        public void ChooseTheNearestStoreOrAnotherFromTheList()
        {
            var phone = StartAtHome();
            var screen = phone.Show();
            Assert.Contains("label: ScanPayGo Kringlan", screen);
            Assert.Contains("tap: Yes, Add card", screen);

            phone.Do("tap \"Select Different Store\"");
            screen = phone.Show();
            Assert.Contains("[0] ScanPayGo Kringlan", screen);
            Assert.Contains("[2] ScanPayGo Fjordur (gate)", screen);
            // The store list is expected to leave out the store named Warehouse.
            Assert.DoesNotContain("Warehouse", screen);

            // Picking the second entry, S0002, goes straight to the scanner and also makes it the
            // default web store in the shared setup.
            phone.Do("select list 1");
            Assert.StartsWith("== ScanPayGoScannerPage", phone.Show());
            Assert.Equal("S0002", AppData.ScanPayGoStore.Id);
            Assert.Equal("S0002", ScanPayGoAppData.AppSetup.DefaultWebStore);
            // Both properties must hold the same setup instance, so a change made through one is
            // seen through the other.
            Assert.Same(ScanPayGoAppData.AppSetup, AppData.ScanPayGoAppSetup);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void GateStoreGivesAnExitCodeAndAnEntryCodeThatStartsShopping()
        {
            // This location puts the gate store, Fjordur, nearest to the phone.
            var phone = StartAtHome(location: "64.0671,-21.958");
            // The start profile has no gate; the gate store's own setup, loaded when the shopper
            // first picks it, turns the shop tab into the gate page.
            InStore(phone);
            phone.Do("tap Leave");
            var screen = phone.Show();
            Assert.Contains("label: ScanPayGo Fjordur (gate)", screen);

            // The second Leave shows the exit code with a Leaving button.
            phone.Do("tap Leave");
            Assert.Contains("button: Leaving", phone.Show());
            // The exit-code page's model is kept before leaving so its countdown can still be read
            // after the page is gone.
            var leaving = (OpenGateQrCodeModel)HeadlessPlatform.VisiblePages().Last().BindingContext;
            phone.Do("tap Leaving");
            // The exit code's countdown ends with its page.
            var left = leaving.TotalSeconds;
            phone.Do("wait 1100");
            // An unchanged count after more than a second shows the timer stopped with its page.
            Assert.Equal(left, leaving.TotalSeconds);

            phone.Do("tap \"Yes, Add card\"");
            screen = phone.Show();
            Assert.StartsWith("== OpenGateQrCode", screen);
            Assert.Contains("label: Active QR code", screen);
            Assert.Contains("qr: ", screen);
            // The entry code counts down once a second from 15:00, so 1.1 s later it reads 14:59.
            Assert.Contains("label: 15:00", screen);
            phone.Do("wait 1100");
            Assert.Contains("label: 14:59", phone.Show());

            phone.Do("tap \"Start Shopping\"");
            Assert.StartsWith("== ScanPayGoScannerPage", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void AGateThatCannotBeAskedGivesNoCodeAndShoppingStillStarts()
        {
            var phone = StartAtHome(location: "64.0671,-21.958");
            InStore(phone);
            phone.Do("tap Leave");
            // With the service gone, asking the gate for an exit code brings a popup instead.
            ServiceDown();
            phone.Do("tap Leave");
            var refused = phone.Show();
            Assert.Contains("popup:", refused);
            // "qr: " followed by a non-space would be a drawn code; an empty qr entry is allowed.
            Assert.DoesNotMatch("qr: \\S", refused);
            phone.Do("answer Ok");
            phone.Do("back");

            // The entry code fails the same way, yet Start Shopping still reaches the scanner.
            phone.Do("tap \"Yes, Add card\"");
            refused = phone.Show();
            Assert.Contains("popup:", refused);
            Assert.DoesNotMatch("qr: \\S", refused);
            phone.Do("answer Ok");
            phone.Do("tap \"Start Shopping\"");
            Assert.StartsWith("== ScanPayGoScannerPage", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void WithoutALocationFixTheShopStopsLoading()
        {
            StartAtHome(location: null);
            // IsLoading is false, so the store lookup ended even though no position was available.
            Assert.False(((ScanPayGoSelectStoreModel)HeadlessPlatform.VisiblePages().Last().BindingContext).IsLoading);
        }

        [Fact]
        public void ScanTwoItemsAndAWeighedOneIntoTheBasket()
        {
            var phone = InStore();
            phone.Do("tap \"Start Scanning\"");
            phone.Do("scan " + Milk);
            var screen = phone.Show();
            Assert.Contains("label: Whole milk 1 l", screen);
            Assert.Contains("tap: AddToBasketButton", screen);
            phone.Do("tap AddToBasketButton");
            ScanAndAdd(phone, Skyr);
            ScanWeighed(phone, Bananas, "1.5");
            // Adding the weighed bananas also returned to the basket with the camera closed.
            Assert.False(CameraOpen());

            screen = phone.Show();
            Assert.Contains("[0] delete.svg | 1 | Whole milk 1 l | PCS | 229 kr.", screen);
            // The skyr line carries a discount label; its shown price is 367.
            Assert.Contains("[1] delete.svg | 1 | Skyr, vanilla 500 g | PCS | Discount: | 367 kr.", screen);
            // 1.5 kg × 398 = 597.
            Assert.Contains("[2] delete.svg | 1 | Bananas | 1.5 kg | 597 kr.", screen);
            // 1,193 = 229 + 367 + 597.
            Assert.Contains("label: 1,193 kr.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ChangeAQuantityThenLeaveAndClearTheBasket()
        {
            var phone = ScanAndAdd(ScanAndAdd(InStore(), Milk), Skyr);
            // Selecting the milk line opens it again; AddImage raises its quantity to 2 before it
            // is added back.
            phone.Do("select BasketCollectionView 0");
            phone.Do("tap AddImage");
            phone.Do("tap AddToBasketButton");
            var screen = phone.Show();
            Assert.Contains("[0] delete.svg | 2 | Whole milk 1 l | PCS | 458 kr.", screen);
            // 825 = 2 × 229 for the milk plus 367 for the skyr.
            Assert.Contains("label: 825 kr.", screen);

            phone.Do("tap Leave");
            Assert.Contains("alert: Confirmation / Are you sure you want to go back? [Yes|No]", phone.Show());
            phone.Do("answer Yes");
            // Answering Yes removed the stored basket, so the context finds none.
            using (var context = new OneListContext())
            {
                Assert.Null(context.GetBasket().Result);
            }
            // Entering again starts from an empty basket at 0 kr.
            InStore(phone);
            screen = phone.Show();
            Assert.Contains("label: 0 kr.", screen);
            Assert.DoesNotContain("Whole milk", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void SameItemScannedTwiceAddsToItsLineAndAWeighedItemGetsALineEachTime()
        {
            // A counted item scanned twice adds to its line (2 × 229 = 458); each weighed scan
            // gets its own line, 0.5 kg → 199 and 1 kg → 398, so four scans give three lines.
            var phone = ScanAndAdd(ScanAndAdd(InStore(), Milk), Milk);
            ScanWeighed(phone, Bananas, "0.5");
            ScanWeighed(phone, Bananas, "1");

            var screen = phone.Show();
            Assert.Contains("[0] delete.svg | 2 | Whole milk 1 l | PCS | 458 kr.", screen);
            Assert.Contains("[1] delete.svg | 1 | Bananas | 0.5 kg | 199 kr.", screen);
            Assert.Contains("[2] delete.svg | 1 | Bananas | 1 kg | 398 kr.", screen);
            Assert.DoesNotContain("[3]", screen);
        }

        [Fact]
        public void WeightTypedPricesTheItemCancelAddsNothingAndAScaleLabelCarriesItsWeight()
        {
            var phone = InStore();
            phone.Do("tap \"Start Scanning\"");
            phone.Do("scan " + Bananas);
            phone.Do("type \"Item Weight: kg\" 2");
            // 2 kg × 398 = 796, shown before the item is accepted.
            Assert.Contains("label: 796 kr.", phone.Show());
            phone.Do("tap cancel.svg");
            // Cancel leaves the basket without the bananas.
            Assert.DoesNotContain("Bananas", phone.Show());

            phone.Do("scan " + SalmonLabel);
            var screen = phone.Show();
            Assert.Contains("label: Salmon fillet", screen);
            // 0.74 kg comes from the label and no quantity control is offered for it.
            Assert.Contains("label: 0.74", screen);
            Assert.DoesNotContain("AddImage", screen);
            phone.Do("tap AddToBasketButton");
            screen = phone.Show();
            // The line keeps the label's weight, priced at 2,961 kr.
            Assert.Contains("Salmon fillet | 0.74 kg | 2,961 kr.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void UnknownBarcodeShowsItemNotFoundAndScanningGoesOn()
        {
            var phone = InStore();
            phone.Do("tap \"Start Scanning\"");
            phone.Do("scan 1234567890128");
            var screen = phone.Show();
            Assert.Contains("popup:", screen);
            Assert.Contains("Posem Code was not found", screen);
            phone.Do("answer Ok");
            // The test waits just over three seconds before the next scan is expected to be read.
            phone.Do("wait 3100");

            phone.Do("scan " + Milk);
            Assert.Contains("label: Whole milk 1 l", phone.Show());
        }

        [Fact]
        public void BasketIsRestoredAtStartWithTheSameLines()
        {
            // The second start reuses this folder, so the basket saved by the first run is loaded.
            var data = NewDataFolder();
            var phone = ScanAndAdd(InStore(StartAtHome(data)), Milk);
            ScanWeighed(phone, Bananas, "0.5");
            phone.Do("select BasketCollectionView 0");
            phone.Do("tap AddImage");
            phone.Do("tap AddToBasketButton");

            // A new app run on the same data and location; InStore enters the store again.
            phone = InStore(Phone.Start(service.Url, data, "64.13,-21.90"));
            var screen = phone.Show();
            // The stored lines come back in the order of their ids, not as scanned.
            Assert.Contains("] delete.svg | 2 | Whole milk 1 l | PCS | 458 kr.", screen);
            Assert.Contains("] delete.svg | 1 | Bananas | 0.5 kg | 199 kr.", screen);
            Assert.DoesNotContain("[2]", screen);
            // Two lines only, with the milk still at quantity 2: 458 + 199 = 657.
            Assert.Contains("label: 657 kr.", screen);
        }

        [Fact]
        public void DeletingALineRecalculatesAndSavesTheBasket()
        {
            var phone = ScanAndAdd(ScanAndAdd(InStore(), Milk), Skyr);
            // The "#0" picks the first line's delete icon, the milk.
            phone.Do("tap delete.svg #0");

            var screen = phone.Show();
            Assert.DoesNotContain("Whole milk", screen);
            // Only the skyr's 367 is left, and the stored basket holds only item 1002.
            Assert.Contains("label: 367 kr.", screen);
            using var context = new OneListContext();
            Assert.Equal(new[] { "1002" }, context.GetBasket().Result.Items.Select(x => x.ItemId));
        }

        [Fact]
        public void ShoppingListPanelShowsWhatIsStillToGetAndAddsIt()
        {
            // The fixture must be in use before the list is saved from outside the app.
            service.UseService();
            // A wish list on card 10000001 with two of item 1001, the milk, and one of 1003, shown
            // as Rye bread; it is expected to appear for the member tom.
            var list = new OneList { CardId = "10000001", Description = "Weekend", ListType = ListType.Wish };
            list.Items.Add(new OneListItem { ItemId = "1001", Quantity = 2 });
            list.Items.Add(new OneListItem { ItemId = "1003", Quantity = 1 });
            new OneListService(new OneListRepository()).OneListSaveAsync(list, true).Wait();
            var phone = LogIn(StartAtHome(), "tom", "secret");
            // LogIn leaves another tab in front, so the Shop tab is tapped to come back.
            phone.Do("tap Shop");
            InStore(phone);
            phone.Do("tap \"Shopping Lists\"");
            phone.Do("select ShoppingListCollectionView 0");
            phone.Do("tap Ok");
            var screen = phone.Show();
            Assert.Contains("[0] 2 | Whole milk 1 l", screen);
            Assert.Contains("[1] 1 | Rye bread", screen);

            // Adding the milk from the list removes it from the items still to get and puts both
            // units, 458 kr., in the basket.
            phone.Do("select ShoppingListCollectionView 0");
            phone.Do("tap AddToBasketButton");
            screen = phone.Show();
            Assert.Contains("[0] 1 | Rye bread", screen);
            Assert.DoesNotContain("] 2 | Whole milk 1 l", screen);
            Assert.Contains("[0] delete.svg | 2 | Whole milk 1 l | PCS | 458 kr.", screen);
        }

        [Fact]
        public void LeavingTheStoreWithTheServiceGoneShowsTheErrorOnTheHomePage()
        {
            // A member made on the service, so the app is logged in when the store is left.
            NewMember("siggi");
            var phone = LogIn(StartAtHome(), "siggi", "pw");
            phone.Do("tap Shop");
            InStore(phone);
            ServiceDown();
            phone.Do("tap Leave");
            var screen = phone.Show();
            // The failure lands on the Shop tab as a popup and not in phone.Errors.
            Assert.Contains("tabs: [Shop]", screen);
            Assert.Contains("popup:", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ALineScannedWhileTheBasketIsSavedStays()
        {
            var phone = InStore();
            // The scanner page's model is driven directly so a basket calculation and an add
            // overlap.
            var model = (ScanPayGoScannerModel)HeadlessPlatform.VisiblePages().Last().BindingContext;
            // The milk is fetched outside the app for the first store, S0001.
            var item = new ItemService(new LoyItemRepository()).GetItemByBarcodeAsync(Milk, "S0001").Result;
            // The shopper adds the milk while the basket is on its way to the service.
            HeadlessPlatform.Dispatcher.Run(() =>
            {
                // Both run in one dispatcher turn, so the add happens while the calculation's call
                // is still pending.
                model.CalculateBasketCommand();
                model.AddItemToBasket(item, false);
            });
            // Lets the pending calculation finish; the milk line must survive its result.
            HeadlessPlatform.Dispatcher.Pump(200, 10000);
            Assert.Contains("] delete.svg | 1 | Whole milk 1 l", phone.Show());
        }

        [Fact]
        public void SearchFromTheScannerShowsTheStoresHierarchy()
        {
            var phone = InStore();
            phone.Do("tap Search");
            var screen = phone.Show();
            Assert.StartsWith("== ItemHierarchyPage", screen);
            // The store's item hierarchy opens on its first aisle.
            Assert.Contains("[0] Aisle 1: fresh", screen);
        }

        [Fact]
        public void CheckoutOfAnEmptyBasketIsRefusedAndOfAFullOneOpensPayment()
        {
            var phone = InStore();
            // An empty basket brings a popup and stays on the scanner; with the milk added
            // Checkout opens Payment.
            phone.Do("tap Checkout");
            Assert.Contains("popup:", phone.Show());
            phone.Do("answer Ok");

            ScanAndAdd(phone, Milk);
            phone.Do("tap Checkout");
            Assert.StartsWith("== Payment", phone.Show());
        }

        [Fact]
        public void FarFromEveryStoreTheShopOffersARefreshThatFindsOneOnceNear()
        {
            // This location is far from every store, so none is offered.
            var phone = StartAtHome(location: "64.2,-21.7");
            var screen = phone.Show();
            Assert.Contains("label: Can't find a store?", screen);
            Assert.DoesNotContain("Yes, Add card", screen);

            // The phone is carried to the store.
            AppContext.SetData("Location", "64.13,-21.90");
            // Refresh reads the Location setting again and now finds Kringlan.
            phone.Do("tap \"Refresh location\"");
            screen = phone.Show();
            Assert.Contains("label: ScanPayGo Kringlan", screen);
            Assert.Contains("tap: Yes, Add card", screen);
        }

        [Fact]
        public void AddCardBeforeShoppingAsksForACardFirstThenShowsTheStore()
        {
            var phone = StartAtHome();
            var setup = ScanPayGoAppData.AppSetup;
            // The setup is changed in place after start; tapping Items and then Shop makes the
            // shop page read it again.
            setup.AddCardBeforeShopping = true;
            // LsPay connection values for the card step.
            setup.LsPayServiceIpAddress = "127.0.0.1";
            setup.LsPayServicePort = "9090";
            setup.LsPayPluginId = "ecom";
            phone.Do("tap Items");
            phone.Do("tap Shop");
            var screen = phone.Show();
            Assert.Contains("button: Add Credit Card", screen);
            Assert.DoesNotContain("ScanPayGo Kringlan", screen);

            // Approve makes the client accept the new card.
            LSPayClient.Approve = true;
            try
            {
                phone.Do("tap \"Add Credit Card\"");
            }
            finally
            {
                // Approve is static and shared by all tests, so finally resets it even when the
                // add throws.
                LSPayClient.Approve = false;
            }
            screen = phone.Show();
            Assert.Contains("label: ScanPayGo Kringlan", screen);
            Assert.DoesNotContain("Add Credit Card", screen);
            Assert.Empty(phone.Errors);
        }
    }
}
