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
		public IEnumerator Execute ()
		{
			// Sends the same RPC as the volume request and carries no volume value.
			_NetworkView.RPC ("RequestPlayerVolumeRPC", RPCMode.All);
			yield return new WaitForSeconds (0.1f);
		}
		#endregion
	}
}
