/*
 * Holds a page's shopping experience rating and calls the base model's change notification on
 * every assignment.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Checkout;
using ScanPayGo.Pages.Base;

namespace ScanPayGo.Pages.Experience
{
    public class ExperienceModel : BaseModel
    {
        private ShoppingExperienceRating rating;
        public ShoppingExperienceRating Rating
        {
            get { return rating; }
            set
            { 
                rating = value;
                // Called after storing, so listeners that read Rating get the new value.
                NotifyPropertyChanged(nameof(Rating));
            }
        }
    }
}
