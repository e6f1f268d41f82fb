using System;
using System.Linq;
using FFImageLoading.Forms;
using MelveDex.Client;
using MelveDex.Domain;
using MelveDex.Domain.Enums;
using MelveDex.Domain.Messages;
using MelriVik.Omni.Domain.DataModel.Base.Utils;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Log;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Orders;
using MelriVik.Omni.Domain.Services.Base.Setup.Interfaces;
using MelriVik.Omni.Domain.Services.ScanPayGo.DataServices;
using Plugin.Badge.Abstractions;
using Rg.Plugins.Popup.Extensions;
using ScanPayGo.Controls;
using ScanPayGo.Controls.Popup;
using ScanPayGo.Services;
using ScanPayGo.Strings;
using ScanPayGo.ToastNotification;
using ScanPayGo.Validation;
using ScanPayGo.Controls.Popup.ExceptionViews;
using ScanPayGo.Extensions;
using Shiny;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Connectivity = Xamarin.Essentials.Connectivity;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using ScanPayGo.Features;
using ScanPayGo.Behaviours;
using ScanPayGo.Infrastructure;

namespace ScanPayGo.Pages.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {
        /// <summary>
        /// Assigning a new order id reloads the order details right away. The callback does not
        /// fire when the same id is set again, so OnAppearing covers a page that opens with no
        /// items.
        /// </summary>
        public static readonly BindableProperty OrderIdProperty = BindableProperty.Create(nameof(OrderId), typeof(Guid), typeof(PaymentPage), Guid.Empty, propertyChanged: (bindable, value, newValue) =>
        {
            var propertyValue = (Guid)newValue;
            var page = (PaymentPage)bindable;
            // ViewModel is assigned in the constructor after InitializeComponent. A binding or
            // XAML value that sets OrderId before then finds ViewModel still null.
            page.ViewModel.LoadOrderDetails(propertyValue);
        });

        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(OrderOut), typeof(PaymentPage), (OrderOut)null);

        public static readonly BindableProperty OverrideTotalPayableProperty = BindableProperty.Create(nameof(OverrideTotalPayable), typeof(double), typeof(PaymentPage), 0.0);

        public static readonly BindableProperty PaymentGatewayProviderProperty = BindableProperty.Create(nameof(PaymentGatewayProvider), typeof(string), typeof(PaymentPage), string.Empty);

        private readonly PaymentViewModel ViewModel;

        public PaymentPage(PaymentViewModel paymentViewModel, IService service, IAppSettingService appSettingService, IScanPayGoService scanPayGoService, IAlertService alertService)
        {
            service.SaveLastJobTime();

            _service = service;
            _scanPayGoService = scanPayGoService;
            _appSettingService = appSettingService;
            _alertService = alertService;

            InitializeComponent();


            ViewModel = paymentViewModel;
            BindingContext = paymentViewModel;
            
        }

        public PaymentPage() : this(AppContainer.ServiceProvider.GetService(typeof(PaymentViewModel)) as PaymentViewModel,
                                    AppContainer.ServiceProvider.GetService(typeof(IService)) as IService,
                                    AppContainer.ServiceProvider.GetService(typeof(IAppSettingService)) as IAppSettingService,
                                    AppContainer.ServiceProvider.GetService(typeof(IScanPayGoService)) as IScanPayGoService,
                                    AppContainer.ServiceProvider.GetService(typeof(IAlertService)) as IAlertService)
        {
        }


        public string CurrencyCultureName { get; private set; }


        public Guid OrderId
        {
            get { return (Guid)GetValue(OrderIdProperty); }
            set { SetValue(OrderIdProperty, value); }
        }

        private bool _canCompleteOrder = true;
        public bool CanCompleteOrder
        {
            get { return _canCompleteOrder; }
            set
            {
                _canCompleteOrder = value;

                // Setting this property immediately runs the confirm flow, even when the value is
                // unchanged. Setting it to false only blocks later runs, because the handler
                // returns early when it is false.
                ConfirmClickedEventHandler(null, null);
            }
        }

        public OrderOut Order
        {
            get { return (OrderOut)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public double OverrideTotalPayable
        {
            get { return (double)GetValue(OverrideTotalPayableProperty); }
            set { SetValue(OverrideTotalPayableProperty, value); }
        }

        public string PaymentGatewayProvider
        {
            set { SetValue(PaymentGatewayProviderProperty, value); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasNavigationBar(this, false);
            // Details are only reloaded when the cart is empty. Coming back to a page that already
            // has items keeps the loaded list and does not fetch it again.
            if (ViewModel.Items.Count <= 0)
            {
                ViewModel.LoadOrderDetails(OrderId);
            }
        }

        private readonly IService _service;
        private readonly IScanPayGoService _scanPayGoService;
        private readonly IAppSettingService _appSettingService;
        private readonly IAlertService _alertService;
        public string OptionType = "6";

        /// <summary>
        /// The order is finished only when the device is paired and no finalization is in progress,
        /// where a null IsFinalizingOrder counts as idle. A paid order is marked as scanned by the
        /// customer and written to the order log. An unpaid order goes to CreateOrder instead.
        /// </summary>
        private async void ConfirmClickedEventHandler(object sender, EventArgs e)
        {
            if (CanCompleteOrder == false)
            {
                return;
            }

            // If the currency symbol cannot be read, the exception is swallowed and the order
            // keeps its previous CurrencyCode, so confirmation still goes ahead.
            try
            {
                ViewModel.OrderOut.CurrencyCode = Services.CurrencyCultureService.RegionInfo.CurrencySymbol;
            }
            catch (Exception exce) { }

            // An order that is already finalized ends the handler here, so confirming twice never
            // logs or creates the order a second time.
            if (ViewModel.OrderOut.IsOrderFinalized)
            {
                return;
            }

            if (ViewModel.DevicePairedState == DevicePairState.DevicePaired && (ViewModel.IsFinalizingOrder == null || ViewModel.IsFinalizingOrder == false))
            {                
                // IsFinalized is reset before the paid check on every pass through this branch,
                // including the paid path that only saves the log.
                ViewModel.OrderOut.IsFinalized = false;                
                if (ViewModel.OrderOut.HasPaidSuccessfully == true)
                {
                    // The flag is only ever raised, never cleared, so a repeated confirm leaves it
                    // at true.
                    if (ViewModel.OrderOut.ScannedByCustomer == false)
                    {
                        ViewModel.OrderOut.ScannedByCustomer = true;
                    }

                    // The log note records the type and method name before the order log is saved.
                    _scanPayGoService.RunLogNote($"{CurrentTypeName()} @{CurrentMethodName()}");
                    _scanPayGoService.SaveOrderLogToDatabase(ViewModel.OrderOut);

                }
                else
                {
                    var c = ViewModel as PaymentViewModel;
                    // This awaits inside an async void handler. Any exception thrown by
                    // CreateOrder is not observed by the caller.
                    await c.CreateOrder();
                }
            }
        }


        public void OnEditButtonClick(object obj, EventArgs e)
        {

        }

        public void OnEditContainerClick(object obj, EventArgs e)
        {

        }

        /// <summary>
        /// A key in the page's own resources takes precedence over the application-wide dictionary.
        /// The application indexer is only reached when the page lacks the key, and it throws if
        /// that dictionary lacks it too.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the cart row. Column 0 (48) holds the quantity badge, column 1 (60) holds the
        /// round image, column 2 takes the remaining width for the text details, and column 3 sizes
        /// to the amount. The second row, 1 unit high, stays empty.
        /// </summary>
        private object LoadCartItemTemplate()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                MinimumHeightRequest = 60,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });

            var image = new CachedImage
            {
                HeightRequest = 48,
                WidthRequest = 48
            };
            image.SetBinding(CachedImage.SourceProperty, "Image.StreamURL");

            // A 24 corner radius on a 48 by 48 image clips it to a circle.
            var imageContainer = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(12, 6, 0, 6),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = new CornerRadius(24),
                Content = image
            };
            Grid.SetColumn(imageContainer, 1);
            Grid.SetRow(imageContainer, 0);
            grid.Children.Add(imageContainer);

            var quantityLabel = new Label
            {
                Style = (Style)GetResource("Body2Style"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // DisplayQty is a decimal, so the converter turns it into the badge text.
            quantityLabel.SetBinding(Label.TextProperty, new Binding("DisplayQty", converter: (IValueConverter)GetResource("DecimalToStringConverter")));

            var quantityFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(12, 0, 0, 0),
                Padding = new Thickness(6),
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = (Color)GetResource("SecondaryColor"),
                Content = quantityLabel
            };
            Grid.SetColumn(quantityFrame, 0);
            Grid.SetRow(quantityFrame, 0);
            grid.Children.Add(quantityFrame);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(6)
            };
            Grid.SetColumn(detailsLayout, 2);
            Grid.SetRow(detailsLayout, 0);

            var descriptionLabel = new Label
            {
                Style = (Style)GetResource("Body1Style")
            };
            descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
            detailsLayout.Children.Add(descriptionLabel);

            var variantLabel = new Label
            {
                Style = (Style)GetResource("CaptionStyle")
            };
            variantLabel.SetBinding(Label.TextProperty, "VariantDescription");
            variantLabel.SetBinding(IsVisibleProperty, "ItemHasVariant");
            detailsLayout.Children.Add(variantLabel);

            var weightLabel = new Label
            {
                Style = (Style)GetResource("CaptionStyle"),
                TextColor = Color.Gray
            };
            // The "." path binds the whole item, so the weight converter receives the full item
            // rather than one field.
            weightLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetResource("OneListItemWeightConverter")));
            // The weight and unit labels are bound to the same Immutable flag, with the unit label
            // inverted, so exactly one of the two is visible for each item.
            weightLabel.SetBinding(IsVisibleProperty, "Immutable");
            detailsLayout.Children.Add(weightLabel);

            var unitOfMeasureLabel = new Label
            {
                Style = (Style)GetResource("CaptionStyle"),
                TextColor = Color.Gray
            };
            unitOfMeasureLabel.SetBinding(Label.TextProperty, "UnitOfMeasureId");
            unitOfMeasureLabel.SetBinding(IsVisibleProperty, new Binding("Immutable", converter: (IValueConverter)GetResource("BoolToInvisibilityConverter")));
            detailsLayout.Children.Add(unitOfMeasureLabel);

            var discountLabel = new Label
            {
                Style = (Style)GetResource("CaptionStyle")
            };
            discountLabel.SetBinding(IsVisibleProperty, "ItemHasDiscount");
            // The currency converter formats DiscountAmount first, and the App_Discount format
            // string then wraps that formatted text.
            discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)GetResource("CurrencyConverter"), stringFormat: AppResources.App_Discount));
            discountLabel.TextColor = (Color)GetResource("PositiveColor");
            detailsLayout.Children.Add(discountLabel);

            grid.Children.Add(detailsLayout);

            var amountLabel = new Label
            {
                Style = (Style)GetResource("Body1Style"),
                Margin = new Thickness(0, 0, 12, 0),
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(amountLabel, 3);
            Grid.SetRow(amountLabel, 0);
            amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)GetResource("CurrencyConverter")));
            grid.Children.Add(amountLabel);

            return grid;
        }
    }
}
