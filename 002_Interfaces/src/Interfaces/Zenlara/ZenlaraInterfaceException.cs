using System;

namespace Interfaces
{
	/// <summary>
	/// Raised when a Zenlara or conference command's parameters are rejected; the parameters travel
	/// in Data. Declared one level up so that ZenlaraIF and WellaRaInterface both see it.
	/// </summary>
	public class ZenlaraInterfaceException : Exception
	{
		public ZenlaraInterfaceException(string message) : base(message)
		{
		}
	}
}
