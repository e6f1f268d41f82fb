/*
 * Builds a Xamarin.Forms page that, once its XAML is loaded, starts loading offers on its
 * OfferModel binding context without awaiting, so the constructor returns while loading continues.
 */
using ScanPayGo.Converters;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using ScanPayGo.Strings;
using Plugin.Settings.Abstractions;
using ScanPayGo.Routing;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using System;

namespace ScanPayGo.Pages.Offers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferPage : ContentPage
    {
        public OfferPage()
        {
            Title = AppResources.MorePage_More;
            // The binding context is cast only after this call, so anything the XAML assigns is in
            // place; a null context would throw NullReferenceException, and a different type
            // InvalidCastException.
            InitializeComponent();
            #pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            ((OfferModel)BindingContext).LoadOffersAsync();
            #pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }
    }
}
