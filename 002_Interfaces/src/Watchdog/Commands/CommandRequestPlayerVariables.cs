/*
 * Sends the requested variable names to the player over an RPC and polls until the static
 * VariableNames or VariableValues field is filled from outside or the player disconnects, then
 * passes both to the callback and clears them.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Watchdog.Commands
{
	public class CommandRequestPlayerVariables : WatchdogCommand
	{
		public delegate void CallbackMethodDelegate (string variableNames, string variableValues);

		public static string VariableNames;
		public static string VariableValues;
		
		#region Initialize
		public CommandRequestPlayerVariables (NetworkView networkView)
		{
			_NetworkView = networkView;
			_Timeout = 500;
			// Clearing in the constructor discards any reply left from an earlier request, since
			// the fields are static.
			InitializeStaticVariables ();
		}
		#endregion

		#region Execute
		public IEnumerator Execute (string variableNames, CallbackMethodDelegate callbackMethod)
		{
			_NetworkView.RPC ("RequestPlayerVariablesRPC", RPCMode.All, variableNames);

			while (String.IsNullOrEmpty(VariableNames) && String.IsNullOrEmpty(VariableValues) && Guard.GetInstance().CheckPlayerIsConnected())
			{
				string logMessage = "Waiting for player response...";
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, logMessage);
				// A _Timeout of 500 ms gives a poll every 0.5 seconds.
				float timeout = (float)_Timeout / 1000;
				yield return new WaitForSeconds (timeout);
			}

			callbackMethod (VariableNames, VariableValues);

			InitializeStaticVariables ();
		}

		private void InitializeStaticVariables ()
		{
			VariableNames = String.Empty;
			VariableValues = String.Empty;
		}
		#endregion
	}
}
