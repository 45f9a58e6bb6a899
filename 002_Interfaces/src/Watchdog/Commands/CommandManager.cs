/*
 * Runs the watchdog's program and timetable commands as a Unity component, keeping the currently
 * played program in a static property shared by all callers. Incoming update packages are scanned
 * for a new timetable.xml and for paths naming the current program; a match leads to a timetable
 * reload or a program update. Switch and update requests run at once when Guard is guarding or
 * offline, and otherwise go through coroutines that poll until it is. Player requests create a
 * fresh command per call and run it as a coroutine over the component's NetworkView, which Init
 * must fetch before any of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Watchdog.Commands;

namespace Watchdog.Commands
{
	public class CommandManager : MonoBehaviour
	{
		/// <summary>
		/// GetInstance returns whichever instance last ran Init, and null before any has.
		/// </summary>
		private static CommandManager _instance;

		private CommandUpdateProgram _cmdUpdateProgram;
		private CommandSwitchProgram _cmdSwitchProgram;
		private CommandDeleteProgram _cmdDeleteProgram;
		private CommandAlteredTimeTable _cmdAlteredTimeTable;
		private CommandRequestCurrentProgram _cmdRequestCurrentProgram;
		private CommandRequestPlayerVolume _cmdRequestPlayerVolume;
		private CommandSetPlayerVolume _cmdSetPlayerVolume;
		private CommandRequestPlayerVariables _cmdRequestPlayerVariables;

		private string _outboxDirectory;
		private string _mirrorDirectory;
		private string _programName;

		#region Normal network view
		private NetworkView _networkView;
		#endregion

		/// <summary>
		/// Static, so it persists across instances; null means no program is known to be playing,
		/// which CheckProgramUpdateReceived and CommandDeleteProgram treat as nothing running.
		/// </summary>
		public static TimeTableEntry CurrentProgram { get; private set; }

		#region Initialize and Setter

		public void Init ()
		{
			_instance = this;
			// The NetworkView must be on the same GameObject; every player command and switch
			// command is built with this reference.
			this._networkView = base.GetComponent<NetworkView>();

			// Taken from Guard at Init and replaceable later through SetOutboxDirectory; commands
			// created afterwards use the new value.
			_outboxDirectory = Guard.OutboxDirectory;
		}

		public void SetOutboxDirectory (string outboxDirectory)
		{
			_outboxDirectory = outboxDirectory;
		}

		public void SetTimeoutInCommands(int timeout)
		{
			
		}

		public void SetCurrentProgram (TimeTableEntry currentProgram)
		{
			CurrentProgram = currentProgram;
		}

		public void ResetCurrentProgram ()
		{
			CurrentProgram = null;
		}
		#endregion Initialize and Setter

		#region public methods
		public static CommandManager GetInstance ()
		{
			return _instance;
		}

		public TimeTableEntry GetCurrentProgram ()
		{
			return CurrentProgram;
		}

        public void HandleUpdatePackage(List<FileSystemInfo> contentList)
        {
            // The timetable check runs first, so a package carrying both a timetable and program
            // content reloads the timetable before the program update is requested.
            CheckNewTimeTableReceived(contentList);
            CheckProgramUpdateReceived(contentList);
        }
        public void HandleTimetableLocalFile(string localTimetableName)
        {
            UpdateTimeTable(localTimetableName);
        }

		/// <summary>
		/// A package counts as an update if any path segment of any entry equals the current
		/// program's name. Nothing counts as an update while CurrentProgram is not set.
		/// </summary>
		private void CheckProgramUpdateReceived (List<FileSystemInfo> contentList)
		{
			bool updatePackage = false;
			foreach (FileSystemInfo fileInfo in contentList)
			{
				// Splits on both separators, so outbox\Show/clip.mp4 yields the segments outbox,
				// Show and clip.mp4, and a current program named Show matches.
				string[] splittedPath = fileInfo.FullName.Split (new char[] { '\\', '/' });

				foreach (string path in splittedPath)
				{
					if (CurrentProgram != null && path == CurrentProgram.GetProgrammName ())
					{
						updatePackage = true;
						break;
					}
				}

				if (updatePackage)
				{
					// Stops at the first matching entry, so PrepareForProgrammUpdate runs at most
					// once per package and receives the whole list.
					PrepareForProgrammUpdate(CurrentProgram.GetProgrammName(), contentList);
					break;
				}
			}
		}

		private void CheckNewTimeTableReceived(List<FileSystemInfo> contentList)
		{
			foreach(FileSystemInfo fileInfo in contentList)
			{
				if(fileInfo.Name == "timetable.xml")
				{
					UpdateTimeTable();
					break;
				}
			}
		}
		#endregion

		#region C&C functions - Watchdog to Outbox directory
		private void PrepareForProgrammUpdate (string programmToUpdate, List<FileSystemInfo> contentList)
		{
			string logMessage = "Preparing for updating the currently played programm";
			LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, logMessage);
			// Only the Name of this DirectoryInfo is used, which is the program name itself:
			// Path.Combine(outbox, "Show") gives the Name "Show".
			DirectoryInfo escortDirectoryInfo = new DirectoryInfo (Path.Combine (_outboxDirectory, programmToUpdate));
			string escortDirectoryName = string.Empty;
			
			foreach (FileSystemInfo fileInfo in contentList)
			{
				// Other directories are joined with semicolons: directory entries Show, Media and
				// Extra give Media;Extra once the trailing ';' is trimmed, and files are left out.
				if (fileInfo is DirectoryInfo && fileInfo.Name != programmToUpdate)
				{
					escortDirectoryName += fileInfo.Name + ";";
				}
			}
			escortDirectoryName = escortDirectoryName.TrimEnd (';');

			// Guarding and Offline are the states treated as stable; any other Guard state defers
			// the update through a coroutine that polls every second.
			if (Guard.State == Guard.Status.Guarding || Guard.State == Guard.Status.Offline)
			{
				StartUpdateProgram (escortDirectoryInfo.Name, escortDirectoryName, CurrentProgram.GetEndingLevel ());
			} else
			{
				StartCoroutine (WaitForStableState_UpdateProgram (escortDirectoryInfo.Name, escortDirectoryName, CurrentProgram.GetEndingLevel ()));
			}
		}

        private void UpdateTimeTable(string timetable = null)
		{
			LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, "Updating timetable...");
            ReloadTimeTable(timetable);
		}

		public void NewProgram (string programName)
		{
		}

		/// <summary>
		/// Follows the same stable-state rule; the deferred path runs only if the named program is
		/// still current when Guard settles.
		/// </summary>
		public void UpdateProgram (string programName, string updatedContent, int interruptLevel)
		{
			if (Guard.State == Guard.Status.Guarding || Guard.State == Guard.Status.Offline)
			{
				StartUpdateProgram (programName, updatedContent, interruptLevel);
			} else
			{
				StartCoroutine (WaitForStableState_UpdateProgram (programName, updatedContent, interruptLevel));	
			}
		}

		/// <summary>
		/// The immediate path switches unconditionally, while the deferred path skips the switch if
		/// the entry's program has become current by then.
		/// </summary>
		public void SwitchProgram (TimeTableEntry newProgram, bool switchInstant)
		{
			if (Guard.State == Guard.Status.Guarding || Guard.State == Guard.Status.Offline)
			{
				StartSwitchProgram (newProgram, switchInstant);
			} else
			{
				StartCoroutine (WaitForStableState_SwitchProgram (newProgram, switchInstant));
			}
		}

		public void DeleteProgram (string programName)
		{
			// A new command per call, so it reads the current program and the outbox directory as
			// they are at this moment.
			_cmdDeleteProgram = new CommandDeleteProgram (_outboxDirectory);
			_cmdDeleteProgram.Execute (programName);
		}

        public void ReloadTimeTable(string timetable = null)
		{
			_cmdAlteredTimeTable = new CommandAlteredTimeTable ();
			_cmdAlteredTimeTable.Execute (timetable);
		}
		#endregion

		#region C&C functions - Watchdog to Player directly
		public void RequestCurrentProgram ()
		{
			StartRequestCurrentProgram ();
		}
		
		public void RequestPlayerVolume (CommandRequestPlayerVolume.CallbackMethodDelegate callbackMethod)
		{
			StartRequestPlayerVolume (callbackMethod);
		}
		
		public void SetPlayerVolume (int volume)
		{
			StartSetPlayerVolume (volume);
		}
		
		public void RequestPlayerVariables(string variableNames, CommandRequestPlayerVariables.CallbackMethodDelegate callbackMethod)
		{
			StartRequestPlayerVariables (variableNames, callbackMethod);
		}
		#endregion

		#region private command executions
		private void StartSwitchProgram (TimeTableEntry entry, bool switchInstant)
		{
			// The first switch with no current program records the entry as current here;
			// otherwise this method leaves CurrentProgram as it was.
			if (CurrentProgram == null)
			{
				CurrentProgram = entry;
			}

			LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Info, "StartSwitchProgram");
			_cmdSwitchProgram = new CommandSwitchProgram (_outboxDirectory, _networkView);
			// StartUpdateProgram calls the same Execute with the current program, false and true
			// instead of this entry, switchInstant and false.
			StartCoroutine (_cmdSwitchProgram.Execute (entry, switchInstant, false));
		}
		
		private void StartUpdateProgram (string programName, string updatedContent, int interruptLevel)
		{
			_cmdSwitchProgram = new CommandSwitchProgram (_outboxDirectory, _networkView);
			// An update reuses CommandSwitchProgram and runs it again on the current program.
			StartCoroutine (_cmdSwitchProgram.Execute (CurrentProgram, false, true));
		}

		#region C&C functions - Watchdog to Player directly
		private void StartRequestCurrentProgram ()
		{
			_cmdRequestCurrentProgram = new CommandRequestCurrentProgram (_networkView);

			// Results arrive through RequestCurrentProgramCallback, which records what the player
			// reports as current.
			StartCoroutine (_cmdRequestCurrentProgram.Execute (new CommandRequestCurrentProgram.CallbackMethodDelegate(RequestCurrentProgramCallback)));
		}

		private void StartRequestPlayerVolume (CommandRequestPlayerVolume.CallbackMethodDelegate callbackMethod)
		{
			_cmdRequestPlayerVolume = new CommandRequestPlayerVolume (_networkView);

			StartCoroutine (_cmdRequestPlayerVolume.Execute(callbackMethod));
		}

		private void StartSetPlayerVolume (int volume)
		{
			_cmdSetPlayerVolume = new CommandSetPlayerVolume (_networkView);

			StartCoroutine (_cmdSetPlayerVolume.Execute(volume));
		}
		
		private void StartRequestPlayerVariables (string variableNames, CommandRequestPlayerVariables.CallbackMethodDelegate callbackMethod)
		{
			_cmdRequestPlayerVariables = new CommandRequestPlayerVariables (_networkView);
			
			StartCoroutine (_cmdRequestPlayerVariables.Execute (variableNames, callbackMethod));
		}
		#endregion

		/// <summary>
		/// Replaces CurrentProgram only when nothing is set or the name or root playlist differs,
		/// so an unchanged report keeps the existing entry object. New entries get 0 as the third
		/// constructor argument.
		/// </summary>
		private void RequestCurrentProgramCallback (string programName, string rootPlaylist)
		{
			if (CurrentProgram == null)
			{
				TimeTableEntry currentProgram = new TimeTableEntry (programName, rootPlaylist, 0);
				SetCurrentProgram (currentProgram);
			} else
			{
				if (!CurrentProgram.GetProgrammName ().Equals (programName) || !CurrentProgram.GetRootSceneName ().Equals (rootPlaylist))
				{
					TimeTableEntry currentProgram = new TimeTableEntry (programName, rootPlaylist, 0);
					SetCurrentProgram (currentProgram);
				}
			}
		}
		#endregion
		#region waiting for commands to become executable
		
		/// <summary>
		/// Polls Guard every half second; the program check runs after the wait, so a requested
		/// switch is dropped if that program became current in the meantime.
		/// </summary>
		private IEnumerator WaitForStableState_SwitchProgram (TimeTableEntry entry, bool switchInstant)
		{
			while (Guard.State != Guard.Status.Guarding && Guard.State != Guard.Status.Offline)
			{
				yield return new WaitForSeconds (0.5f);
			}
			if (CurrentProgram == null || CurrentProgram.GetProgrammName () != entry.GetProgrammName ())
			{
				StartSwitchProgram (entry, switchInstant);
			} else
			{
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Warning, "Programm doesn't need to be switched. Programm is already playing.");
			}
		}
		
		/// <summary>
		/// Polls every second, then updates only if the named program is still current; otherwise
		/// it only logs a warning.
		/// </summary>
		private IEnumerator WaitForStableState_UpdateProgram (string programName, string updateContent, int interruptLevel)
		{
			while (Guard.State != Guard.Status.Guarding && Guard.State != Guard.Status.Offline)
			{
				yield return new WaitForSeconds (1f);
			}
			if (CurrentProgram != null && CurrentProgram.GetProgrammName () == programName)
			{
				StartUpdateProgram (programName, updateContent, interruptLevel);
			} else
			{
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Warning, "Programm doesn't need to be updatet. Programm will be switched.");
			}
		}

		#endregion waiting for command to become executable
	}
}
