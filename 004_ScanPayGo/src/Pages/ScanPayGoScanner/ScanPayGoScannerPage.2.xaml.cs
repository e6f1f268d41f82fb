using System;
using System.Collections.ObjectModel;
using System.Linq;
using FFImageLoading.Svg.Forms;
using MelriVik.Omni.Domain.DataModel.Base.BOEnums;
using MelriVik.Omni.Domain.DataModel.Base.ScanPayGo.Baskets;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Authentication.Requests;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Baskets;
using MelriVik.Omni.Domain.Services.ScanPayGo.Baskets;
using ScanPayGo.Common;
using ScanPayGo.Extensions;
using ScanPayGo.Helpers;
using ScanPayGo.Logging;
using ScanPayGo.Models;
using ScanPayGo.Models.Events;
using ScanPayGo.Models.Interfaces;
using ScanPayGo.Services;
using ScanPayGo.Strings;
using ScanPayGo.ViewModels.ScanPayGoScanner;
using Shiny;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ScanPayGoScanner
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPayGoScannerPage : ContentPage
    {
        #region ViewModel Declaration

        ScanPayGoScannerViewModel viewModel;

        #endregion ViewModel Declaration

        #region INIT

        public ScanPayGoScannerPage()
        {
            InitializeComponent();
            InitializeViewModel();
        }

        private void InitializeViewModel()
        {
            // BindingContext must already be a ScanPayGoScannerViewModel after
            // InitializeComponent. Otherwise the cast throws.
            viewModel = (ScanPayGoScannerViewModel) BindingContext;
            viewModel.BackgroundService = Shiny.ShinyHost.Resolve<IAppBackgroundService>();
            // The handler is subscribed here but never removed in the code shown, so the service
            // keeps a reference to this page.
            viewModel.BackgroundService.NotificationEvent += OnScanPayGoViewModelNotificationEvent;
        }

        #endregion INIT

        private void FocusScanner()
        {
            // Turning IsScanning off and on again restarts the camera session, which makes the
            // camera refocus. Analysis is then turned on explicitly.
            if (ZXingScannerView.IsScanning)
            {
                ZXingScannerView.IsScanning = false;
                ZXingScannerView.IsScanning = true;
                ZXingScannerView.IsAnalyzing = true;
                return;
            }
            // Analysis stays off while the scanner starts for the first time.
            ZXingScannerView.IsAnalyzing = false;
            ZXingScannerView.StartScanning();
        }

        #region Private methods

        private void OnScanPayGoViewModelNotificationEvent(object sender, NotificationEvent e)
        {
            if (e.EventName == EventConstants.RequestCameraAccess)
            {
                Device.BeginInvokeOnMainThread(RequestAccess);
            }
        }

        private void ScanPayGoScannerPage_OnAppearing(object sender, EventArgs e)
        {
            // Once the session has expired, the page only shows the timeout message and navigates
            // away. The camera and background services are not resumed.
            if (viewModel.HasSessionTimedOutEvent)
            {
                viewModel.DisplayTimedoutMessageAndNavigation();
                return;
            }
            // Queued onto the main thread rather than run inline, so the prompt does not block
            // this lifecycle callback.
            Device.BeginInvokeOnMainThread(RequestAccess);
            viewModel.BackgroundService.ResumeSatelliteService();
            viewModel.BackgroundService.ResumeEventService();
            // Refreshes the basket view each time the page reappears, because changes can happen
            // while it is hidden.
            viewModel.OnBasketChanged();

            if (viewModel.OldAppVersionUpdater.PressedNotUntil)
                DependencyService.Get<IBugReporter>()
                    .SetLocAppTraits(LSOneUsage.GetCurrentUsage().ToString());
        }

        private void RequestAccess()
        {
            // Blocks on the async permission calls. This runs only through
            // Device.BeginInvokeOnMainThread, so the wait happens on the UI thread.
            PermissionStatus cameraRequestStatus = Permissions.CheckStatusAsync<Permissions.Camera>().GetAwaiter().GetResult();

            if (cameraRequestStatus != PermissionStatus.Granted)
            {
                // The returned status is stored but never read, so a denied camera does not stop
                // the page from going on.
                cameraRequestStatus = Permissions.RequestAsync<Permissions.Camera>().GetAwaiter().GetResult();
            }
        }

        private void HandleCancelAction()
        {
            // Modify takes priority over search. Only one of them is closed per call.
            if(viewModel.IsModifyVisibile)
                viewModel.ShowHideModifyCommand.Execute(null);
            else if(viewModel.IsSearchOpen)
                viewModel.SearchCommand.Execute(null);
        }

        private void ScanPayGoScannerPage_OnDisappearing(object sender, EventArgs e)
        {
            // Mirrors the resume calls in OnAppearing. The services run only while this page is
            // visible.
            viewModel.BackgroundService.StopSatelliteService();
            viewModel.BackgroundService.StopEventStream();
            // Closes an open modify panel or search on leaving the page, so the page does not come
            // back with it still open.
            HandleCancelAction();
        }

        /// <summary>
        /// Looks in page resources first and falls back to application resources. The application
        /// lookup throws if the key is missing there too.
        /// </summary>
        private object FindResource(string key) =>
            Resources != null && Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

        #endregion Private methods

        #region Data templates

        /// <summary>
        /// The badge is 48 by 48 with a corner radius of 24, which makes it a circle. It shows the
        /// item count, with a description of up to two lines below.
        /// </summary>
        private DataTemplate CreateItemCountTemplate() => new DataTemplate(() =>
        {
            var itemLayout = new StackLayout
            {
                WidthRequest = 60,
                Padding = new Thickness(6, 0)
            };

            var countBadge = new Xamarin.Forms.PancakeView.PancakeView
            {
                HeightRequest = 48,
                WidthRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(6, 6, 6, 0),
                CornerRadius = new CornerRadius(24),
                BackgroundColor = (Color) FindResource("SecondaryColor")
            };

            var countLabel = new Label();
            countLabel.SetBinding(Label.TextProperty, "NumberOfItems");
            countLabel.Style = (Style) FindResource("H6Style");
            countLabel.TextColor = Color.White;
            countLabel.VerticalTextAlignment = TextAlignment.Center;
            countLabel.HorizontalTextAlignment = TextAlignment.Center;

            countBadge.Content = countLabel;
            itemLayout.Children.Add(countBadge);

            var descriptionLabel = new Label
            {
                WidthRequest = 60,
                Margin = new Thickness(6, 0, 6, 6),
                HeightRequest = 40,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 2
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            itemLayout.Children.Add(descriptionLabel);

            return itemLayout;
        });

        #endregion Data templates

        protected override bool OnBackButtonPressed()
        {
            if (viewModel.IsSearchOpen || viewModel.IsModifyVisibile)
            {
                HandleCancelAction();
                // Consumes back navigation while search or modify is open, so the first back press
                // only closes that panel.
                return false;
            }
            return base.OnBackButtonPressed();
        }
    }
}

#region Internal classes for ListView collapse and expand

internal class CollapsibleValueFirstConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is ObservableCollection<ShoppingListItemModel> collection)
        {
            // Falls back to the default status text when the collection is empty or its first item
            // has no tags. This assumes TagCollection itself is never null.
            return collection.FirstOrDefault()?.TagCollection.FirstOrDefault()?.Name ?? Translation.Common_DefaultItemStatus;
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
}

internal class CollapsibleValueRestConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is ObservableCollection<ShoppingListItemModel> collection)
        {
              // Lifted null comparisons are false, so an empty collection gives a null count, the
              // comparison fails and this returns "+" with nothing after it. One tag gives null;
              // three tags give "+2".
              return collection.FirstOrDefault()?.TagCollection.Count <= 1 ? null : $"+{collection.FirstOrDefault()?.TagCollection.Count - 1}";
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
}

#endregion Internal classes for ListView collapse and expand
