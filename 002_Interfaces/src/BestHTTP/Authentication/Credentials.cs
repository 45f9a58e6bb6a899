using System;

namespace BestHTTP.Authentication
{
	/// <summary>
	/// Contains the necessary credentials to authorize to a server.
	/// </summary>
	public sealed class Credentials
	{
		#region Public Properties

		/// <summary>
		/// Type of the authentication method.
		/// </summary>
		public AuthenticationTypes Type { get; private set; }
		
		/// <summary>
		/// Username for the user.
		/// </summary>
		public string UserName { get; private set; }

		/// <summary>
		/// The user's password.
		/// </summary>
		public string Password { get; private set; }

		#endregion

		/// <summary>
		/// Use this when the authentication method is not known; Type is then Unknown.
		/// </summary>
		public Credentials(string userName, string password)
			:this(AuthenticationTypes.Unknown, userName, password)
		{}

		/// <summary>
		/// Values are stored as given, with no checks, and the private setters keep them fixed
		/// after construction.
		/// </summary>
		public Credentials(AuthenticationTypes type, string userName, string password)
		{
			this.Type = type;
			this.UserName = userName;
			this.Password = password;
		}
	}
}
