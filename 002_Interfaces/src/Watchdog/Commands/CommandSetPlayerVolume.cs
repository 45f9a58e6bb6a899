/*
 * Sends the new volume to all receivers by RPC and, as a coroutine, waits 0.1 seconds before
 * finishing; no reply is awaited.
 */
using System.Collections;
using UnityEngine;

namespace Watchdog.Commands
{
	public class CommandSetPlayerVolume : WatchdogCommand
	{
		
		#region Initialize
		public CommandSetPlayerVolume (NetworkView networkView)
		{
			_NetworkView = networkView;
			_Timeout = 500;
		}
		#endregion
		
		#region Execute
		public IEnumerator Execute (int volume)
		{
			_NetworkView.RPC ("SetPlayerVolumeRPC", RPCMode.All, volume);
			yield return new WaitForSeconds (0.1f);
		}
		#endregion
	}
}
