using System;

namespace Interfaces.EvveRoConference
{
    /// <summary>
    /// Raised when a conference command's parameters are rejected; the parameters travel in Data.
    /// </summary>
    public class ZenlaraInterfaceException : Exception
    {
        public ZenlaraInterfaceException(string message) : base(message)
        {
        }
    }
}
