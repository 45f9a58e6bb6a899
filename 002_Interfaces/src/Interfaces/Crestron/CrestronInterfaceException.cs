using System;

namespace Interfaces.Crestron
{
	/// <summary>
	/// Raised when a Crestron command's parameters are rejected; the parameters travel in Data.
	/// </summary>
	public class CrestronInterfaceException : Exception
	{
		public CrestronInterfaceException(string message) : base(message)
		{
		}
	}
}
