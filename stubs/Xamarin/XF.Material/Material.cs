// Stand-in for the XF.Material library: the start-up call the app makes once with its Application.
using System;
using Xamarin.Forms;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static void Init(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
        }
    }
}
