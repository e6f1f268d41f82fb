/*
 * Holds the basket-check page's sales entry and a clock value that a timer keeps refreshing, with
 * each setter raising a change notification. CreateTimer must run before StopTimer.
 */
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using ScanPayGo.Pages.Base;
using System;
using System.Timers;

namespace ScanPayGo.Pages.Checkout
{
    class CheckBasketModel : BaseModel
    {
        SalesEntry salesEntry;
        Timer clockTimer;
        DateTime dateTime;

        public SalesEntry SalesEntry
        {
            get { return salesEntry; }
            set
            {
                salesEntry = value;
                NotifyPropertyChanged();
            }
        }

        public DateTime Time
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                NotifyPropertyChanged();
            }
        }

        public void CreateTimer()
        {
            clockTimer = new Timer();
            clockTimer.Elapsed += ClockTimerElapsed;
            clockTimer.AutoReset = true;
            // No Interval is set, so the System.Timers default of 100 ms applies, and AutoReset
            // makes it fire repeatedly.
            clockTimer.Enabled = true;
        }

        void ClockTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so this notification is raised off the calling
            // thread.
            Time = DateTime.Now;
        }

        public void StopTimer()
        {
            clockTimer.Stop();
        }

    }
}
