/*
 * Base for watchdog commands: holds the file handler, network view, current program and outbox
 * path a command works on, plus shared steps. Each program has a play folder outbox/_name and a
 * mirror folder outbox/name; MirrorDirectory copies the first into the second in the background,
 * and its callback hands guarding back to Guard.
 */
using System;
using UnityEngine;
using Watchdog;

namespace Watchdog.Commands
{
    /// <summary>
    /// Watchdog base command class.
    /// </summary>
    public class WatchdogCommand
    {
        protected FileHandler _FileHandler;
        protected NetworkView _NetworkView;
        protected TimeTableEntry _CurrentProgram;

        protected string _OutboxDirectory;
        protected string _InboxDirectory;

        /// <summary>
        /// General timeout in miliseconds.
        /// </summary>
        protected int _Timeout;

        /// <summary>
        /// Points at a static method so it can be set in a field initializer; the FileHandler goes
        /// along as the async state so the callback can end the copy.
        /// </summary>
        protected AsyncCallback _MirrorDirectoryCallback = new AsyncCallback(MirrorDirectoryCallback);

        /// <summary>
        /// Sets the timeout for monitoring the Player between a command execution.
        /// </summary>
        /// <param name="timeout">The timeout in miliseconds.</param>
        public void SetTimeout(int timeout)
        {
            _Timeout = timeout;
        }

        protected void ResetPlayerState()
        {
            // Sets the shared player state to PLAYING without waiting for the player.
            PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.PLAYING);
        }

        protected void MirrorDirectory(string programName)
        {
            string message = "Starting backup of the program directory...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            string programDirectoryName = GenerateProgramDirectoryName(programName);
            string mirrorNewDirectoryName = GenereateMirrorDirectoryName(programName);

            // Returns at once; the copy finishes later and then calls MirrorDirectoryCallback.
            _FileHandler.BeginCopyDirectory(programDirectoryName, mirrorNewDirectoryName, true, true, _MirrorDirectoryCallback, _FileHandler);
        }

        /// <summary>
        /// Ends the copy, sets the state to Guarding and only flags Guard to restart guarding,
        /// which Guard's Update does on a later frame.
        /// </summary>
        protected static void MirrorDirectoryCallback(IAsyncResult result)
        {
            FileHandler handler = (FileHandler)result.AsyncState;
            handler.EndCopyDirectory(result);
            string message = "Finished backup of the program directory";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            Guard.GetInstance().SetGuardState(Guard.Status.Guarding);
            Guard.GetInstance().SetStartGuadingAgain();
        }

        /// <summary>
        /// Example: outbox C:/Out and program Show give C:/Out/Show here, and C:/Out/_Show from
        /// GenerateProgramDirectoryName.
        /// </summary>
        protected string GenereateMirrorDirectoryName(string programName)
        {
            return _OutboxDirectory + "/" + programName;
        }

        protected string GenerateProgramDirectoryName(string programName)
        {
            return _OutboxDirectory + "/" + "_" + programName;
        }

        /// <summary>
        /// Guarding restarts only outside presentation mode, but the state becomes Guarding in
        /// either case.
        /// </summary>
        protected void ResetGuarding()
        {
            if (!Guard.GetInstance().PresentationMode)
            {
                Guard.GetInstance().StartGuarding();
            }
            Guard.GetInstance().SetGuardState(Guard.Status.Guarding);
        }
    }
}
