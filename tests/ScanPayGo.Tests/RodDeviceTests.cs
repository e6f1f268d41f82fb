/*
 * Runs the app under a device name that RodDeviceHelper recognizes, where scans from the device go
 * straight into the basket, and also checks the name matching directly. The two app tests start on
 * the home page through StartAtHome, send hardware scans with phone.Do and read the rendered
 * screen text from phone.Show. The last test calls RodDeviceHelper.IsRodDevice without starting
 * any app.
 */
using ScanPayGo.Extensions.Rod;
using ScanPayGo.Host;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// A shop-owned scanner: its home is the basket page, fed by the device's own scanner.
    /// </summary>
    public class RodDeviceTests : AppTests
    {
        public RodDeviceTests(CommerceServiceFixture service) : base(service)
        {
        }

        [Fact]
        public void ScannedBarcodesFillTheBasketAndCheckoutPaysByCard()
        {
            // With this device name, home is expected to be the basket page rather than the store
            // choice that other tests start on.
            var phone = StartAtHome(device: "TC70x");
            Assert.StartsWith("== Basket", phone.Show());
            phone.Do("scan 5690000010014");
            phone.Do("scan 1234567890128");
            // An unknown code raises a popup that must be answered before scanning goes on; it
            // adds no line.
            Assert.Contains("label: Item not found", phone.Show());
            phone.Do("answer Ok");
            phone.Do("scan 5690000010076");
            var screen = phone.Show();
            Assert.Contains("[0] 1 | Whole milk 1 l | 229 kr.", screen);
            Assert.Contains("[1] 1 | Bananas | 398 kr.", screen);
            // 627 = 229 for the milk plus 398 for the bananas.
            Assert.Contains("label: Total: 627 kr.", screen);
            Assert.DoesNotContain("popup:", screen);

            phone.Do("tap Checkout");
            Assert.Contains("label: 627 kr.", phone.Show());
            phone.Do("tap \"Pay With Card\"");
            // The simulated card payment takes a while, so WaitFor polls until the Confirmation
            // page is in front.
            screen = WaitFor(PayWithNewCard(phone, "4111111111111111"), "Confirmation");
            Assert.StartsWith("== Confirmation", screen);
            Assert.Contains("label: confirmed", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ScansReachTheBasketOnlyWhileItIsOnScreen()
        {
            var phone = StartAtHome(device: "TC70x");
            phone.Do("scan 5690000010014");
            phone.Do("tap Checkout");
            // This scan arrives while Checkout is in front, and the bananas are still missing
            // after going back, so such scans are dropped rather than queued.
            phone.Do("scan 5690000010076");
            phone.Do("back");
            Assert.DoesNotContain("Bananas", phone.Show());

            phone.Do("scan 5690000010076");
            Assert.Contains("[1] 1 | Bananas | 398 kr.", phone.Show());
        }

        [Fact]
        public void ShopOwnedDevicesAreKnownByExactDeviceOrModelName()
        {
            // A match on either argument is enough; the other may be null or any other name.
            Assert.True(RodDeviceHelper.IsRodDevice("TC70x", null));
            Assert.True(RodDeviceHelper.IsRodDevice("PS20JP", "other"));
            Assert.True(RodDeviceHelper.IsRodDevice("other", "PS20J"));
            // The lowercase forms are expected to fail, so the names must match exactly, case
            // included.
            Assert.False(RodDeviceHelper.IsRodDevice("tc70x", "ps20j"));
            Assert.False(RodDeviceHelper.IsRodDevice(null, null));
        }
    }
}
