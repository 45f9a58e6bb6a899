/*
 * Deletes a program's directory and its mirror directory only after three checks pass: the program
 * is found under the outbox directory, it is not the current program, and no timetable entry names
 * it. Each failed check writes an error log entry. The current program is read from CommandManager
 * when the command is built, so a command created before a program switch checks against the old
 * program.
 */
using System;
using System.Collections.Generic;

namespace Watchdog.Commands
{
	public class CommandDeleteProgram : WatchdogCommand
	{
		private TimeTableManager _timeTableManager;

		public CommandDeleteProgram (string outboxDirectory)
		{
			_OutboxDirectory = outboxDirectory;
			_FileHandler = new FileHandler ();
			_CurrentProgram = CommandManager.GetInstance ().GetCurrentProgram ();
		}

		public void Execute (string programName)
		{
			// All three checks run before the decision, so every failing reason is logged, not
			// just the first.
			bool programExisting = CheckProgramExisting (programName);
			bool programNotPlayed = CheckProgramNotRunning (programName);
			bool programNotInTimetable = CheckProgramNotInTimetable (programName);

			if(programExisting && programNotPlayed && programNotInTimetable)
			{
				string programDirectoryPath = GenerateProgramDirectoryName(programName);
				string mirrorDirectoryPath = GenereateMirrorDirectoryName(programName);
				try
				{
					// Both deletes share one try block, so if the first throws a UnityException
					// the mirror directory is left in place.
					_FileHandler.DeleteDirectory(programDirectoryPath, true);
					_FileHandler.DeleteDirectory(mirrorDirectoryPath, true);
				}
				catch(UnityEngine.UnityException e)
				{
					LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, e.Message);
				}
			}
		}

		private bool CheckProgramExisting (string programName)
		{
			bool result = true;

			string path = _FileHandler.SearchDirectory (programName, _OutboxDirectory);

			// SearchDirectory returning an empty string is taken to mean the program was not
			// found.
			if (path.Equals (string.Empty))
			{
				string logMessage = "Program not found. Maybe it's already deleted?";
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Error, logMessage);
				result = false;
			}

			return result;
		}

		private bool CheckProgramNotRunning (string programName)
		{
			bool result = true;

			// No current program set means nothing is playing.
			string currentProgram = _CurrentProgram != null ? _CurrentProgram.GetProgrammName () : null;
			if (string.Equals (currentProgram, programName))
			{
				string log = "Program actually played. Deleting impossible!";
				LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Error, log);
				result = false;
			}

			return result;
		}

		private bool CheckProgramNotInTimetable (string programName)
		{
			bool result = true;

			List<TimeTableEntry> timeTable = TimeTableManager.GetInstance ().GetTimeTable ();
			// The loop keeps going after a match, so a program listed twice logs the error twice.
			foreach (TimeTableEntry entry in timeTable)
			{
				if (entry.GetProgrammName ().Equals (programName))
				{
					string log = "Program shoudl be played in the future. Deleting impossible!";
					LoggingHandler.AddLogEntry (LoggingEntry.EntryType.Error, log);
					result = false;
				}
			}

			return result;
		}
	}
}
