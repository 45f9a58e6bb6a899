/*
 * Asks the player for its current program over an RPC and waits for the reply to appear in the
 * static ProgramName and RootPlaylist fields, which are filled outside this class. Once a value
 * arrives or the player disconnects, the callback gets both values and the fields are cleared to
 * empty for the next request.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Watchdog.Commands
{
	public class CommandRequestCurrentProgram : WatchdogCommand
	{
		public static string ProgramName;
		public static string RootPlaylist;

		public delegate void CallbackMethodDelegate (string programName, string rootPlaylist);

		#region Initialize
		public CommandRequestCurrentProgram (NetworkView networkView)
		{
			_NetworkView = networkView;
			_Timeout = 1000;
		}
		#endregion

		#region Execute
		public IEnumerator Execute (CallbackMethodDelegate callbackMethod)
		{
			string logMessage = "Requesting the currently played programm from the player.";
			LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, logMessage);

			_NetworkView.RPC ("RequestCurrentProgramRPC", RPCMode.All);

			// Waits only while both fields are empty, so one non-empty field ends the wait; null
			// before the first request counts as empty. Each poll waits _Timeout / 1000 seconds,
			// here 1 second.
			while (String.IsNullOrEmpty(ProgramName) && String.IsNullOrEmpty(RootPlaylist) && Guard.GetInstance().CheckPlayerIsConnected())
			{
				logMessage = "Waiting for player response...";
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, logMessage);
				float timeout = (float)_Timeout / 1000;
				yield return new WaitForSeconds (timeout);
			}

			callbackMethod (ProgramName, RootPlaylist);

			InitializeStaticVariables ();
		}

		private static void InitializeStaticVariables ()
		{
			ProgramName = String.Empty;
			RootPlaylist = String.Empty;
		}
		#endregion
	}
}
