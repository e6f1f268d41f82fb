/*
 * Code-behind for a page that finishes a social sign-in: the constructor seeds the XAML-created
 * model with provider and profile values, and the button handler asks that model to create the
 * account.
 */
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialLoginInfoPage
    {
        /// <summary>
        /// Optional profile fields default to empty strings, so the model gets empty rather than
        /// null values when the provider has none.
        /// </summary>
        public SocialLoginInfoPage(string authenticator, string userId, string email = "", string name = "", string phoneNumber = "")
        {
            // InitializeComponent must run first: the XAML creates the SocialLoginInfoModel
            // BindingContext, so casting before it would fail.
            InitializeComponent();
            ((SocialLoginInfoModel)BindingContext).Authenticator = authenticator;
            ((SocialLoginInfoModel)BindingContext).UserId = userId;
            ((SocialLoginInfoModel)BindingContext).Email = email;
            ((SocialLoginInfoModel)BindingContext).Name = name;
            ((SocialLoginInfoModel)BindingContext).PhoneNumber = phoneNumber;
        }

        async void CreateAccount(object sender, System.EventArgs e)
        {
            // On false the page stays open on the form; on true every page above the root is
            // popped.
            if (await ((SocialLoginInfoModel)BindingContext).CreateAccount())
            {
                await Navigation.PopToRootAsync();
            }
        }
    }
}
