using System;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Checkout;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Experience
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ExperiencePage
    {
        public ExperiencePage()
        {
            // InitializeComponent must run first so that BadEmoteImage and GoodEmoteImage exist
            // before their tints are set.
            InitializeComponent();

            // Tints the icons to match whatever rating the bound model holds when the page is
            // built.
            UpdateEmoteColors();
        }

        /// <summary>
        /// Stores a Bad rating on the bound model and repaints both icons, so choosing one emote
        /// also clears the highlight on the other.
        /// </summary>
        void SadEmotePressed(object sender, EventArgs e)
        {
            ((ExperienceModel)BindingContext).Rating = ShoppingExperienceRating.Bad;
            UpdateEmoteColors();
        }

        void GoodEmotePressed(object sender, EventArgs e)
        {
            ((ExperienceModel)BindingContext).Rating = ShoppingExperienceRating.Good;
            UpdateEmoteColors();
        }

        /// <summary>
        /// Each icon gets its highlight colour only when the rating matches it; any other rating
        /// leaves it neutral, so a rating that is neither Bad nor Good shows both icons neutral.
        /// </summary>
        void UpdateEmoteColors()
        {
            if (((ExperienceModel)BindingContext).Rating == ShoppingExperienceRating.Bad)
            {
                IconTintColorEffect.SetTintColor(BadEmoteImage, (Color)Application.Current.Resources["NegativeColor"]);
            }
            else
            {
                IconTintColorEffect.SetTintColor(BadEmoteImage, (Color)Application.Current.Resources["NeutralColor"]);
            }

            if (((ExperienceModel)BindingContext).Rating == ShoppingExperienceRating.Good)
            {
                IconTintColorEffect.SetTintColor(GoodEmoteImage, (Color)Application.Current.Resources["PositiveColor"]);
            }
            else
            {
                IconTintColorEffect.SetTintColor(GoodEmoteImage, (Color)Application.Current.Resources["NeutralColor"]);
            }
        }

        private async void Close_OnClicked(object sender, EventArgs e)
        {
            // Returns to the root of the navigation stack with animation, instead of popping a
            // single page.
            await Application.Current.MainPage.Navigation.PopToRootAsync(true);
        }
    }
}
