// Stand-in for the Android platform (Android.App): the activity that the host starts.
using Android.OS;

namespace Android.App
{
    public class Activity
    {
        /// <summary>
        /// What the system calls when it creates the activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }
    }
}
