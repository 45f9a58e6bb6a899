/*
 * Switches the player to a timetable program as a chain of coroutines. Execute pauses guarding and
 * checks that the program's mirror folder and root scene folder exist. It then asks the player
 * what it is playing and waits for an answer and for a state that is not PENDING. Unless that same
 * program is already playing, it runs ExecuteSwitchProgram. That step stops the player at the
 * current program's ending level, brings the play folder (outbox/_name) in line with the mirror
 * folder (outbox/name), and tells the player to load it.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Watchdog;
using Watchdog.Commands;

namespace Watchdog.Commands
{
    public class CommandSwitchProgram : WatchdogCommand
    {
        /// <summary>
        /// Filled by CurrentlyPlayedProgramCallback and emptied in the constructor and after each
        /// switch; an empty value means no answer has arrived yet.
        /// </summary>
        private string _currentlyPlayedProgram;
        private string _currentlyPlayedRootList;
        /// <summary>
        /// Kept from Execute so SwitchPerformedCorrectly knows whether to resume guarding when no
        /// backup is made.
        /// </summary>
        private bool _switchInstant;

        public CommandSwitchProgram(string outboxDirectory, NetworkView networkView)
        {
            _OutboxDirectory = outboxDirectory;
            _NetworkView = networkView;
            _Timeout = 1000;
            _FileHandler = new FileHandler();
            // Snapshot of the program CommandManager holds at construction; ExecuteSwitchProgram
            // reads its ending level and SwitchPerformedCorrectly replaces it.
            _CurrentProgram = CommandManager.GetInstance().GetCurrentProgram();
            InitializeCurrentlyPlayedProgram();
        }

        /// <summary>
        /// Meant to be run with StartCoroutine. magic forces the switch even when the same program
        /// and root scene are already playing. Exits before the switch resume guarding through
        /// ResetGuarding; after a switch, guarding is resumed by the switch steps or the backup
        /// callback.
        /// </summary>
        public IEnumerator Execute(TimeTableEntry newProgram, bool switchInstant, bool magic = false)
        {
            _switchInstant = switchInstant;
            // Marks a critical command and stops the periodic checks while the player is stopped
            // and reloaded.
            Guard.GetInstance().SetGuardState(Guard.Status.ExecutingCriticalCommand);
            Guard.GetInstance().StopGuarding();
            // The mirror folder outbox/name and its root scene subfolder must both exist, as they
            // are the source of the new play folder.
            if (!CheckIsProgramExisting(newProgram))
            {
                string message = "Program does not exists on the player. Switch program isn't possible";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
                ResetGuarding();
                // A switch refused for a missing program also ends presentation mode.
                if (Guard.GetInstance().PresentationMode)
                {
                    Guard.GetInstance().DeactivatePresentationMode();
                }
                yield break;
            }

            // Prüfen ob ein Programm "schon" mindestens die Root Playlist geladen hat
            CommandRequestCurrentProgram cmdRequestCurrentProgram = new CommandRequestCurrentProgram(_NetworkView);
            // The request reports through CurrentlyPlayedProgramCallback; the loop below then
            // waits, once a second, until a program name or root list has arrived or the player
            // disconnects.
            yield return
               CommandManager.GetInstance().StartCoroutine(
                  cmdRequestCurrentProgram.Execute(
                     CurrentlyPlayedProgramCallback));

            // The loop ends as soon as either field is set.
            while (string.IsNullOrEmpty(_currentlyPlayedProgram) &&
                   string.IsNullOrEmpty(_currentlyPlayedRootList) && Guard.GetInstance().CheckPlayerIsConnected())
            {
                yield return new WaitForSeconds(1);
                if (!Guard.GetInstance().CheckPlayerIsConnected())
                {
                    ResetGuarding();
                    yield break;
                }
            }

            // PENDING means the player's state is not yet known; the decision below needs a
            // settled state.
            while (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PENDING && Guard.GetInstance().CheckPlayerIsConnected())
            {
                string waitMessage = "Switch Program: Waiting for Status...";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, waitMessage);
                yield return new WaitForSeconds(1);
                if (!Guard.GetInstance().CheckPlayerIsConnected())
                {
                    ResetGuarding();
                    yield break;
                }
            }

            // Switch when the program name or the root scene differs, when the player reports
            // NONE, or when magic is set. Example: playing "Show" with root "Main", requested
            // "Show"/"Main", state PLAYING, magic false: both names match and the state is not
            // NONE, so the switch is blocked.
            if (!(newProgram.GetProgrammName().Equals(_currentlyPlayedProgram) &&
                  newProgram.GetRootSceneName().Equals(_currentlyPlayedRootList)) ||
                (PlayerStatus.GetPlayerState().Equals(PlayerStatus.PlayerState.NONE) || magic))
            {
                // Waits for the whole switch to finish, so Execute ends only after it.
                yield return CommandManager.GetInstance().StartCoroutine(ExecuteSwitchProgram(newProgram, switchInstant));
            }
            else
            {
                string message =
                       "Blocked timetable program switch! Reason: program is already playing!";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, message);
                ResetGuarding();
                yield break;
            }
        }

        /// <summary>
        /// Stops the player, replaces the play folder from the mirror in one of three ways, and
        /// tells the player to load the result; guarding resumes in SwitchPerformedCorrectly, in
        /// the backup callback, or after a rollback.
        /// </summary>
        private IEnumerator ExecuteSwitchProgram(TimeTableEntry newProgram, bool switchInstant)
        {
            // Level 0 is sent for an instant switch or when no current program is known; otherwise
            // the running program's own ending level is used.
            int level = 0;
            if (_CurrentProgram != null && !switchInstant)
            {
                level = _CurrentProgram.GetEndingLevel();
            }

            // A player already STOPPED or NONE, or a disconnected one, gets no stop request.
            if (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.STOPPED &&
                PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.NONE && Guard.GetInstance().CheckPlayerIsConnected())
            {
                _NetworkView.RPC("StopProgrammRPC", RPCMode.Server, level);
                bool playerStopped = false;
                // Polls once a second until the player reports STOPPED or NONE or disconnects; a
                // disconnect also ends this loop, so the folder work below still runs.
                while (!playerStopped)
                {
                    yield return new WaitForSeconds(1);
                    while (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PENDING && Guard.GetInstance().CheckPlayerIsConnected())
                    {
                        string waitMessage = "Switch Program: Waiting for Status...";
                        LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, waitMessage);
                        yield return new WaitForSeconds(1);
                        if (!Guard.GetInstance().CheckPlayerIsConnected())
                        {
                            ResetGuarding();
                            yield break;
                        }
                    }

                    if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.STOPPED ||
                        PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.NONE || !Guard.GetInstance().CheckPlayerIsConnected())
                    {
                        playerStopped = true;
                    }
                }
            }

            // For a program named Show these are outbox/_Show, the folder the player is told to
            // load, and outbox/Show, the mirror.
            string programDirectoryName = GenerateProgramDirectoryName(newProgram.GetProgrammName());
            string mirrorDirectoryName = GenereateMirrorDirectoryName(newProgram.GetProgrammName());

            // With no play folder the mirror is moved into its place; the mirror is then gone, so
            // a successful switch copies it back as a backup.
            if (!FileHandler.CheckDirectoryExists(programDirectoryName))
            {
                // KRITISCHE FEHLER
                string message = "Play Directory doesn't exist. Performing switch with Backup.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
                bool success = false;
                SwitchProgram(programDirectoryName, mirrorDirectoryName, out success);
                if (success)
                {
                    SwitchPerformedCorrectly(programDirectoryName, newProgram, true);
                }
                else
                {
                    SwitchRollback();
                    ResetGuarding();
                }

                // Set at once on success too; guarding itself restarts from the copy callback.
                Guard.GetInstance().SetGuardState(Guard.Status.Guarding);
            }
            else if (FileHandler.CompareDirectorysEqual(mirrorDirectoryName, programDirectoryName, true))
            {
                // Equal folders need no move, so no backup is made and guarding resumes in
                // SwitchPerformedCorrectly unless the switch is instant.
                string message = "Programm-Directorys are equal. Performing switch without backup.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
                SwitchPerformedCorrectly(programDirectoryName, newProgram, false);
                Guard.GetInstance().SetGuardState(Guard.Status.Guarding);
            }
            else
            {
                string message = "Programm-Directorys are unequal. Performing switch with backup";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
                // UNEQUAL PROGRAM DIRECTORYS FROM HERE ON
                bool success = false;
                // The old play folder is deleted before the mirror is moved into its place;
                // success is taken from the move.
                DeleteDirectory(programDirectoryName, out success);
                SwitchProgram(programDirectoryName, mirrorDirectoryName, out success);
                if (success)
                {
                    SwitchPerformedCorrectly(programDirectoryName, newProgram, true);
                }
                else
                {
                    SwitchRollback();
                    ResetGuarding();
                }
            }

            // Clears the cached answer so the next Execute waits for a new report from the player.
            InitializeCurrentlyPlayedProgram();
        }

        /// <summary>
        /// Called by CommandRequestCurrentProgram with the player's current program and root
        /// playlist.
        /// </summary>
        private void CurrentlyPlayedProgramCallback(string programName, string rootPlaylist)
        {
            _currentlyPlayedProgram = programName;
            _currentlyPlayedRootList = rootPlaylist;
        }

        private void InitializeCurrentlyPlayedProgram()
        {
            _currentlyPlayedProgram = string.Empty;
            _currentlyPlayedRootList = string.Empty;
        }

        /// <summary>
        /// Deletes recursively; any exception is written to the Unity console and reported as false
        /// instead of being thrown.
        /// </summary>
        private void DeleteDirectory(string programDirectoryName, out bool result)
        {
            try
            {
                _FileHandler.DeleteDirectory(programDirectoryName, true);
                result = true;
            }
            catch (System.Exception exception)
            {
                Debug.Log(exception.Message);
                result = false;
            }
        }

        /// <summary>
        /// Moves the mirror folder onto the play folder path; an exception is logged and reported
        /// as false, which leads to a rollback.
        /// </summary>
        private void SwitchProgram(string programDirectoryName, string mirrorDirectoryName, out bool result)
        {
            try
            {
                _FileHandler.MoveDirectory(mirrorDirectoryName, programDirectoryName);
                result = true;
            }
            catch (System.Exception exception)
            {
                Debug.Log(exception.Message);
                result = false;
            }
        }

        /// <summary>
        /// Example: a play folder C:\Out\_Show is sent as C:/Out/_Show/ together with the root
        /// scene name.
        /// </summary>
        private void SwitchPerformedCorrectly(string programDirectoryName, TimeTableEntry newProgram, bool performBackup)
        {
            // Convert Backslash
            programDirectoryName = programDirectoryName.Replace("\\", "/");
            _NetworkView.RPC("SwitchProgrammRPC", RPCMode.Server, newProgram.GetRootSceneName(),
               programDirectoryName + "/");

            // Both this command and CommandManager now hold the new program, so the next switch
            // uses its ending level.
            _CurrentProgram = newProgram;
            CommandManager.GetInstance().SetCurrentProgram(_CurrentProgram);

            string message = "Program successfully switched to " + newProgram.GetProgrammName();
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            // The player state is set to PLAYING locally before the player reports its own.
            ResetPlayerState();

            // With a backup, guarding resumes from MirrorDirectoryCallback once the copy ends;
            // without one it resumes here, except for an instant switch.
            if (performBackup)
            {
                MirrorDirectory(_CurrentProgram.GetProgrammName());
            }
            else if(!_switchInstant)
            {
                ResetGuarding();
            }
        }

        private void SwitchRollback()
        {
            string message =
               "Error while performing switch program, rollback to previous played program!";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, message);

            // Asks the server to play again, with no program argument, after a failed folder move.
            _NetworkView.RPC("PlayProgramRPC", RPCMode.Server);
        }

        /// <summary>
        /// True only when both the mirror folder and the root scene folder inside it exist.
        /// </summary>
        private bool CheckIsProgramExisting(TimeTableEntry newProgram)
        {

            bool result = false;
            string mirrorDirectoryName = GenereateMirrorDirectoryName(newProgram.GetProgrammName());
            string rootSceneDirectory = FileHandler.CombinePaths(mirrorDirectoryName, newProgram.GetRootSceneName());
            if (FileHandler.CheckDirectoryExists(mirrorDirectoryName) &&
                FileHandler.CheckDirectoryExists(rootSceneDirectory))
            {
                result = true;
            }

            return result;
        }

    }
}
