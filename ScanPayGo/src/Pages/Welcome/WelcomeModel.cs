/*
 * Builds a fixed set of three onboarding slides, each pairing localized title and message text
 * with an embedded SVG image path. It also lets a caller ask whether a given position is the final
 * slide.
 */
using ScanPayGo.Strings;
using System.Collections.ObjectModel;
using System.Text;

namespace ScanPayGo.Pages.Welcome
{
    public class WelcomeItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string ImageAsset { get; set; }
    }
    class WelcomeModel :Base.BaseModel
    {
        public ObservableCollection<WelcomeItem> WelcomeItems { get; set; }
        public WelcomeModel()
        {
            // Resource strings are looked up once, here; a key missing from the resources leaves
            // that Title or Message null.
            WelcomeItems = new ObservableCollection<WelcomeItem>() {
                new WelcomeItem(){Title = AppResources.ResourceManager.GetString("WelcomePage_Title1"),Message =AppResources.ResourceManager.GetString("WelcomePage_Message1"), ImageAsset ="resource://ScanPayGo.Resources.instruction1.svg"},
                new WelcomeItem(){Title = AppResources.ResourceManager.GetString("WelcomePage_Title2"),Message =AppResources.ResourceManager.GetString("WelcomePage_Message2"), ImageAsset ="resource://ScanPayGo.Resources.instruction2.svg"},
                new WelcomeItem(){Title = AppResources.ResourceManager.GetString("WelcomePage_Title3"),Message =AppResources.ResourceManager.GetString("WelcomePage_Message3"), ImageAsset ="resource://ScanPayGo.Resources.instruction3.svg"},
            };
            
        }
        public bool IsLastItem(int position)
        {
            // The last index is Count minus one: with three items, position 2 returns true, and 0
            // or 1 return false.
            if(position == WelcomeItems.Count-1)
            {
                return true;
            }
            return false;
        }
   
    }
}
