/*
 * Holds one static RoutingPage descriptor per routable screen, each naming an assembly, a
 * namespace and a class name as plain strings. PageGenerator.GetPage picks one of these fields by
 * PageType, sometimes after checking device type or app setup, and calls ToPage on it with the
 * navigation parameters. The fields are static readonly, so each is built once when Pages is first
 * used and every navigation shares that instance. Every entry except RetailOwnedDeviceHomePage
 * names the ScanPayGo assembly. Since these are strings, renaming a page class or moving its
 * namespace compiles cleanly and must be mirrored here by hand.
 */
namespace ScanPayGo.Routing
{
    /// <summary>
    /// Registry of page locations used by PageGenerator. Each entry must match a real type name,
    /// since it is resolved only at runtime.
    /// </summary>
    public class Pages
    {
        /// <summary>
        /// Shares the ScanPayGo.Pages.Login namespace with SelectLoginPage, SocialLoginInfoPage and
        /// AudkenniRafraenSkilrikiPage, so moving that folder means editing all four entries.
        /// </summary>
        public static readonly RoutingPage LoginPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Login",
            PageName = "LoginPage"
        };

        /// <summary>
        /// Reached only through PageType.SelectLoginPage; PageGenerator applies no condition before
        /// using it.
        /// </summary>
        public static readonly RoutingPage SelectLoginPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Login",
            PageName = "SelectLoginPage"
        };

        /// <summary>
        /// Reached only through PageType.SocialLoginInfoPage, with any navigation parameters passed
        /// on unchanged.
        /// </summary>
        public static readonly RoutingPage SocialLoginInfoPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Login",
            PageName = "SocialLoginInfoPage"
        };

        /// <summary>
        /// PageGenerator uses this entry for PageType.HomePage only when
        /// ScanPayGoAppData.DeviceType is not RetailOwned; otherwise it uses
        /// RetailOwnedDeviceHomePage instead.
        /// </summary>
        public static readonly RoutingPage HomePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Home",
            PageName = "HomePage"
        };

        /// <summary>
        /// Points into the ScanPayGo.Extensions assembly, so that assembly must be loadable at
        /// runtime for retail-owned devices to reach their home screen.
        /// </summary>
        public static readonly RoutingPage RetailOwnedDeviceHomePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo.Extensions",
            NameSpace = "ScanPayGo.Extensions.Rod.Pages",
            PageName = "BasketPage"
        };

        /// <summary>
        /// Lives in the ScanPayGo.Pages.Home namespace together with HomePage and BasketPage.
        /// </summary>
        public static readonly RoutingPage ScanPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Home",
            PageName = "ScanPage"
        };

        /// <summary>
        /// RetailOwnedDeviceHomePage uses the same class name, BasketPage, so only the assembly and
        /// namespace keep these two entries apart.
        /// </summary>
        public static readonly RoutingPage BasketPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Home",
            PageName = "BasketPage"
        };

        /// <summary>
        /// Reached only through PageType.WelcomePage.
        /// </summary>
        public static readonly RoutingPage WelcomePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Welcome",
            PageName = "WelcomePage"
        };

        /// <summary>
        /// Reached only through PageType.MorePage.
        /// </summary>
        public static readonly RoutingPage MorePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.More",
            PageName = "MorePage"
        };

        /// <summary>
        /// Shares the ScanPayGo.Pages.Offers namespace with OfferDetailPage.
        /// </summary>
        public static readonly RoutingPage OfferPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Offers",
            PageName = "OfferPage"
        };

        /// <summary>
        /// The class name adds a "Page" suffix that neither this field nor PageType.CreateAccount
        /// has.
        /// </summary>
        public static readonly RoutingPage CreateAccount = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.CreateAccount",
            PageName = "CreateAccountPage"
        };

        /// <summary>
        /// Namespace and class name are spelled "Forgott" here and must stay matched to the real
        /// type, not to the property name.
        /// </summary>
        public static readonly RoutingPage ForgotPassword = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ForgottPassword",
            PageName = "ForgottPasswordPage"
        };

        /// <summary>
        /// As with CreateAccount, the class name ends in "Page" while the field and the PageType
        /// value do not.
        /// </summary>
        public static readonly RoutingPage ResetPassword = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ResetPassword",
            PageName = "ResetPasswordPage"
        };

        /// <summary>
        /// Reached only through PageType.ItemDetailPage.
        /// </summary>
        public static readonly RoutingPage ItemDetailPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ItemDetail",
            PageName = "ItemDetailPage"
        };

        /// <summary>
        /// Sits beside OfferPage in the Offers namespace but has its own PageType value,
        /// OfferDetailPage.
        /// </summary>
        public static readonly RoutingPage OfferDetailPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Offers",
            PageName = "OfferDetailPage"
        };

        /// <summary>
        /// Fallback for the item category route when the catalogue type is not ItemCategory.
        /// </summary>
        public static readonly RoutingPage HierarchyPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ItemHierarchy",
            PageName = "ItemHierarchyPage"
        };

        /// <summary>
        /// Returned for PageType.ItemCategoryPage only when AppSetup.CatalogType is ItemCategory.
        /// The namespace is the plural ItemCategories while the class is singular.
        /// </summary>
        public static readonly RoutingPage ItemCategoryPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ItemCategories",
            PageName = "ItemCategoryPage"
        };

        /// <summary>
        /// Placed in the ItemCategories namespace next to ItemCategoryPage, yet reached through its
        /// own PageType.ProductGroupPage with no catalogue check.
        /// </summary>
        public static readonly RoutingPage ProductGroupPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ItemCategories",
            PageName = "ProductGroupPage"
        };

        /// <summary>
        /// Shares the ScanPayGo.Pages.History namespace with SalesEntryPage.
        /// </summary>
        public static readonly RoutingPage HistoryPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.History",
            PageName = "HistoryPage"
        };

        /// <summary>
        /// Reached only through PageType.SalesEntryPage, in the same namespace as HistoryPage.
        /// </summary>
        public static readonly RoutingPage SalesEntryPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.History",
            PageName = "SalesEntryPage"
        };

        /// <summary>
        /// The class name is StoresPage, not StorePage as the property name suggests.
        /// </summary>
        public static readonly RoutingPage StorePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.StoresMap",
            PageName = "StoresPage"
        };

        /// <summary>
        /// Shares the StoresMap namespace with StorePage, whose class is StoresPage.
        /// </summary>
        public static readonly RoutingPage StoreMapPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.StoresMap",
            PageName = "StoreMapPage"
        };

        /// <summary>
        /// The first of three shopping list entries in ScanPayGo.Pages.ShoppingList, together with
        /// ShoppingListItemPage and ShoppingListItemSearchPage.
        /// </summary>
        public static readonly RoutingPage ShoppingListPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ShoppingList",
            PageName = "ShoppingListPage"
        };

        /// <summary>
        /// Reached only through PageType.ShoppingListItemPage.
        /// </summary>
        public static readonly RoutingPage ShoppingListItemPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ShoppingList",
            PageName = "ShoppingListItemPage"
        };

        /// <summary>
        /// The class name here follows the enum value AddingPersonToShoppingListPage rather than
        /// this property name.
        /// </summary>
        public static readonly RoutingPage AddPersonToShoppingListPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ShoppingList",
            PageName = "AddingPersonToShoppingListPage"
        };

        /// <summary>
        /// Reached only through PageType.ShoppingListItemSearchPage.
        /// </summary>
        public static readonly RoutingPage ShoppingListItemSearchPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ShoppingList",
            PageName = "ShoppingListItemSearchPage"
        };

        /// <summary>
        /// Shares the ScanPayGo.Pages.Payment namespace with PayCardPage and LsPayAddCardPage.
        /// </summary>
        public static readonly RoutingPage PaymentPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Payment",
            PageName = "PaymentPage"
        };

        /// <summary>
        /// Routes to a class named PayCardDemoPage.
        /// </summary>
        public static readonly RoutingPage PayCardPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Payment",
            PageName = "PayCardDemoPage"
        };

        /// <summary>
        /// Shares the ScanPayGo.Pages.Checkout namespace with CheckBasketPage,
        /// CheckoutCompletedPage and PayAtPosSelfScan.
        /// </summary>
        public static readonly RoutingPage PayAtPosPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Checkout",
            PageName = "PayAtPosPage"
        };

        /// <summary>
        /// Reached only through PageType.CheckBasketPage.
        /// </summary>
        public static readonly RoutingPage CheckBasketPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Checkout",
            PageName = "CheckBasketPage"
        };

        /// <summary>
        /// Reached only through PageType.CheckoutCompletedPage.
        /// </summary>
        public static readonly RoutingPage CheckoutCompletedPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Checkout",
            PageName = "CheckoutCompletedPage"
        };

        /// <summary>
        /// The class name carries an extra "Id" suffix compared with the property name.
        /// </summary>
        public static readonly RoutingPage PayAtPosSelfScan = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Checkout",
            PageName = "PayAtPosSelfScanIdPage"
        };

        /// <summary>
        /// Reached only through PageType.SettingsPage.
        /// </summary>
        public static readonly RoutingPage SettingsPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Settings",
            PageName = "SettingsPage"
        };

        /// <summary>
        /// Unlike most entries, the class name has no "Page" suffix, so it reads exactly as the
        /// field name.
        /// </summary>
        public static readonly RoutingPage SplashScreen = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.SplashScreen",
            PageName = "SplashScreen"
        };

        /// <summary>
        /// Not referenced by PageGenerator; store selection goes through ScanPayGoSelectStorePage
        /// or OpenGatePage.
        /// </summary>
        public static readonly RoutingPage SelectStorePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.SelectStore",
            PageName = "SelectStorePage"
        };

        /// <summary>
        /// Reached only through PageType.ProfilePage.
        /// </summary>
        public static readonly RoutingPage ProfilePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Profile",
            PageName = "ProfilePage"
        };

        /// <summary>
        /// The namespace is plural, TermsAndConditions, while the class name is singular,
        /// TermsAndConditionPage.
        /// </summary>
        public static readonly RoutingPage TermsAndConditionPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.TermsAndConditions",
            PageName = "TermsAndConditionPage"
        };

        /// <summary>
        /// Shared by two PageType values, and its class name differs from the property name.
        /// </summary>
        public static readonly RoutingPage AudkenniRafraenSkilrikiPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Login",
            PageName = "RafraenSkilrikiLoginPage"
        };

        /// <summary>
        /// Same class name as SelectStorePage but in another namespace, so the namespace alone
        /// separates the two types.
        /// </summary>
        public static readonly RoutingPage ScanPayGoSelectStorePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ScanPayGoSelectStore",
            PageName = "SelectStorePage"
        };

        /// <summary>
        /// The field carries a "Page" suffix that the matching enum value,
        /// PageType.ScanPayGoScanner, lacks.
        /// </summary>
        public static readonly RoutingPage ScanPayGoScannerPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.ScanPayGoScanner",
            PageName = "ScanPayGoScannerPage"
        };

        /// <summary>
        /// Reached only through PageType.LogPage.
        /// </summary>
        public static readonly RoutingPage LogPage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Log",
            PageName = "LogPage"
        };

        /// <summary>
        /// PageGenerator returns this entry for two requests: PageType.OpenGatePage directly, and
        /// PageType.ScanPayGoSelectStorePage whenever AppSetup.OpenGateEnabled is true.
        /// </summary>
        public static readonly RoutingPage OpenGatePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.OpenGate",
            PageName = "OpenGatePage"
        };

        /// <summary>
        /// Lives in an Extensions namespace but is looked up in the ScanPayGo assembly, so the type
        /// must be compiled into that assembly.
        /// </summary>
        public static readonly RoutingPage OpenGateQrCode = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Extensions.OpenGate",
            PageName = "OpenGateQrCode"
        };

        /// <summary>
        /// Reached only through PageType.ExperiencePage.
        /// </summary>
        public static readonly RoutingPage ExperiencePage = new RoutingPage
        {
            AssemblyName = "ScanPayGo",
            NameSpace = "ScanPayGo.Pages.Experience",
            PageName = "ExperiencePage"
        };

		/// <summary>
		/// Sits in the Payment namespace with PaymentPage and PayCardPage and is reached only
		/// through PageType.LsPayAddCardPage.
		/// </summary>
		public static readonly RoutingPage LsPayAddCardPage = new RoutingPage
		{
			AssemblyName = "ScanPayGo",
			NameSpace = "ScanPayGo.Pages.Payment",
			PageName = "LsPayAddCardPage"
		};
	}
}
