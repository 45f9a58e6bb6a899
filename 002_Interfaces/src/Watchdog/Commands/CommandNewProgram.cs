/*
 * Unzips a program package asynchronously through ZipFileHandler and, if the caller flagged a new
 * timetable, updates the timetable once unzipping completes. Execute cancels TimeTableManager's
 * periodical check before the unzip starts.
 */
using System;

namespace Watchdog.Commands
{
	public class CommandNewProgram : WatchdogCommand
	{
		/// <summary>
		/// The static callback reaches the command through this field, so only the most recently
		/// constructed instance gets UnzipCompleted.
		/// </summary>
		private static CommandNewProgram _instance;
		
		private TimeTableManager _timeTableManager;
		private ZipFileHandler _zipFileHander;
		private bool _newTimeTable;

        // Nested Job but there was no time left to refraction..
		private AsyncCallback _unzipFileCallback = new AsyncCallback (UnzipFileCallback);

		public CommandNewProgram (string outboxDirectory, string inboxDirectory)
		{
			_instance = this;
			_OutboxDirectory = outboxDirectory;
			_InboxDirectory = inboxDirectory;
			_timeTableManager = TimeTableManager.GetInstance ();
			_zipFileHander = new ZipFileHandler (_OutboxDirectory, _InboxDirectory);
			_newTimeTable = false;
		}

		public void Execute (string zipFilename, bool newTimetable)
		{
			_timeTableManager.CancelPeriodicalCheck ();
			_newTimeTable = newTimetable;
			_zipFileHander.BeginUnzipFile (zipFilename, _unzipFileCallback, _zipFileHander);
		}
		public static void UnzipFileCallback (IAsyncResult result)
		{
			// The handler comes back as the async state passed in Execute; EndUnzipFile completes
			// the operation before the timetable step.
			ZipFileHandler zipFileHandler = (ZipFileHandler)result.AsyncState;
			zipFileHandler.EndUnzipFile (result);
			_instance.UnzipCompleted ();
		}
		private void UnzipCompleted ()
		{
			if (_newTimeTable)
			{
                _timeTableManager.UpdateTimeTable();
				_newTimeTable = false;
			}
		}

	}
}
