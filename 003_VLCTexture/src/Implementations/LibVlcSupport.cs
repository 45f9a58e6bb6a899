using System;
using VLCTexture.Declarations.Internal;

namespace VLCTexture.Implementations.Exceptions
{
    /// <summary>A libvlc call failed; the message is libvlc's own error text where it gave one.</summary>
    public class LibVlcException : Exception
    {
        public LibVlcException() : base(LibVlcMethods.LastError() ?? "libvlc call failed")
        {
        }

        public LibVlcException(string message) : base(message)
        {
        }
    }
}

namespace VLCTexture.Implementations.Loggers
{
    /// <summary>Writes to the Unity console.</summary>
    public class UnityConsoleLogger : ILogger
    {
        public void Debug(string debug)
        {
            UnityEngine.Debug.Log(debug);
        }

        public void Warning(string warn)
        {
            UnityEngine.Debug.LogWarning(warn);
        }

        public void Error(string error)
        {
            UnityEngine.Debug.LogError(error);
        }
    }
}
