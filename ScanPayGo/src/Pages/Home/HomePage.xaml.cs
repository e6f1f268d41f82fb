/*
 * Hosts the app's tabs and rebuilds them to match whether a user is logged on: shop, lists, items
 * and more when logged on, and the same without lists otherwise. Tabs are checked on each
 * appearance and whenever a "LoadTabs" message arrives, and rebuilt only when the tab count
 * disagrees with the login state. The tab-change handler records the visible tab kind in
 * selectedPage, which a rebuild uses to reselect the scan or more tab. That handler also sets the
 * title and navigation bar visibility per tab.
 */
using ScanPayGo.Pages.ItemCategories;
using ScanPayGo.Pages.ItemHierarchy;
using ScanPayGo.Pages.More;
using ScanPayGo.Pages.OpenGate;
using ScanPayGo.Pages.ScanPayGoSelectStore;
using ScanPayGo.Pages.ShoppingList;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Application = Xamarin.Forms.Application;

namespace ScanPayGo.Pages.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : TabbedPage
    {
        public HomePage()
        {
            InitializeComponent();
            // Swiping between tabs is turned off on Android, so tabs change only by tapping or
            // through code here.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
            SelectedTabColor = (Color)Application.Current.Resources["SecondaryColor"];

            //clear navstack so user cannot nav back
            var stack = Navigation.NavigationStack.ToList();
            // The stack is copied with ToList first because RemovePage changes NavigationStack
            // while it is being walked.
            foreach (var page in stack)
            {
                Navigation.RemovePage(page);
            }
        }

        public enum MyPages
        {
            ShoppingListPage,
            ScanPage,
            MorePage,
            HierarchyPage
        }
        /// <summary>
        /// Last tab kind reported by the tab-change handler; starts at ScanPage so a first build
        /// selects the first tab.
        /// </summary>
        private MyPages selectedPage = MyPages.ScanPage;

        protected override bool OnBackButtonPressed() // the back button should go back to the scan page
        {
            // On any tab but the first, back moves to the first tab and returns true to consume
            // the press; only on the first tab does default back handling run.
            if (CurrentPage != Children[0])
            {
                CurrentPage = Children[0];
                return true;
            }
            return base.OnBackButtonPressed();

        }

        public void Subscribe()
        {
            // Lets any Page trigger GeneratePages through MessagingCenter while this page is
            // shown; OnDisappearing removes it, so subscribe and unsubscribe stay paired per
            // appearance.
            MessagingCenter.Subscribe<Page>(this, "LoadTabs", sender =>
            {
                GeneratePages();
            });
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            Subscribe();

            Device.BeginInvokeOnMainThread(() =>
            {
                // The cast requires the app's MainPage to be a NavigationPage; any other root page
                // throws InvalidCastException here.
                var nav = (NavigationPage)Application.Current.MainPage;
                nav.BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                nav.BarTextColor = Color.White;
                ((HomeModel)BindingContext).UpdateCount();
            });

            GeneratePages();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<Page>(this, "LoadTabs");
        }

        private void GeneratePages()
        {
            if (!ShouldReloadTabs())
            {
                return;
            }

            var pageS = PageGenerator.GetPage(PageType.ScanPayGoSelectStorePage);
            pageS.IconImageSource = "scanner.png";
            pageS.Title = AppResources.App_Shop;

            var pageH = PageGenerator.GetPage(PageType.ShoppingListPage);
            pageH.IconImageSource = "shopping_list.png";
            pageH.Title = "Lists";

            var pageI = PageGenerator.GetPage(PageType.ItemCategoryPage);
            pageI.IconImageSource = "products.png";
            pageI.Title = "Items";

            var pageM = PageGenerator.GetPage(PageType.MorePage);
            pageM.IconImageSource = "round_apps_white.png";
            pageM.Title = AppResources.HomePage_More;

            if (ShouldReloadTabs())
            {
                // Captured before the children are cleared, since every tab is replaced and the
                // earlier choice is needed to reselect afterwards.
                var prevPage = selectedPage;
                if (Children != null)
                {
                    foreach (var item in Children.ToList())
                        Children.Remove(item);
                }
                // Logged-off users get no Lists tab, which shifts Items and More down one index;
                // ShouldReloadTabs and SelectPage rely on these exact counts of 4 and 3.
                if (AppData.UserLoggedOn != null)
                {
                    Children.Add(pageS);
                    Children.Add(pageH);
                    Children.Add(pageI);
                    Children.Add(pageM);
                }
                else
                {
                    Children.Add(pageS);
                    Children.Add(pageI);
                    Children.Add(pageM);
                }
                SelectPage(prevPage);
            }
        }

        public bool ShouldReloadTabs()
        {
            // Tab count stands for the state the tabs were built for. Example: tabs built logged
            // off give 3; once a user logs on, 3 with a user matches neither check, so this
            // returns true and a rebuild follows.
            if (AppData.UserLoggedOn == null && Children.Count == 3)
            {
                return false;
            }
            if (AppData.UserLoggedOn != null && Children.Count == 4)
            {
                return false;
            }
            return true;
        }

        private void SelectPage(MyPages page)
        {
            if (Children == null || Children.Count == 0)
            {
                return;
            }
            // Only ScanPage and MorePage are mapped: ScanPage is index 0, MorePage the last tab
            // (index 2 of 3, index 3 of 4). ShoppingListPage and HierarchyPage select nothing,
            // leaving whichever tab the rebuild left current.
            if (page == MyPages.ScanPage)
            {
                SelectedItem = Children[0];
            }
            else if (Children.Count == 3)
            {
                if (page == MyPages.MorePage)
                {
                    SelectedItem = Children[2];
                }
            }
            else
            {
                if (Children.Count == 4)
                {
                    if (page == MyPages.MorePage)
                    {
                        SelectedItem = Children[3];
                    }
                }
            }
        }


        private void HomePage_OnCurrentPageChanged(object sender, EventArgs e)
        {
            ((HomeModel)BindingContext).UpdateCount();

            // selectedPage is kept in step with the visible tab here so the next rebuild can
            // restore it; the items tab may be showing either its category or hierarchy page.
            if (CurrentPage is ItemCategoryPage || CurrentPage is ItemHierarchyPage) // no need to hide navbar on these pages
            {
                selectedPage = MyPages.HierarchyPage;
                NavigationPage.SetHasNavigationBar(this, true);
                Title = AppResources.ItemCategoryPage_Title;
            }
            else if (CurrentPage is ShoppingListPage) //no need to hide navbar on this page
            {
                selectedPage = MyPages.ShoppingListPage;
                NavigationPage.SetHasNavigationBar(this, true);
                Title = AppResources.LoadShoppingList_ShoppingList;
            }
            else if (CurrentPage is SelectStorePage || CurrentPage is OpenGatePage) // no need to hide navbar on these pages
            {
                selectedPage = MyPages.ScanPage;
                NavigationPage.SetHasNavigationBar(this, true);
                Title = AppResources.HomePage_ScanPayGo;
            }
            else if (CurrentPage is MorePage) // no need to hide navbar on this page
            {
                selectedPage = MyPages.MorePage;
                NavigationPage.SetHasNavigationBar(this, true);
                Title = AppResources.HomePage_More;
            }
            else
                NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
