// Stand-in for the NetApp Manageability SDK, which no registry serves: only the exception types that the sensor catches.
using System;

namespace NetApp.Manage
{
    class NaAuthException : Exception
    {
        public NaAuthException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    class NaApiFailedException : Exception
    {
        public NaApiFailedException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    class NaProtocolException : Exception
    {
        public NaProtocolException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
