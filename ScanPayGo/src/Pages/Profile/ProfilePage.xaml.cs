/*
 * Forwards page events to the ProfileModel held in BindingContext: saved cards load on each
 * appearance, and logout, card swipe-deletion and checkbox changes each call one model method.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already hold a ProfileModel here, or the cast or the call fails.
            var model = ((ProfileModel) BindingContext);
            await model.LoadSavedCards();
        }

        async void LogOutButtonClicked(object sender, EventArgs e)
        {
            ((ProfileModel) BindingContext).Logout();
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private void DeleteCreditCard(object sender, EventArgs e)
        {
            // The as cast yields null for any sender that is not a SwipeItemView.
            var swipeItem = sender as SwipeItemView;
            ((ProfileModel) BindingContext).DeleteCard(swipeItem.CommandParameter as MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment.CardInformation);
        }

        private void CheckBox_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ((ProfileModel) BindingContext).UpdateMemberContact();
        }
    }
}
