// Stand-in for the maker's client framework: an entry of the app's local log.
using System;

namespace MelriVik.Omni.Domain.DataModel.Base.Log
{
    public enum LogLevel
    {
        Error = 0,
        Warning = 1,
        Info = 2
    }

    /// <summary>
    /// Stored in the local database; Id is given by the database.
    /// </summary>
    public class Log
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public string Stacktrace { get; set; }
        public LogLevel LogLevel { get; set; }
        public DateTime TimeStamp { get; set; } = DateTime.Now;
    }
}
