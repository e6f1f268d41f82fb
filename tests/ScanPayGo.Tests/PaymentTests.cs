/*
 * Drives checkout and payment through the Phone and checks the outcomes at the commerce service.
 * The tests also call that service directly to make orders, read point balances and play the till.
 * Direct calls run on the thread pool through Call, and most are preceded by service.UseService so
 * they reach the fixture's service even after a ServiceDown. Stores are picked by index in
 * CheckOut: the tests use index 1 for LS Pay payments and index 2 for the gate store S0003. Tests
 * that end on a confirmation or gate page first run NextOrderChecked, so they know whether the
 * store's next order is picked for the security check. LSPayClient.Approve is static and is reset
 * in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Infrastructure.Data.Omniservice.ScanPayGo.Security;
using Infrastructure.Data.Omniservice.ScanPayGo.Setup;
using LSPay.Client;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.Services.Loyalty.Baskets;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Domain.Services.Loyalty.Transactions;
using MelriVik.Omni.Domain.Services.ScanPayGo.Security;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders;
using ScanPayGo.Host;
using ScanPayGo.Pages.Checkout;
using ScanPayGo.Pages.Payment;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScanPayGo.Tests
{
    public class PaymentTests : AppTests
    {
        private const string Milk = "5690000010014";
        private const string Eggs = "5690000010052";
        private const string RyeBread = "5690000010038";

        public PaymentTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// From home: opens the store (the nearest, or the N-th of the list), scans the codes into
        /// the basket and checks out, on the payment page.
        /// </summary>
        private static Phone CheckOut(Phone phone, int? store, params string[] barcodes)
        {
            phone.Do("tap Shop");
            if (store == null)
            {
                // Without an index, the store the app offers is accepted. With an index, the store
                // list is opened and that row is selected.
                phone.Do("tap \"Yes, Add card\"");
            }
            else
            {
                phone.Do("tap \"Select Different Store\"");
                phone.Do("select list " + store);
            }
            foreach (var barcode in barcodes)
            {
                // Each code gets its own scanning session and is added to the basket before the
                // next code is scanned.
                phone.Do("tap \"Start Scanning\"");
                phone.Do("scan " + barcode);
                phone.Do("tap AddToBasketButton");
            }
            phone.Do("tap Checkout");
            return phone;
        }

        /// <summary>
        /// The values of the QR codes on screen.
        /// </summary>
        private static string[] QrCodes(Phone phone)
        {
            // Splits Show's text into lines, keeps those beginning "qr: " and returns the text
            // after those four characters.
            return phone.Show().Split('\n').Select(x => x.Trim()).Where(x => x.StartsWith("qr: ")).Select(x => x.Substring(4)).ToArray();
        }

        /// <summary>
        /// Waits for a service call made off the app's UI thread, where its awaits do not wait
        /// for the app.
        /// </summary>
        private static T Call<T>(System.Func<Task<T>> call)
        {
            // Task.Run starts the call on the thread pool, and Result blocks the test until the
            // call finishes.
            return Task.Run(call).Result;
        }

        /// <summary>
        /// Waits for work of the app, letting the app run meanwhile.
        /// </summary>
        private static T Await<T>(Phone phone, Task<T> task)
        {
            // Each "wait 50" lets the app run 50 ms more, so work that needs the app's thread can
            // complete. The loop has no time limit.
            while (!task.IsCompleted)
                phone.Do("wait 50");
            return task.Result;
        }

        /// <summary>
        /// Pays orders of one milk past the app until the store's next order is (or is not) one
        /// that staff check: every Nth order of a store is checked.
        /// </summary>
        private void NextOrderChecked(string store, int everyNth, bool check)
        {
            service.UseService();
            var security = new SecurityService(new SecurityRepository());
            // Each Pay creates a paid one-milk order at the store and asks the service whether
            // that order is picked for the check.
            bool Pay() => Call(() => security.SecurityCheckProfileAsync(PaidOrder(store).Id, store));
            while (!Pay())
            {
            }
            // Worked example with everyNth 3: the while loop stops on a checked order. With check
            // false, the next order starts a new round and is not checked. With check true, two
            // more unchecked orders are paid, so the next order is the third one, which is
            // checked.
            for (var i = 0; check && i < everyNth - 1; i++)
                Pay();
        }

        private static SalesEntry PaidOrder(string store, decimal quantity = 1)
        {
            var order = new Order { StoreId = store, ContactName = "ScanPayGo Guest" };
            order.OrderLines.Add(new OrderLine { LineNumber = 1, ItemId = "1001", Quantity = quantity });
            // The amount is 229 per unit of item 1001, so quantity 2 pays 458.
            order.OrderPayments = new List<OrderPayment> { new OrderPayment { Amount = 229 * quantity, CurrencyFactor = 1, TenderType = "1" } };
            return Call(() => new BasketService(new BasketsRepository()).OrderCreateAsync(order));
        }

        private long Points(string cardId)
        {
            service.UseService();
            return Call(() => new MemberContactService().MemberContactGetPointBalanceAsync(new MemberRepository(), cardId));
        }

        /// <summary>
        /// The till scans the order's code and tells the service.
        /// </summary>
        private void Deliver(string customerOrderNo, bool paid = true)
        {
            using (var http = new HttpClient())
            {
                // The JSON is built by hand from the order number and a paid flag written as true
                // or false.
                var body = new StringContent("{\"customerOrderNo\":\"" + customerOrderNo + "\",\"paid\":" + (paid ? "true" : "false") + "}", Encoding.UTF8, "application/json");
                // The test fails here unless the service answers with a success status.
                Assert.True(http.PostAsync(service.Url + "/OrderDeliver", body).Result.IsSuccessStatusCode);
            }
        }

        [Fact]
        public void CardPaymentAtTheSimulatedStoreEndsOnTheCompletedPageAndEmptiesTheBasket()
        {
            // Makes S0001's next order unchecked, so the card payment can end on Confirmation.
            NextOrderChecked("S0001", 3, false);
            var phone = CheckOut(LogIn(StartAtHome(), "tom", "secret"), null, Milk);
            var screen = phone.Show();
            Assert.StartsWith("== Payment", screen);
            Assert.Contains("label: 229 kr.", screen);

            phone.Do("tap \"Pay With Card\"");
            phone.Do("tap \"Add Card\"");
            phone.Do("type MyCardNumberExpirationDate 12");
            // Typing 12 into the expiry field shows as "12/".
            Assert.Contains("]: 12/", phone.Show());
            screen = WaitFor(PayWithNewCard(phone, "4111111111111111"), "Confirmation");
            Assert.StartsWith("== Confirmation", screen);
            Assert.Contains("label: confirmed", screen);
            service.UseService();
            // The member's latest sales entry at the service is the 229 kr. order, with status
            // Complete.
            var order = Call(() => new TransactionService(new TransactionRepository()).GetSalesEntriesAsync("10000001", 1)).Single();
            Assert.Equal(229, order.TotalAmount);
            Assert.Equal(SalesEntryStatus.Complete, order.Status);

            phone.Do("tap Done");
            // Starting to shop again shows an empty basket. The basket read from local storage
            // must also have no first line; a missing basket and one without lines both give null
            // there.
            phone.Do("tap \"Yes, Add card\"");
            screen = phone.Show();
            Assert.Contains("label: 0 kr.", screen);
            Assert.DoesNotContain("Whole milk", screen);
            Assert.Null(Await(phone, new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().GetBasket())?.Items.FirstOrDefault());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void RememberedCardsAreOfferedNewestFirstAndTheLsPayStoreDeclinesTheChosenOne()
        {
            NextOrderChecked("S0001", 3, false);
            // A new data folder lets the test read its securestorage.json afterwards and means it
            // starts with no remembered cards.
            var data = NewDataFolder();
            var phone = CheckOut(StartAtHome(data), null, Milk);
            phone.Do("tap \"Pay With Card\"");
            WaitFor(PayWithNewCard(phone, "4111111111111111", remember: true), "Confirmation");
            // The card is kept by its brand and last digits, not by its number.
            Assert.DoesNotContain("4111111111111111", File.ReadAllText(Path.Combine(data, "securestorage.json")));
            phone.Do("tap Done");

            CheckOut(phone, null, Milk);
            var screen = phone.Show();
            Assert.Contains("button: Visa - 1111", screen);
            Assert.Contains("button: Pay Now", screen);
            Assert.StartsWith("== Confirmation", WaitFor(PayWithNewCard(phone, "5555555555554444", remember: true), "Confirmation"));
            phone.Do("tap Done");

            CheckOut(phone, 1, Milk);
            screen = phone.Show();
            // The pattern needs the MasterCard button before the Visa button, with any lines
            // between them, so the newer card is offered first.
            Assert.Matches("button: MasterCard - 4444\\n(.*\\n)*button: Visa - 1111", screen);
            phone.Do("tap \"Visa - 1111\"");
            phone.Do("tap \"Pay Now\"");
            // At store index 1, the LS Pay store, the remembered Visa is declined. Approve is set
            // true only inside the test that restores it to false.
            Assert.Contains("The card payment was declined.", phone.Show());
        }

        [Fact]
        public void PointsPayTheBasketAndComeOffTheBalance()
        {
            var before = Points("10000001");
            var phone = CheckOut(LogIn(StartAtHome(), "tom", "secret"), null, Milk);
            phone.Do("tap \"Pay With Loyalty Points\"");
            Assert.StartsWith("== Confirmation", phone.Show());
            // Milk costs 229 kr., and at this member's point rate of 0.5 that is 458 points.
            Assert.Equal(before - 458, Points("10000001"));
        }

        [Fact]
        public void TooFewPointsShowTheAlertAndNothingIsPaid()
        {
            var before = Points("10000002");
            // This member's points do not cover eggs and rye bread, so the page stays on Payment
            // and the balance stays the same.
            var phone = CheckOut(LogIn(StartAtHome(), "anna", "flowers"), null, Eggs, RyeBread);
            phone.Do("tap \"Pay With Loyalty Points\"");
            var screen = phone.Show();
            Assert.StartsWith("== Payment", screen);
            Assert.Contains("alert: Lack of Royalty Points", screen);
            Assert.Equal(before, Points("10000002"));
        }

        [Fact]
        public void PayingAtTheTillShowsTheOrderCodeAndCompletesWhenTheTillDeliversIt()
        {
            var phone = CheckOut(StartAtHome(), null, Milk);
            phone.Do("tap \"Pay At POS\"");
            Assert.StartsWith("== Pay Qr", phone.Show());
            var code = Assert.Single(QrCodes(phone));
            // The order number is the "CO" followed by digits inside the DocID element of the
            // code's value.
            var orderNo = Regex.Match(code, "<ScanPayGo><DocID>(CO\\d+)</DocID></ScanPayGo>").Groups[1].Value;
            // After 1.5 s without a delivery, the app still waits on the Pay Qr page.
            phone.Do("wait 1500");
            Assert.StartsWith("== Pay Qr", phone.Show());
            // For a while the till can't be asked; the app asks again.
            ServiceDown();
            System.Threading.Thread.Sleep(1500);
            // Points the client back at the running service before the till delivers the order.
            service.UseService();

            Deliver(orderNo);
            // The app is not looked at for a few of its checks: it shows the result once.
            System.Threading.Thread.Sleep(3500);
            var screen = WaitFor(phone, "Confirmation");
            Assert.StartsWith("== Confirmation", screen);
            Assert.Contains("Please proceed to the POS", screen);
            // Exactly one completed page is on the navigation stack, so the repeated checks did
            // not push it twice.
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack.OfType<CheckoutCompletedPage>());
        }

        [Fact]
        public void TheGateStoreShowsTheLeaveCodeAfterPayingThenTheSurvey()
        {
            // With everyNth 2 and check false, this order at S0003 is not picked, so paying leads
            // to the gate code and not to Random Check.
            NextOrderChecked("S0003", 2, false);
            var phone = CheckOut(StartAtHome(), 2, Milk);
            phone.Do("tap \"Pay With Card\"");
            var screen = WaitFor(PayWithNewCard(phone, "4111111111111111"), "OpenGateQrCode");
            Assert.StartsWith("== OpenGateQrCode", screen);
            Assert.Contains("label: Scan Qr Code To Exit", screen);
            var code = Assert.Single(QrCodes(phone));
            // Asking the service to open the gate with the shown code gets the already-used
            // message.
            Assert.Equal("This gate code has been used already.", Call(() => new SecurityService(new SecurityRepository()).OpenGateAsync(code, "S0003", "", "", false, false)));

            phone.Do("tap Leaving");
            Assert.StartsWith("== Why Random Check?", phone.Show());

            // The exit code that the payment page asks for while the gate can't be asked.
            ServiceDown();
            // The page is pushed on the app's dispatcher, so the navigation runs on the app's
            // thread.
            HeadlessPlatform.Dispatcher.Run(() => Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { true, true })));
            // WaitUntil keeps the app running until a popup appears; after that no QR code may be
            // on screen.
            WaitUntil(phone, () => phone.Show().Contains("popup:"));
            Assert.Contains("popup:", phone.Show());
            Assert.Empty(QrCodes(phone));
        }

        [Fact]
        public void ABasketPickedForTheSecurityCheckGoesToStaffThenTheSurvey()
        {
            // With check true, this order is the picked one, so the payment leads to Random Check.
            NextOrderChecked("S0003", 2, true);
            var phone = CheckOut(StartAtHome(), 2, Milk);
            phone.Do("tap \"Pay With Card\"");
            var screen = WaitFor(PayWithNewCard(phone, "4111111111111111"), "Random Check");
            Assert.StartsWith("== Random Check", screen);
            Assert.Contains("label: Staff notified.", screen);

            phone.Do("tap Done");
            Assert.StartsWith("== Why Random Check?", phone.Show());
            phone.Do("tap emoticon-happy.svg");
            phone.Do("tap Close");
            screen = phone.Show();
            // After the survey the app returns to the scanner, and the basket shows 0 kr.
            Assert.StartsWith("== ScanPayGoScannerPage", screen);
            Assert.Contains("label: 0 kr.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ACardAddedThroughLsPayPaysAtTheLsPayStoreAndIsListedOnTheProfile()
        {
            // Approve is static, so the finally block resets it even when an assertion fails, and
            // later tests see it false.
            LSPayClient.Approve = true;
            try
            {
                var phone = CheckOut(LogIn(StartAtHome(), "tom", "secret"), 1, Milk);
                phone.Do("tap \"Pay With Card\"");
                phone.Do("tap \"Add Card\"");
                var screen = phone.Show();
                Assert.StartsWith("== Payment", screen);
                // A card added through LS Pay is shown masked, with its first six and last four
                // digits.
                Assert.Contains("button: 411111******1111", screen);
                phone.Do("tap \"Pay Now\"");
                Assert.StartsWith("== Confirmation", phone.Show());

                phone.Do("tap Done");
                phone.Do("tap \"More Info On Item\"");
                phone.Do("tap \"Tom Jonsson\"");
                screen = phone.Show();
                // The member profile lists the card's type and its last four digits.
                Assert.Contains("label: Credit Card", screen);
                Assert.Contains("label: End with 1111", screen);
            }
            finally
            {
                LSPayClient.Approve = false;
            }
        }

        [Fact]
        public void PayCardDemoPageReachedByItsRoutePaysTheOrder()
        {
            NextOrderChecked("S0001", 3, false);
            var data = NewDataFolder();
            var phone = CheckOut(StartAtHome(data), null, Milk);
            // The order comes from the PaymentModel bound to the last visible page, which is the
            // payment page that CheckOut left open.
            var order = ((PaymentModel)HeadlessPlatform.VisiblePages().Last().BindingContext).Order;
            HeadlessPlatform.Dispatcher.Run(() => Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.PayCardPage, new object[] { order })));
            // The entries are filled by index: card number, expiry and security code.
            phone.Do("type \"entry #0\" 4111-1111-1111-1111");
            phone.Do("type \"entry #1\" 12/30");
            phone.Do("type \"entry #2\" 123");
            phone.Do("tap \"Pay With Card\"");
            Assert.StartsWith("== Confirmation", phone.Show());
            // The typed card number must not appear in the app's secure storage file.
            Assert.DoesNotContain("4111-1111-1111-1111", File.ReadAllText(Path.Combine(data, "securestorage.json")));
        }

        [Fact]
        public void PaymentOptionsFollowTheStoreProfileAndTheMember()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            var setups = new SetupService(new SetupRepository());
            PaymentModel ModelFor(string store)
            {
                // Each model is made after that store's setup is loaded into AppData, so its Allow
                // flags follow that store.
                Utils.AppData.ScanPayGoAppSetup = Await(phone, setups.GetScanPayGoSetupAsync(store));
                return new PaymentModel();
            }

            var simulated = ModelFor("S0001");
            // S0001 offers all four ways to pay and calls its platform payment Google Pay.
            Assert.True(simulated.AllowPayingWithCard && simulated.AllowPayingWithLoyaltyPoints && simulated.AllowPayingAtPos && simulated.AllowPlatformPayment);
            Assert.Equal("Google Pay", simulated.PlatformPaymentName);

            var lsPay = ModelFor("S0002");
            Assert.True(lsPay.AllowPayingWithCard && lsPay.AllowPayingAtPos);
            Assert.False(lsPay.AllowPayingWithLoyaltyPoints || lsPay.AllowPlatformPayment);

            var gate = ModelFor("S0003");
            Assert.True(gate.AllowPayingWithCard && gate.AllowPayingWithLoyaltyPoints);
            Assert.False(gate.AllowPayingAtPos);

            // With nobody logged on, points are not offered, even at S0001.
            Utils.AppData.UserLoggedOn = null;
            Assert.False(ModelFor("S0001").AllowPayingWithLoyaltyPoints);
        }

        [Fact]
        public void GooglePayAtKringlanClosedWithoutPayingLeavesTheBasketUnpaid()
        {
            var phone = CheckOut(StartAtHome(), null, Milk);
            var cancelled = 0;
            // Counts cancellations from the platform payment service; tapping Google Pay here must
            // cancel exactly once and stay on Payment.
            DependencyService.Get<IPlatformPayment>().OnTokenizationCancelled += (sender, e) => cancelled++;
            phone.Do("tap \"Google Pay\"");
            Assert.Equal(1, cancelled);
            var screen = phone.Show();
            Assert.StartsWith("== Payment", screen);
            Assert.Contains("button: Pay With Card", screen);
            phone.Do("back");
            // Back in the basket, the milk is still there at 229 kr., so nothing was paid.
            Assert.Contains("Whole milk 1 l | PCS | 229 kr.", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void PointsNeededAreTheTotalOverThePointRate()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            CheckOut(phone, null, Milk);
            var model = (PaymentModel)HeadlessPlatform.VisiblePages().Last().BindingContext;
            // With a rate of 0.5, the 229 kr. milk needs 229 / 0.5 = 458 points.
            Assert.Equal(0.5m, model.MemberPoints);
            Assert.Equal(Points("10000001"), model.MemberBalance);

            // A balance of 457 is one point short, so the order is refused.
            model.MemberBalance = 457;
            // The task is left running while the phone runs 100 ms and the alert is checked and
            // answered. Only after that is its result read, and it must be false.
            var refused = model.PostOrderWithLoyaltyPoints();
            phone.Do("wait 100");
            Assert.Contains("alert: Lack of Royalty Points", phone.Show());
            phone.Do("answer Ok");
            Assert.False(Await(phone, refused));

            var before = Points("10000001");
            model.MemberBalance = 458;
            // A balance of exactly 458 is enough: the order is paid, and 458 come off the real
            // balance.
            Assert.True(Await(phone, model.PostOrderWithLoyaltyPoints()));
            Assert.Equal(before - 458, Points("10000001"));
        }

        [Fact]
        public void TheTillCheckSendsAnOrderDeliveredUnpaidToStaff()
        {
            service.UseService();
            var order = new Order { StoreId = "S0001", ContactName = "ScanPayGo Guest" };
            order.OrderLines.Add(new OrderLine { LineNumber = 1, ItemId = "1001", Quantity = 1 });
            // The order is made with no payments and reads PENDING until the till reports it.
            var model = new PayAtPosModel { SalesEntry = Call(() => new BasketService(new BasketsRepository()).OrderCreateAsync(order)) };
            Assert.Equal("PENDING", Call(model.OrderHasBeenScannedToPos).OrderStatus);

            // Once the order is delivered unpaid, its status becomes DELIVERED and CheckOrder
            // returns true.
            Deliver(model.SalesEntry.CustomerOrderNo, paid: false);
            Assert.Equal("DELIVERED", Call(model.OrderHasBeenScannedToPos).OrderStatus);
            Assert.True(Call(model.CheckOrder));
        }
    }
}
