/*
 * Holds a title and URL for a terms-and-conditions page, raising the inherited
 * NotifyPropertyChanged each time either property is assigned.
 */
using ScanPayGo.Pages.Base;

namespace ScanPayGo.Pages.TermsAndConditions
{
    public class TermsAndConditionModel : BaseModel
    {
        private string title;
        private string url;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                // Fires on every assignment, even when the new value equals the old one.
                NotifyPropertyChanged(nameof(Title));
            }
        }

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                // nameof keeps the reported name in step with the property if it is renamed.
                NotifyPropertyChanged(nameof(Url));
            }
        }

        public TermsAndConditionModel()
        {
        }
    }
}
