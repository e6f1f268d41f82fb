/*
 * Turns a PageType into a constructed Xamarin.Forms Page by calling ToPage on the matching member
 * of Pages. The argument array is passed through to ToPage unchanged. Most cases map one-to-one.
 * Three cases read ScanPayGoAppData at call time, so the same PageType can yield a different page
 * after device type or app setup changes: HomePage, ItemCategoryPage and ScanPayGoSelectStorePage.
 * A new page is created on every call.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using Xamarin.Forms;

namespace ScanPayGo.Routing
{
    public class PageGenerator
    {
        /// <summary>
        /// A null array, the default, is passed on to ToPage as null and is not replaced with an
        /// empty array.
        /// </summary>
        public static Page GetPage(PageType type, object[] navigationParameter = null)
        {
            switch (type)
            {
                case PageType.WelcomePage: return Pages.WelcomePage.ToPage(navigationParameter);
                case PageType.HomePage:
                    {
                        // RetailOwned devices get their own home page. Any other device type falls
                        // through to the standard HomePage.
                        if (ScanPayGoAppData.DeviceType == ScanPayGoDeviceType.RetailOwned)
                        {
                            return Pages.RetailOwnedDeviceHomePage.ToPage(navigationParameter);
                        }
                        return Pages.HomePage.ToPage(navigationParameter);
                    }
                case PageType.LoginPage: return Pages.LoginPage.ToPage(navigationParameter);
                // This case and AudkenniRafraenSkilrikiPage below build the same page.
                case PageType.RafraenSkilrikiLogin: return Pages.AudkenniRafraenSkilrikiPage.ToPage(navigationParameter);
                case PageType.SelectLoginPage: return Pages.SelectLoginPage.ToPage(navigationParameter);
                case PageType.SocialLoginInfoPage: return Pages.SocialLoginInfoPage.ToPage(navigationParameter);
                case PageType.ScanPage: return Pages.ScanPage.ToPage(navigationParameter);
                case PageType.MorePage: return Pages.MorePage.ToPage(navigationParameter);
                case PageType.BasketPage: return Pages.BasketPage.ToPage(navigationParameter);
                case PageType.OfferPage: return Pages.OfferPage.ToPage(navigationParameter);
                case PageType.CreateAccount: return Pages.CreateAccount.ToPage(navigationParameter);
                case PageType.ForgotPassword: return Pages.ForgotPassword.ToPage(navigationParameter);
                case PageType.ResetPassword: return Pages.ResetPassword.ToPage(navigationParameter);
                case PageType.ItemDetailPage: return Pages.ItemDetailPage.ToPage(navigationParameter);
                case PageType.ItemCategoryPage:
					{
                        // The catalog type decides the page. ItemCategory shows the category page,
                        // and any other catalog type shows HierarchyPage. To get the hierarchy
                        // whatever the setup, use ItemHierarchy.
                        if (ScanPayGoAppData.AppSetup.CatalogType == MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup.ScanPayGoCatalogType.ItemCategory)
                        {
                            return Pages.ItemCategoryPage.ToPage(navigationParameter);
                        }
                        return Pages.HierarchyPage.ToPage(navigationParameter);
                    }
                case PageType.ItemHierarchy: return Pages.HierarchyPage.ToPage(navigationParameter);
                case PageType.ProductGroupPage: return Pages.ProductGroupPage.ToPage(navigationParameter);
                case PageType.OfferDetailPage: return Pages.OfferDetailPage.ToPage(navigationParameter);
                case PageType.HistoryPage: return Pages.HistoryPage.ToPage(navigationParameter);
                case PageType.SalesEntryPage: return Pages.SalesEntryPage.ToPage(navigationParameter);
                case PageType.StorePage: return Pages.StorePage.ToPage(navigationParameter);
                case PageType.StoreMapPage: return Pages.StoreMapPage.ToPage(navigationParameter);
                case PageType.ShoppingListPage: return Pages.ShoppingListPage.ToPage(navigationParameter);
                case PageType.ShoppingListItemPage: return Pages.ShoppingListItemPage.ToPage(navigationParameter);
                // The PageType name differs from the Pages member name here (Adding… versus Add…),
                // so searching by one name will not find the other.
                case PageType.AddingPersonToShoppingListPage: return Pages.AddPersonToShoppingListPage.ToPage(navigationParameter);
                case PageType.ShoppingListItemSearchPage: return Pages.ShoppingListItemSearchPage.ToPage(navigationParameter);
                case PageType.PaymentPage: return Pages.PaymentPage.ToPage(navigationParameter);
                case PageType.PayCardPage: return Pages.PayCardPage.ToPage(navigationParameter);
                case PageType.PayAtPosPage: return Pages.PayAtPosPage.ToPage(navigationParameter);
                case PageType.CheckBasketPage: return Pages.CheckBasketPage.ToPage(navigationParameter);
                case PageType.CheckoutCompletedPage: return Pages.CheckoutCompletedPage.ToPage(navigationParameter);
                case PageType.PayAtPosSelfScan: return Pages.PayAtPosSelfScan.ToPage(navigationParameter);
                case PageType.SettingsPage: return Pages.SettingsPage.ToPage(navigationParameter);
                case PageType.SplashScreen: return Pages.SplashScreen.ToPage(navigationParameter);
                case PageType.ProfilePage: return Pages.ProfilePage.ToPage(navigationParameter);
                case PageType.TermsAndConditionPage: return Pages.TermsAndConditionPage.ToPage(navigationParameter);
                case PageType.AudkenniRafraenSkilrikiPage: return Pages.AudkenniRafraenSkilrikiPage.ToPage(navigationParameter);
                case PageType.ScanPayGoSelectStorePage:
                    {
                        // When open gate is enabled, store selection is replaced by OpenGatePage,
                        // the same page the OpenGatePage case builds.
                        if (ScanPayGoAppData.AppSetup.OpenGateEnabled)
                        {
                            return Pages.OpenGatePage.ToPage(navigationParameter);
                        }
                        return Pages.ScanPayGoSelectStorePage.ToPage(navigationParameter);
                    }
                case PageType.ScanPayGoScanner:
                    return Pages.ScanPayGoScannerPage.ToPage(navigationParameter);
                case PageType.LogPage:
                    return Pages.LogPage.ToPage(navigationParameter);
                case PageType.OpenGatePage:
                    return Pages.OpenGatePage.ToPage(navigationParameter);
                case PageType.OpenGateQrCode:
                    return Pages.OpenGateQrCode.ToPage(navigationParameter);
                case PageType.ExperiencePage:
                    return Pages.ExperiencePage.ToPage(navigationParameter);
				case PageType.LsPayAddCardPage:
					return Pages.LsPayAddCardPage.ToPage(navigationParameter);

				// Every PageType member has a case above, so this is reached only by a value
				// outside the named members, such as an integer cast, or by a member added to the
				// enum without a case. Such a value yields a blank Page rather than an exception.
				default: return new Page();
            }
        }
    }
}
