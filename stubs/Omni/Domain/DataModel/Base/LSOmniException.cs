// Stand-in for the maker's client framework: the error a service call ends with.
using System;

namespace MelriVik.Omni.Domain.DataModel.Base
{
    public class LSOmniException : Exception
    {
        public StatusCode StatusCode { get; }

        public LSOmniException(StatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public LSOmniException(StatusCode statusCode, string message, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }
    }
}
