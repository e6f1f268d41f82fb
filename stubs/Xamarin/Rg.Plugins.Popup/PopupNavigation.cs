// Stand-in for the Rg.Plugins.Popup library: the stack of open popup pages and the calls that push and pop them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Keeps the popups in the order they were pushed; all changes run on the UI thread. A pushed
    /// page joins the application's element tree and gets its Appearing, a removed one its
    /// Disappearing.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => popupStack.ToArray();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            return OnUiThread(() =>
            {
                if (popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The popup page is already on the popup stack.");
                }

                page.Parent = Application.Current;
                popupStack.Add(page);
                ((IPageController)page).SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnUiThread(() =>
            {
                if (popupStack.Count == 0)
                {
                    throw new InvalidOperationException("The popup stack is empty.");
                }

                Remove(popupStack[popupStack.Count - 1]);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnUiThread(() =>
            {
                while (popupStack.Count > 0)
                {
                    Remove(popupStack[popupStack.Count - 1]);
                }
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            return OnUiThread(() =>
            {
                if (!popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The popup page is not on the popup stack.");
                }

                Remove(page);
            });
        }

        /// <summary>
        /// Runs the change at once on the UI thread, and from any other thread hands it to the UI
        /// thread; the task ends when the change is made.
        /// </summary>
        private static Task OnUiThread(Action change)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(change);
            }

            try
            {
                change();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        private void Remove(PopupPage page)
        {
            popupStack.Remove(page);
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
        }
    }
}
