/*
 * Calls SetupService with a SetupRepository directly, outside the app, to check the store setups
 * that come back from the commerce service fixture. The constructor points the client calls at the
 * fixture and gives each test a fresh data folder through the AppDataDirectory setting. The
 * fallback test depends on that folder: a setup fetched once is read back from it when the service
 * URL is dead, and a new empty folder makes the same call return null.
 */
using System;
using System.Threading.Tasks;
using Infrastructure.Data.Omniservice.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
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
            // UseService with no argument points the calls at the fixture again; the fallback test
            // leaves this shared fixture on a dead URL.
            service.UseService();
            AppContext.SetData("AppDataDirectory", StartTests.NewDataFolder());
        }

        [Fact]
        public async Task StoreProfileFlagsArriveMappedInTheSetup()
        {
            var setupService = new SetupService(new SetupRepository());

            var first = await setupService.GetScanPayGoSetupAsync("S0001");
            // The payment types are flags, so S0001 allowing card, points and cash is their
            // combination.
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.PointsPayment | ScanPayGoPaymentType.CashPayment, first.AllowedPaymentTypes);
            Assert.Equal(ScanPayGoCatalogType.ItemCategory, first.CatalogType);
            Assert.Equal(ScanPayGoCardPaymentMethod.SIMULATED, first.CardPaymentMethod);
            Assert.False(first.OpenGateEnabled);
            Assert.Equal(1000, first.CheckStatusTimer);

            var second = await setupService.GetScanPayGoSetupAsync("S0002");
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.CashPayment, second.AllowedPaymentTypes);
            Assert.Equal(ScanPayGoCatalogType.Hierarchy, second.CatalogType);
            Assert.Equal(ScanPayGoCardPaymentMethod.LsPay, second.CardPaymentMethod);
            // The URL is built from the fixture's address.
            Assert.Equal(service.Address + "/audkenni", second.AudkenniBaseUrl);

            var third = await setupService.GetScanPayGoSetupAsync("S0003");
            Assert.True(third.OpenGateEnabled && third.CloseGateEnabled && third.CustomerSurveyEnabled);
        }

        [Fact]
        public async Task SetupFallsBackToTheCachedCopyWhenTheServiceIsDown()
        {
            var setupService = new SetupService(new SetupRepository());
            await setupService.GetScanPayGoSetupAsync("S0002");

            // From here on no fetch can reach the service.
            service.UseService(CommerceServiceFixture.DeadUrl());

            // This call succeeds only because the first fetch stored S0002 in the current data
            // folder.
            var cached = await setupService.GetScanPayGoSetupAsync("S0002");
            Assert.Equal(ScanPayGoCatalogType.Hierarchy, cached.CatalogType);
            Assert.Equal(ScanPayGoPaymentType.CardPayment | ScanPayGoPaymentType.CashPayment, cached.AllowedPaymentTypes);

            // A new folder holds no cached copy, so with the service still down the same call
            // gives null.
            AppContext.SetData("AppDataDirectory", StartTests.NewDataFolder());
            Assert.Null(await setupService.GetScanPayGoSetupAsync("S0002"));
        }
    }
}
