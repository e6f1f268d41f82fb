// Stand-in for the maker's client framework: a store's opening hours on one day of the week.
using System;

namespace MelriVik.Omni.Domain.DataModel.Base.Setup
{
    public class StoreHours
    {
        public DayOfWeek DayOfWeek { get; set; }
        public TimeSpan OpenFrom { get; set; }
        public TimeSpan OpenTo { get; set; }
    }
}
