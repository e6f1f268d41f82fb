/*
 * Drives the app through the Phone's text commands for purchase history and shopping lists. Each
 * outcome is checked on the screen text from Show and often also at the service, through a
 * OneListService that bypasses the app. Each test makes its own members with NewMember and uses
 * the result as the card id, logs in from the home page, and ends by asserting that the phone
 * logged no errors. The sharing and membership tests read a list's card links back from the
 * service to check invitation status and who is still on the list.
 */
using System.Collections.Generic;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.Services.Loyalty.Baskets;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using ScanPayGo.Host;
using ScanPayGo.Strings;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// Purchase history and shopping lists: each test's members are its own, so their lists and
    /// purchases are only the test's.
    /// </summary>
    public class ListTests : AppTests
    {
        // The host names an image, and a swipe action by its image, by the image's file.
        private const string AddIcon = "add.svg";
        private const string ScanIcon = "scanner.svg";
        private const string Delete = "delete.svg";
        private const string Share = "export-variant.svg";

        /// <summary>
        /// Reads and seeds lists at the service directly, alongside the app, so the tests can check
        /// what the app actually stored.
        /// </summary>
        private readonly OneListService lists = new OneListService(new OneListRepository());

        public ListTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// Taps the swipe action with the image on the row (counting the rows that can be swiped).
        /// </summary>
        private static void Swipe(Phone phone, int row, string action)
        {
            // The command names the image file and an index; for example, "tap delete.svg #1" taps
            // the delete action of the second row that can be swiped.
            phone.Do("tap " + action + " #" + row);
        }

        private List<OneListLink> LinksOf(string card)
        {
            // Single throws unless the card has exactly one wish list, so callers must have made
            // exactly one. The links include the owner's own link, which is why a list with no
            // guests has a single link and callers pick guests with !Owner.
            return lists.OneListGetByCardIdAsync(card, ListType.Wish, false).Result.Single().CardLinks;
        }

        [Fact]
        public void HistoryShowsAPurchaseWhoseLinesMoveToANewList()
        {
            var card = NewMember("hanna");
            // The purchase is made at the service directly and is not made through the app: 2 of
            // item 1001 and 0.5 of item 1007, paid with 657. The history then splits this as 458
            // kr. plus 199 kr.
            var order = new Order { StoreId = "S0001", CardId = card };
            order.OrderLines.Add(new OrderLine { ItemId = "1001", Quantity = 2 });
            order.OrderLines.Add(new OrderLine { ItemId = "1007", Quantity = 0.5m });
            order.OrderPayments.Add(new OrderPayment { TenderType = "1", Amount = 657, CurrencyFactor = 1 });
            new BasketService(new BasketsRepository()).OrderCreateAsync(order).Wait();

            var phone = LogIn(StartAtHome(), "hanna", "pw");
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Purchase History\"");
            Assert.Contains("657 kr.", phone.Show());
            phone.Do("select list 0");
            var screen = phone.Show();
            Assert.Contains("[0] off | Whole milk 1 l | 2 PCS | 458 kr.", screen);
            Assert.Contains("[1] off | Bananas | 0.5 KG | 199 kr.", screen);

            // Selecting rows 0 and 1 turns both lines on; their state shows as "off" before and
            // "on" after.
            phone.Do("select SalesEntryDetailView 0");
            phone.Do("select SalesEntryDetailView 1");
            Assert.Contains("[1] on | Bananas", phone.Show());
            phone.Do("tap \"Move To Shopping List\"");
            phone.Do("tap \"Create a list\"");
            phone.Do("answer Bought again");
            phone.Do("tap \"Bought again\"");
            // Two backs leave the history pages before the Lists tab is opened.
            phone.Do("back");
            phone.Do("back");
            phone.Do("tap Lists");
            phone.Do("select list 0");
            screen = phone.Show();
            Assert.StartsWith("== Bought again", screen);
            // On the list, units show in lower case ("2 pcs"), while the history shows "PCS".
            Assert.Contains("Whole milk 1 l | 2 pcs", screen);
            Assert.Contains("Bananas | 0.5 kg", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ListIsSharedAsTextAndDeleted()
        {
            NewMember("ivar");
            var shared = new List<string>();
            // Share.Shared is static, so the handler is removed again after the last share and
            // before the assertions. That keeps later tests from adding to this list.
            System.EventHandler<string> share = (sender, text) => shared.Add(text);
            Xamarin.Essentials.Share.Shared += share;
            var phone = LogIn(StartAtHome(), "ivar", "pw");
            phone.Do("tap Lists");
            phone.Do("tap Add");
            phone.Do("answer Picnic");
            // Sharing the still-empty list shows an alert and sends no text; the Single further
            // down confirms that only the later share produced any.
            Swipe(phone, 0, Share);
            Assert.Contains("alert: Get Shopping", phone.Show());
            phone.Do("answer Ok");

            phone.Do("select list 0");
            // The third scan-icon tap opens the camera without scanning, and the back that follows
            // must close it, as CameraOpen checks.
            phone.Do("tap " + ScanIcon);
            phone.Do("scan 5690000010014");
            phone.Do("tap " + ScanIcon);
            phone.Do("scan 5690000010021");
            phone.Do("tap " + ScanIcon);
            phone.Do("back");
            Assert.False(CameraOpen());
            // Deletes the line in row 1 inside the list. The shared text below must then name milk
            // and leave out the deleted item.
            Swipe(phone, 1, Delete);
            phone.Do("back");
            Swipe(phone, 0, Share);
            Xamarin.Essentials.Share.Shared -= share;
            // The shared text starts with the list name, followed by each line as name, " - ", and
            // the quantity with one decimal.
            Assert.Contains("Picnic: Whole milk 1 l - 1.0 Qty:\n", shared.Single());
            Assert.DoesNotContain("Skyr", shared.Single());

            // On the Lists page, the delete action on row 0 removes the whole list.
            Swipe(phone, 0, Delete);
            Assert.DoesNotContain("Picnic", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ListTakesItemsBySearchFreeTextAndScanAQuantityAndANewName()
        {
            NewMember("jon");
            var phone = LogIn(StartAtHome(), "jon", "pw");
            phone.Do("tap Lists");
            phone.Do("tap Add");
            phone.Do("answer Weekend");
            phone.Do("select list 0");
            phone.Do("tap " + AddIcon);
            phone.Do("type entry milk");
            Assert.Contains("[0] Whole milk 1 l |", phone.Show());
            // The add icon at index 1 takes the typed words as a free-text line. The list later
            // shows that line with a quantity but no price.
            phone.Do("tap " + AddIcon + " #1");
            phone.Do("type entry Paper towels");
            phone.Do("tap " + AddIcon);
            phone.Do("back");
            phone.Do("tap " + ScanIcon);
            phone.Do("scan 5690000010076");

            phone.Do("tap tap");
            phone.Do("tap " + AddIcon);
            // ChangeName renames the list, and the Lists page shows the new name after back.
            phone.Do("tap ChangeName");
            phone.Do("answer Weekend trip");
            phone.Do("back");
            Assert.Contains("Weekend trip", phone.Show());

            phone.Do("select list 0");
            phone.Do("tap \"Whole milk 1 l\"");
            var screen = phone.Show();
            Assert.StartsWith("== Weekend trip", screen);
            // Milk at 2 pcs shows 458 kr., twice the 229 kr. unit price. Bananas at 1 kg show 398
            // kr.
            Assert.Contains("| 2 | tap | Whole milk 1 l | 2 pcs | 458 kr.", screen);
            Assert.Contains("| tap | 1 | Paper towels", screen);
            Assert.Contains("| 1 | tap | Bananas | 1 kg | 398 kr.", screen);
            // Opening the milk line shows the item's description as a label on the same screen.
            Assert.Contains("label: Fresh Icelandic whole milk, 3.9% fat.", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ListSharedWithANewAccountIsAcceptedWhenItOpensIt()
        {
            var owner = NewMember("kari");
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"Sign in\"");
            // An account for lilja is created, but the phone then logs in as kari, the owner.
            // Lilja opens the list only later, under her own login.
            phone.Do("tap \"Create account and Continue\"");
            phone.Do("type CreateAccountUsername lilja");
            phone.Do("type CreateAccountEmail lilja@example.com");
            phone.Do("type CreateAccountNewPassword secret1");
            phone.Do("type CreateAccountNewPasswordConfirmation secret1");
            phone.Do("tap \"Create me an account\"");
            phone.Do("type UserField kari");
            phone.Do("type PasswordField pw");
            phone.Do("tap Log-In");

            phone.Do("tap Lists");
            phone.Do("tap Add");
            phone.Do("answer Party");
            phone.Do("select list 0");
            phone.Do("tap \"add person\"");
            // The button text comes from AppResources, so the test follows the app's own string.
            phone.Do("tap \"" + AppResources.AddingPersonToShoppingListPage_AddContactToList + "\"");
            phone.Do("answer lilja@example.com");
            phone.Do("back");
            phone.Do("tap \"add person\"");
            Assert.Contains("| lilja |", phone.Show());
            // Inviting by email leaves one guest link at the service in the Invited state. It
            // turns Accepted only when lilja opens the list, as checked below.
            Assert.Equal(LinkStatus.Invited, LinksOf(owner).Single(x => !x.Owner).Status);

            phone.Do("back");
            phone.Do("back");
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log Out\"");
            LogIn(phone, "lilja", "secret1");
            phone.Do("tap Lists");
            // The Lists row for the shared list names the owner and then the guest.
            Assert.Contains("Party | kari, lilja", phone.Show());
            phone.Do("select list 0");
            Assert.StartsWith("== Party", phone.Show());
            Assert.Equal(LinkStatus.Accepted, LinksOf(owner).Single(x => !x.Owner).Status);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void PersonIsInvitedByCardNumberButNotByAnAddressNoMemberHas()
        {
            var owner = NewMember("mads");
            var guest = NewMember("nina");
            var phone = LogIn(StartAtHome(), "mads", "pw");
            phone.Do("tap Lists");
            phone.Do("tap Add");
            phone.Do("answer Trip");
            phone.Do("select list 0");
            phone.Do("tap \"add person\"");
            var addContact = "tap \"" + AppResources.AddingPersonToShoppingListPage_AddContactToList + "\"";

            // An email that no member has shows "Account not found" and adds no link, so the list
            // keeps only its owner's link.
            phone.Do(addContact);
            phone.Do("answer nobody@example.com");
            Assert.Contains("Account not found", phone.Show());
            phone.Do("answer Ok");
            Assert.Single(LinksOf(owner));

            phone.Do(addContact);
            // Inviting by card number, using NewMember's result, links that card with status
            // Invited.
            phone.Do("answer " + guest);
            Assert.Contains("| nina |", phone.Show());
            var link = LinksOf(owner).Single(x => !x.Owner);
            Assert.Equal(guest, link.CardId);
            Assert.Equal(LinkStatus.Invited, link.Status);

            // With the service unreachable, the same invite ends in a popup and not in a logged
            // error.
            ServiceDown();
            phone.Do(addContact);
            phone.Do("answer " + guest);
            Assert.Contains("popup:", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void OnlyTheOwnerTakesPeopleOffAListAndAMemberLeavesIt()
        {
            var owner = NewMember("olga");
            var member = NewMember("per");
            var other = NewMember("ragna");
            // The list and both guest links are made at the service, each link first Invited and
            // then Accepted, so the app shows the guests as members.
            var list = lists.OneListSaveAsync(new OneList { ListType = ListType.Wish, CardId = owner, Description = "Cabin" }, false).Result;
            foreach (var card in new[] { member, other })
            {
                lists.OneListLinkingAsync(list.Id, card, "", LinkStatus.Invited).Wait();
                lists.OneListLinkingAsync(list.Id, card, "", LinkStatus.Accepted).Wait();
            }

            var phone = LogIn(StartAtHome(), "per", "pw");
            phone.Do("tap Lists");
            phone.Do("select list 0");
            phone.Do("tap \"add person\"");
            // Per is a member and not the owner, so the people page offers him no delete action.
            Assert.DoesNotContain(Delete, phone.Show());
            phone.Do("back");
            phone.Do("back");
            // A member swiping delete leaves the list: it vanishes from his screen, while the
            // service keeps only olga and ragna on it.
            Swipe(phone, 0, Delete);
            Assert.DoesNotContain("Cabin", phone.Show());
            Assert.Equal(new[] { "olga", "ragna" }, LinksOf(owner).Select(x => x.Name));

            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log Out\"");
            LogIn(phone, "olga", "pw");
            phone.Do("tap Lists");
            phone.Do("select list 0");
            phone.Do("tap \"add person\"");
            Assert.Contains(Delete, phone.Show());
            // As owner, olga deletes row 1 on the people page, which the check below shows is
            // ragna, leaving only her own link.
            Swipe(phone, 1, Delete);
            Assert.DoesNotContain("ragna", phone.Show());
            Assert.Equal(new[] { "olga" }, LinksOf(owner).Select(x => x.Name));

            phone.Do("back");
            phone.Do("back");
            // The owner deleting the list removes it at the service, so her card has no wish lists
            // left.
            Swipe(phone, 0, Delete);
            Assert.Empty(lists.OneListGetByCardIdAsync(owner, ListType.Wish, false).Result);
            Assert.Empty(phone.Errors);
        }
    }
}
