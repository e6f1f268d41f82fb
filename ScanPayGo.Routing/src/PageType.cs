/*
 * Names each screen that PageGenerator.GetPage can build. A few values resolve to different pages
 * depending on device type or app setup.
 */
namespace ScanPayGo.Routing
{
    /// <summary>
    /// Values take implicit integers from zero in declaration order. Inserting a member shifts the
    /// number of every later member, while appending at the end leaves earlier numbers unchanged.
    /// </summary>
    public enum PageType
    {
        WelcomePage,
        HomePage,
        LoginPage,
        SelectLoginPage,
        /// <summary>
        /// Leads to the same page as AudkenniRafraenSkilrikiPage.
        /// </summary>
        RafraenSkilrikiLogin,
        SocialLoginInfoPage,
        ScanPage,
        BasketPage,
        MorePage,
        OfferPage,
        CreateAccount,
        ForgotPassword,
        ResetPassword,
        ItemDetailPage,
        OfferDetailPage,
        HistoryPage,
        SalesEntryPage,
        StorePage,
        StoreMapPage,
        ItemCategoryPage,
        ProductGroupPage,
        ShoppingListPage,
        ShoppingListItemPage,
        AddingPersonToShoppingListPage,
        ShoppingListItemSearchPage,
        PaymentPage,
        PayCardPage,
        PayAtPosPage,
        CheckoutCompletedPage,
        CheckBasketPage,
        PayAtPosSelfScan,
        SettingsPage,
        SplashScreen,
        ProfilePage,
        TermsAndConditionPage,
        AudkenniRafraenSkilrikiPage,
        ScanPayGoSelectStorePage,
        ScanPayGoScanner,
        LogPage,
        OpenGatePage,
        OpenGateQrCode,
        ExperiencePage,
        LsPayAddCardPage,
        /// <summary>
        /// The hierarchy page whatever the catalogue type, unlike ItemCategoryPage.
        /// </summary>
        ItemHierarchy
    }
}
