/*
 * Holds the app's shared state in static properties: the signed-in contact, the basket, store,
 * offer and category data, and the Omni environment. Basket is built on first read as a
 * basket-type list, and Environment starts an asynchronous fetch on first read. ClearUser drops
 * the user-bound data, ClearStoreData drops the store-dependent catalogs, and Clear resets
 * everything, so later reads rebuild the basket and fetch the environment again.
 */
using System;
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.Base.Utils;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.Services.Base.Loyalty;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Shared;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;

namespace ScanPayGo.Utils
{
    public class AppData
    {
        private static bool isLoadingEnvironment;
        private static OneList basket;
        public static OneList Basket
        {
            get
            {
                if (basket != null)
                    return basket;

                basket = new OneList
                {
                    ListType = ListType.Basket
                };

                // The card id is set only when the basket is first built and reads the contact's
                // first card, so the contact must hold at least one card; a basket built before
                // logon keeps no card id until Basket is set to null.
                if (UserLoggedOn != null)
                    Basket.CardId = UserLoggedOn.Cards[0].Id;

                return basket;
            }
            set => basket = value;
        }
        public static MemberContact UserLoggedOn { get; set; }

        public static List<PublishedOffer> PublishedOffers { get; set; }
        public static List<ItemCategory> ItemCategories { get; set; }
        public static List<Hierarchy> Hierarchies { get; set; }
        public static List<Store> Stores { get; set; }

        public static Store SelectedStore { get; set; }
        public static ScanPayGoSetup ScanPayGoAppSetup { get; set; }
        public static Store ScanPayGoStore { get; set; }

        public const bool SetupAllowUrlChange = true;

        private static OmniEnvironment environment;
        public static OmniEnvironment Environment
        {
            get
            {
                // The first read starts LoadEnvironment and returns null, because the fetch
                // finishes later; reads after it completes get the stored value.
                if (environment == null)
                {
                    LoadEnvironment();
                }

                return environment;
            }
            set => environment = value;
        }

        private async static void LoadEnvironment()
        {
            // Stops overlapping fetches when Environment is read again before the first fetch
            // finishes.
            if (isLoadingEnvironment)
                return;

            isLoadingEnvironment = true;
            try
            {
                // On failure environment stays null, so the next read of Environment starts
                // another attempt.
                environment = await new SharedService(new SharedRepository()).GetOmniEnvironmentAsync();
            }
            catch (Exception)
            {
                //Ignore
            }

            // Cleared after both success and failure, which lets a later read retry.
            isLoadingEnvironment = false;
        }

        public static string FormatAmount(decimal amount)
        {
            // Falls back while the environment is not loaded yet; "N2" gives two decimals with
            // group separators, e.g. 1234.5 becomes "1,234.50" under an en-US culture.
            if (Environment?.Currency == null)
            {
                return amount.ToString("N2");
            }

            return Environment.Currency.FormatDecimal(amount);
        }

        public static void ClearUser()
        {
            PublishedOffers = null;
            UserLoggedOn = null;
            // Null makes the next Basket read create a fresh empty basket.
            Basket = null;
        }

        public static void Clear()
        {
            // The next Environment read fetches it again.
            Environment = null;
            Stores = null;
            PublishedOffers = null;
            UserLoggedOn = null;
            Basket = null;
            SelectedStore = null;
            Hierarchies = null;
            ItemCategories = null;
        }

        /// <summary>
        /// Leaves the user, basket, stores and environment in place.
        /// </summary>
        public static void ClearStoreData()
        {
            PublishedOffers = null;
            Hierarchies = null;
            ItemCategories = null;
        }
    }
}
