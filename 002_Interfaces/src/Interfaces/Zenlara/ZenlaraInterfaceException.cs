using System;

namespace Interfaces.Zenlara
{
	/// <summary>
	/// Raised when a Zenlara command's parameters are rejected; the parameters travel in Data.
	/// </summary>
	public class ZenlaraInterfaceException : Exception
	{
		public ZenlaraInterfaceException(string message) : base(message)
		{
		}
	}
}
