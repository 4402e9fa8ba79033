/*
 * Library exception; the wrapping constructor reuses the inner exception's message and keeps the
 * inner exception as InnerException.
 */
using System;

namespace TimeStampingClientServices
{
    public class TimeStampException : Exception
    {
        public TimeStampException(Exception msg)
            : base(msg != null ? msg.Message : null, msg)
        { }

        public TimeStampException(string msg)
            : base(msg)
        { }
    }
}
