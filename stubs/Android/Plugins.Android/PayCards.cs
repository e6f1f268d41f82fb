// Stand-in for Plugin.PayCards on Android: the activity results handed to the card scanner, which starts no activity here.
using Android.App;
using Android.Content;

namespace Plugin.PayCards
{
    public static class PayCardsRecognizerService
    {
        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
