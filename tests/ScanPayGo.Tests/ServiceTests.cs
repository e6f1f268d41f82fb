using System;
using System.Threading.Tasks;
using Infrastructure.Data.Omniservice.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The app's client classes against the commerce service stand-in.
    /// </summary>
    public class ServiceTests : IClassFixture<CommerceServiceFixture>
    {
        private readonly CommerceServiceFixture service;

        public ServiceTests(CommerceServiceFixture service)
        {
            this.service = service;
            service.UseService();
            AppContext.SetData("AppDataDirectory", StartTests.NewDataFolder());
        }

        [Fact]
        public async Task StoreProfileFlagsArriveMappedInTheSetup()
        {
            var setupService = new SetupService(new SetupRepository());

            var first = await setupService.GetScanPayGoSetupAsync("S0001");
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.PointsPayment | ScanPayGoPaymentType.CashPayment, first.AllowedPaymentTypes);
            Assert.Equal(ScanPayGoCatalogType.ItemCategory, first.CatalogType);
            Assert.Equal(ScanPayGoCardPaymentMethod.SIMULATED, first.CardPaymentMethod);
            Assert.False(first.OpenGateEnabled);
            Assert.Equal(1000, first.CheckStatusTimer);

            var second = await setupService.GetScanPayGoSetupAsync("S0002");
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.CashPayment, second.AllowedPaymentTypes);
            Assert.Equal(ScanPayGoCatalogType.Hierarchy, second.CatalogType);
            Assert.Equal(ScanPayGoCardPaymentMethod.LsPay, second.CardPaymentMethod);
            Assert.Equal(service.Address + "/audkenni", second.AudkenniBaseUrl);

            var third = await setupService.GetScanPayGoSetupAsync("S0003");
            Assert.True(third.OpenGateEnabled && third.CloseGateEnabled && third.CustomerSurveyEnabled);
        }

        [Fact]
        public async Task SetupFallsBackToTheCachedCopyWhenTheServiceIsDown()
        {
            var setupService = new SetupService(new SetupRepository());
            await setupService.GetScanPayGoSetupAsync("S0002");

            service.UseService(CommerceServiceFixture.DeadUrl());

            var cached = await setupService.GetScanPayGoSetupAsync("S0002");
            Assert.Equal(ScanPayGoCatalogType.Hierarchy, cached.CatalogType);
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.CashPayment, cached.AllowedPaymentTypes);

            AppContext.SetData("AppDataDirectory", StartTests.NewDataFolder());
            Assert.Null(await setupService.GetScanPayGoSetupAsync("S0002"));
        }

        [Fact]
        public async Task ServiceErrorReachesTheCallerWithItsStatusCode()
        {
            var error = await Assert.ThrowsAsync<LSOmniException>(
                () => new MemberContactService().MemberContactLogonAsync(new MemberRepository(), "tom", "wrong", ""));

            Assert.Equal(StatusCode.AuthenticationFailed, error.StatusCode);
        }

        [Fact]
        public async Task BasketCalculationTotalsLinesAndQuantities()
        {
            var items = new ItemService(new LoyItemRepository());
            var milk = await items.GetItemByBarcodeAsync("5690000010014", "S0001");
            var bananas = await items.GetItemByBarcodeAsync("5690000010076", "S0001");
            var basket = new OneList { ListType = ListType.Basket, StoreId = "S0001" };
            basket.AddItem(new OneListItem(milk, 2), true);
            basket.AddItem(new OneListItem(milk, 1), true);
            basket.AddItem(new OneListItem(bananas, 0.5m, true, false), true);

            var order = await new OneListService(new OneListRepository()).OneListCalculateAsync(basket);

            Assert.Equal(2, order.OrderLines.Count);
            Assert.Equal(3, order.OrderLines[0].Quantity);
            Assert.Equal(0.5m, order.OrderLines[1].Quantity);
            Assert.Equal(3 * milk.AmtFromVariantsAndUOM(null, null) + 0.5m * bananas.AmtFromVariantsAndUOM(null, null), order.TotalAmount);
            Assert.Equal(basket.TotalAmount, order.TotalAmount);
        }
    }
}
