/*
 * Defines the message payloads as plain immutable carriers. Each subclass passes the PlayerID to
 * the abstract base, keeps its payload in readonly fields set once in the constructor, and exposes
 * them through getter-only properties. Request and response types pair up by name (Volume,
 * IsPresentationRunning, CurrentPresentation, Variable, PlayerStatus, GetProgramList), so the
 * receiver tells them apart by runtime type. Constructors that take an array or dictionary swap
 * null for an empty instance, while strings are stored exactly as passed, null included.
 */
using System;
using System.Collections.Generic;

namespace Networking.PCP.Messages
{
    // Messages of the player communication protocol (PCP). PlayerCommunicationInterface sends each
    // one as an Int32 length followed by its BinaryFormatter serialization, so every class must be
    // [Serializable]. A request names the PlayerID of the player it is meant for; replies carry the
    // PlayerID of the answering player.

    [Serializable]
    public abstract class NetworkMessage
    {
        /// <summary>
        /// Stays null when the parameterless constructor runs, so any code reading PlayerID must
        /// allow null.
        /// </summary>
        private readonly string _playerID;

        /// <summary>
        /// In this file only LostConnectionMessage uses this constructor.
        /// </summary>
        protected NetworkMessage()
        {
        }

        protected NetworkMessage(string playerID)
        {
            _playerID = playerID;
        }

        /// <summary>
        /// This is the only way to read the ID; subclasses cannot reassign it after construction.
        /// </summary>
        public string PlayerID { get { return _playerID; } }
    }

    /// <summary>
    /// Ends a session; the server answers and listens again.
    /// </summary>
    [Serializable]
    public class CloseConnectionMessage : NetworkMessage
    {
        public CloseConnectionMessage(string playerID) : base(playerID) { }
    }

    /// <summary>
    /// Made locally by the receiver when nothing arrived in time; never sent.
    /// </summary>
    [Serializable]
    public class LostConnectionMessage : NetworkMessage
    {
        /// <summary>
        /// The PlayerID is null here, because no player sent this message.
        /// </summary>
        public LostConnectionMessage() { }
    }

    [Serializable]
    public class SwitchProgramMessage : NetworkMessage
    {
        private readonly string _programName;
        private readonly string _rootSceneName;

        /// <summary>
        /// Neither name is checked, so null or empty names reach the receiver unchanged.
        /// </summary>
        public SwitchProgramMessage(string playerID, string programName, string rootSceneName) : base(playerID)
        {
            _programName = programName;
            _rootSceneName = rootSceneName;
        }

        public string ProgramName { get { return _programName; } }
        public string RootSceneName { get { return _rootSceneName; } }
        /// <summary>
        /// Scene level at which the running program is stopped; always 0, which stops it at once.
        /// </summary>
        public int EndingLevel { get { return 0; } }
    }

    [Serializable]
    public class ShutdownMessage : NetworkMessage
    {
        public ShutdownMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class RestartMessage : NetworkMessage
    {
        public RestartMessage(string playerID) : base(playerID) { }
    }

    /// <summary>
    /// A command for the remote player's scenes, passed on as "Command;p1;p2...".
    /// </summary>
    [Serializable]
    public class OnPlayerExecutedCommandMessage : NetworkMessage
    {
        private readonly string _command;
        private readonly string[] _parameters;

        public OnPlayerExecutedCommandMessage(string playerID, string command, string[] parameters) : base(playerID)
        {
            _command = command;
            // The substitution keeps Parameters non-null, so a command without parameters yields a
            // zero-length array. The caller's array is kept by reference, not copied, so changing
            // it after construction changes the message.
            _parameters = parameters ?? new string[0];
        }

        public string Command { get { return _command; } }
        /// <summary>
        /// Returns the stored array itself, so a reader that writes into it alters the message.
        /// </summary>
        public string[] Parameters { get { return _parameters; } }
    }

    [Serializable]
    public class MuteMessage : NetworkMessage
    {
        private readonly bool _mute;

        public MuteMessage(string playerID, bool mute) : base(playerID)
        {
            _mute = mute;
        }

        public bool Mute { get { return _mute; } }
    }

    [Serializable]
    public class VolumeMessage : NetworkMessage
    {
        private readonly int _volume;

        public VolumeMessage(string playerID, int volume) : base(playerID)
        {
            // The 0 to 100 range is not enforced here, so the sender must keep to it.
            _volume = volume;
        }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Volume { get { return _volume; } }
    }

    [Serializable]
    public class VolumeRequestMessage : NetworkMessage
    {
        public VolumeRequestMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class VolumeResponseMessage : NetworkMessage
    {
        private readonly int _volume;

        public VolumeResponseMessage(string playerID, int volume) : base(playerID)
        {
            // This value is also stored unchecked.
            _volume = volume;
        }

        public int Volume { get { return _volume; } }
    }

    [Serializable]
    public class IsPresentationRunningRequestMessage : NetworkMessage
    {
        public IsPresentationRunningRequestMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class IsPresentationRunningResponseMessage : NetworkMessage
    {
        private readonly bool _isRunning;

        public IsPresentationRunningResponseMessage(string playerID, bool isRunning) : base(playerID)
        {
            // Carries the answering player's state; no other field is set.
            _isRunning = isRunning;
        }

        public bool IsRunning { get { return _isRunning; } }
    }

    [Serializable]
    public class StartPresentationMessage : NetworkMessage
    {
        public StartPresentationMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class FinishPresentationMessage : NetworkMessage
    {
        public FinishPresentationMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class CurrentPresentationRequestMessage : NetworkMessage
    {
        public CurrentPresentationRequestMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class CurrentPresentationResponseMessage : NetworkMessage
    {
        private readonly string _programName;
        private readonly string _rootSceneName;

        public CurrentPresentationResponseMessage(string playerID, string programName, string rootSceneName) : base(playerID)
        {
            // Both names are stored as given, null included.
            _programName = programName;
            _rootSceneName = rootSceneName;
        }

        public string ProgramName { get { return _programName; } }
        public string rootSceneName { get { return _rootSceneName; } }
    }

    [Serializable]
    public class VariableRequestMessage : NetworkMessage
    {
        private readonly string[] _variableNames;

        public VariableRequestMessage(string playerID, string[] variableNames) : base(playerID)
        {
            // A null list becomes an empty array, so a request for no variables still serializes
            // and gives a zero-length VariableNames.
            _variableNames = variableNames ?? new string[0];
        }

        public string[] VariableNames { get { return _variableNames; } }
    }

    [Serializable]
    public class VariableResponseMessage : NetworkMessage
    {
        /// <summary>
        /// BinaryFormatter serializes every value in this dictionary, so each stored object must be
        /// of a serializable type or sending fails.
        /// </summary>
        private readonly Dictionary<string, object> _values;

        public VariableResponseMessage(string playerID, Dictionary<string, object> values) : base(playerID)
        {
            // The dictionary is kept by reference; entries added by the caller after construction
            // still travel with the message.
            _values = values ?? new Dictionary<string, object>();
        }

        public Dictionary<string, object> Values { get { return _values; } }
    }

    [Serializable]
    public class PlayerStatusRequestMessage : NetworkMessage
    {
        public PlayerStatusRequestMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class PlayerStatusResponseMessage : NetworkMessage
    {
        private readonly PlayerStatus.PlayerState _playerState;

        public PlayerStatusResponseMessage(string playerID, PlayerStatus.PlayerState playerState) : base(playerID)
        {
            _playerState = playerState;
        }

        public PlayerStatus.PlayerState PlayerState { get { return _playerState; } }
    }

    [Serializable]
    public class GetProgramListRequestMessage : NetworkMessage
    {
        public GetProgramListRequestMessage(string playerID) : base(playerID) { }
    }

    [Serializable]
    public class GetProgramListResponseMessage : NetworkMessage
    {
        private readonly ProgramStruct[] _programs;

        public GetProgramListResponseMessage(string playerID, ProgramStruct[] programs) : base(playerID)
        {
            // A null list becomes an empty array, so a player with no programs answers with
            // Programs.Length equal to 0 instead of null.
            _programs = programs ?? new ProgramStruct[0];
        }

        public ProgramStruct[] Programs { get { return _programs; } }
    }

    /// <summary>
    /// The server's default reply: the request was received.
    /// </summary>
    [Serializable]
    public class MessageReceivedResponseMessage : NetworkMessage
    {
        public MessageReceivedResponseMessage(string playerID) : base(playerID) { }
    }

    /// <summary>
    /// Carries either an exception or a text; GetException is null for a text.
    /// </summary>
    [Serializable]
    public class ErrorMessage : NetworkMessage
    {
        private readonly string _errorMessage;
        private readonly Exception _exception;

        public ErrorMessage(string playerID, string errorMessage) : base(playerID)
        {
            // This constructor leaves _exception null, which is how GetException signals a
            // text-only error.
            _errorMessage = errorMessage;
        }

        public ErrorMessage(string playerID, Exception exception) : base(playerID)
        {
            // The whole exception is serialized along with the message, so its type must be
            // serializable as well.
            _exception = exception;
            // For a null exception both fields stay null, so GetErrorMessage returns null too.
            _errorMessage = exception != null ? exception.Message : null;
        }

        /// <summary>
        /// Returns null for messages built from a text.
        /// </summary>
        public Exception GetException { get { return _exception; } }
        public string GetErrorMessage { get { return _errorMessage; } }
    }

    /// <summary>
    /// One program of a player's outbox.
    /// </summary>
    [Serializable]
    public struct ProgramStruct
    {
        /// <summary>
        /// The name has no public getter; ToString is the only way to read it.
        /// </summary>
        private readonly string _name;

        public ProgramStruct(string name)
        {
            // The name is stored unchecked, so null or empty names pass through.
            _name = name;
        }

        public override string ToString()
        {
            // A default(ProgramStruct), such as an element of a newly allocated array, has a null
            // name, so ToString returns null for it.
            return _name;
        }
    }
}
