/*
 * Updates a program's content on the player. Execute pauses guarding, asks the player to stop at
 * the given interrupt level, and polls every _Timeout milliseconds until the player is IDLE, NONE
 * or STOPPED or disconnects. It then replaces the play folder with the mirror folder, passes the
 * changed content to the player, and starts copying the play folder back to the mirror; guarding
 * resumes when that copy ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Watchdog;
using Watchdog.Commands;

namespace Watchdog.Commands
{
    public class CommandUpdateProgram : WatchdogCommand
    {
        public CommandUpdateProgram(string outboxDirectory, NetworkView networkView)
        {
            _OutboxDirectory = outboxDirectory;
            _NetworkView = networkView;
            // define timeout in ms
            _Timeout = 1000;
            _FileHandler = new FileHandler();
            _CurrentProgram = CommandManager.GetInstance().GetCurrentProgram();
        }

        public IEnumerator Execute(string programName, string updatedContent, int interruptLevel)
        {
            Guard.GetInstance().SetGuardState(Guard.Status.ExecutingCriticalCommand);
            Guard.GetInstance().StopGuarding();
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Performing a program update!!!");
            _NetworkView.RPC("StopProgrammRPC", RPCMode.Server, interruptLevel);
            // Waits while the player is connected and not yet IDLE, NONE or STOPPED.
            while (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.IDLE &&
                   PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.NONE &&
                   PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.STOPPED && Guard.GetInstance().CheckPlayerIsConnected())
            {
                // _Timeout is in milliseconds and the division is done in float, so the default
                // 1000 gives a 1.0 second wait and 250 would give 0.25.
                float timeout = (float)_Timeout / 1000;
                yield return new WaitForSeconds(timeout);
                if (!Guard.GetInstance().CheckPlayerIsConnected())
                {
                    ResetGuarding();
                    yield break;
                }
            }

            // One more second passes after the player reports a stopped state before any files are
            // touched.
            yield return new WaitForSeconds(1);
            string message = "Player is waiting for updated content. Starting Update process...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            // A failed move is logged in UpdatePlayerContent; the player is not told and the
            // mirror is kept.
            if (!UpdatePlayerContent(programName, updatedContent))
            {
                ResetGuarding();
                yield break;
            }
            // updatedContent is passed to the player unchanged.
            _NetworkView.RPC("UpdateProgrammRPC", RPCMode.Server, updatedContent);
            message = "Program successfully updated";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            ResetPlayerState();
            // The move emptied the mirror, so it is rebuilt from the updated play folder;
            // MirrorDirectoryCallback then resumes guarding.
            MirrorDirectory(programName);

        }

        /// <summary>
        /// Deletes outbox/_name recursively and moves outbox/name into its place; returns false and
        /// logs the exception message if either step throws.
        /// </summary>
        private bool UpdatePlayerContent(string programName, string updatedContent)
        {
            bool result = false;
            try
            {
                string programDirectoryName = GenerateProgramDirectoryName(programName);
                string mirrorDirectoryName = GenereateMirrorDirectoryName(programName);

                _FileHandler.DeleteDirectory(programDirectoryName, true);

                _FileHandler.MoveDirectory(mirrorDirectoryName, programDirectoryName);
                result = true;
            }
            catch (System.Exception exception)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Splits on ';' and keeps empty entries, so "a;b;" gives "a", "b" and an empty string.
        /// </summary>
        private List<string> GenerateUpdateList(string updateContent)
        {
            List<string> updateEntrys = new List<string>();
            string[] contentSplitted = updateContent.Split(';');
            foreach (string content in contentSplitted)
            {
                updateEntrys.Add(content);
            }

            return updateEntrys;
        }  
    }
}
