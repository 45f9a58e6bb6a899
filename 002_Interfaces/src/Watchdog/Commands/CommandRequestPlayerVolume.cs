/*
 * Requests the player's volume over an RPC and polls every half second until the static Volume
 * field leaves -1 or the player disconnects, then passes the value to the callback and resets it
 * to -1.
 */
using System.Collections;
using UnityEngine;

namespace Watchdog.Commands
{
	public class CommandRequestPlayerVolume : WatchdogCommand
	{
		public delegate void CallbackMethodDelegate (int volume);

		/// <summary>
		/// -1 means no reply yet; if the player disconnects first, the callback receives -1.
		/// </summary>
		public static int Volume;

		#region Initialize
		public CommandRequestPlayerVolume (NetworkView networkView)
		{
			_NetworkView = networkView;
			_Timeout = 500;
			Volume = -1;
		}
		#endregion

		#region Execute
		public IEnumerator Execute (CallbackMethodDelegate callbackMethod)
		{
			_NetworkView.RPC ("RequestPlayerVolumeRPC", RPCMode.All);

			while (Volume == -1 && Guard.GetInstance().CheckPlayerIsConnected())
			{
				string logMessage = "Waiting for player response...";
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, logMessage);
				float timeout = (float)_Timeout / 1000;
				yield return new WaitForSeconds (timeout);
			}

			callbackMethod (Volume);

			Volume = -1;
		}
		#endregion
	}
}
