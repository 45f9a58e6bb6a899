/*
 * Supplies the rows of a table of players and what each one is currently presenting. Initialize
 * builds one entry per player ID, each holding a CommandExternalPlayer component added to the
 * module's GameObject, and UpdateData then executes every entry's command. The command's finish
 * callback stores the reported program name and root playlist in the entry with that player ID.
 * GetCount and GetText read the entries, with rows ordered by player ID.
 */
using System.Collections.Generic;
using System.Linq;
using Interfaces.Tables;
using UnityEngine;

internal class TableDataStreamingSources : ITableDataInterface
{
    /// <summary>
    /// One player's ID, its query command and the last program and playlist reported; program and
    /// playlist stay empty until the callback fills them.
    /// </summary>
    private class StreamingSource
    {
        public StreamingSource(string playerID, CommandExternalPlayer commandExternalPlayer)
        {
            PlayerID = playerID;
            ProgramName = string.Empty;
            RootPlaylist = string.Empty;

            CommandExternalPlayer = commandExternalPlayer;
        }

        public string PlayerID
        {
            get;
            private set;
        }

        public string ProgramName
        {
            get;
            private set;
        }

        public string RootPlaylist
        {
            get;
            private set;
        }

        public CommandExternalPlayer CommandExternalPlayer
        {
            get;
            private set;
        }

        public void SetProgram(string programName, string rootPlaylist)
        {
            ProgramName = programName;
            RootPlaylist = rootPlaylist;
        }
    }

    /// <summary>
    /// Keyed by player ID and null until Initialize runs; GetCount handles null, but GetText and
    /// UpdateData would throw NullReferenceException.
    /// </summary>
    private Dictionary<string, StreamingSource> _streamingSourceDictionary;

    private Module _module;
    private bool _isDirty;
    /// <summary>
    /// When true, Initialize uses the fixed player list in Debug_CreateStreamingSourceList instead
    /// of PlayerIDDatabase.
    /// </summary>
    private bool _debug = false;

    public void Initialize(Module module = null)
    {
        _module = module;

        // With a null module no command can be created, so every player is skipped and the table
        // is empty.
        if (_debug)
            _streamingSourceDictionary = Debug_CreateStreamingSourceList(_module);
        else
            _streamingSourceDictionary = CreateStreamingSourceList(_module, PlayerIDDatabase.Instance.DefaultPlayerIDList);

        UpdateData();
    }

    public int GetCount()
    {
        if (_streamingSourceDictionary == null) {
            return 0;
        }

        return _streamingSourceDictionary.Count;
    }

    public Texture2D GetImage(string fieldId, int index)
    {
        return null;
    }

    public int GetInt(string fieldId, int listIndex = 0)
    {
        return 0;
    }

    public string GetText(string fieldId, int listIndex = 0)
    {
        string text = string.Empty;

        // Rows are sorted again on every call, so listIndex counts in player-ID order, not
        // insertion order. The default comparer is culture-aware, so "P10" sorts before "P2". An
        // index outside 0 to GetCount()-1 throws ArgumentOutOfRangeException.
        var sortedList = _streamingSourceDictionary.Values.OrderBy(x => x.PlayerID).ToList();

        switch (fieldId)
        {
            case "playertable_player":
                text = sortedList[listIndex].PlayerID;
                break;
            case "playertable_stream":
                text = PrepareProgramName(sortedList[listIndex].ProgramName);
                break;
            default:
                text = "default";
                break;
        }

        return text;
    }

    public bool IsDirty()
    {
        return _isDirty;
    }

    public void UpdateData()
    {
        GetCurrentPresentationFroAllPLayers();
        // The flag is cleared once the commands have been started; their results reach the entries
        // through the callback, not through this call.
        _isDirty = false;
    }

    void GetCurrentPresentationFroAllPLayers()
    {
        foreach (var streamingSource in _streamingSourceDictionary)
        {
            streamingSource.Value.CommandExternalPlayer.Execute();
        }
    }

    /// <summary>
    /// Maps the raw name to the stream column. Null or empty gives "Not Available", and a name that
    /// contains "Stream" (case-sensitive), such as "Stream2", is shown as is. Any other name, such
    /// as "Welcome", becomes "Digital Signage".
    /// </summary>
    private string PrepareProgramName(string programName)
    {
        string operation = "Digital Signage";

        if (string.IsNullOrEmpty(programName))
        {
            operation = "Not Available";
        }
        else if (programName.Contains("Stream"))
        {
            operation = programName;
        }

        return operation;
    }

    private Dictionary<string, StreamingSource> CreateStreamingSourceList(Module module, List<string> playerIDList)
    {
        // A duplicate ID in the list makes Add throw ArgumentException; players whose command
        // could not be created are left out.
        var streamingSourceDictionary = new Dictionary<string, StreamingSource>();

        foreach (var playerID in playerIDList)
        {
            CommandExternalPlayer commandExternalPlayer = CreateCommandExternalPlayer(module, playerID);
            if (commandExternalPlayer != null)
            {
                StreamingSource streamingSource = new StreamingSource(playerID, commandExternalPlayer);
                streamingSourceDictionary.Add(playerID, streamingSource);
            }
        }

        return streamingSourceDictionary;
    }

    /// <summary>
    /// Builds two variable parameters, programName and rootPlaylist, whose values are the player ID
    /// plus a fixed suffix, so "P1" gives "P1_CurrentPresentation_ProgramName". Each call adds a
    /// new component to the module's GameObject. The hostname is empty unless the debug list passes
    /// one.
    /// </summary>
    private CommandExternalPlayer CreateCommandExternalPlayer(Module module, string playerID, string hostname = "")
    {
        if (module == null) {
            return null;
        }

        string programParameterValue = playerID + "_CurrentPresentation_ProgramName";
        var programParameter = CreateCommandExternalPlayerParameter("programName", programParameterValue, true);

        string playlistParameterValue = playerID + "_CurrentPresentation_RootPlaylist";
        var playlistParameter = CreateCommandExternalPlayerParameter("rootPlaylist", playlistParameterValue, true);

        CommandExternalPlayer commandExternalPlayer = module.gameObject.AddComponent<CommandExternalPlayer>();
        commandExternalPlayer.Init(module._ReferingScene, CommandExternalPlayer_GetCurrentPresentation_Finished, "GetCurrentPresentation", playerID, hostname, false, programParameter, playlistParameter);

        return commandExternalPlayer;
    }

    private KeyValuePair<string, CommandExternalPlayer.ParameterStruct> CreateCommandExternalPlayerParameter(string parameterName, string parameterValue, bool isVariable)
    {
        CommandExternalPlayer.ParameterStruct parameter = new CommandExternalPlayer.ParameterStruct(parameterValue, isVariable);
        return new KeyValuePair<string, CommandExternalPlayer.ParameterStruct>(parameterName, parameter);
    }

    void CommandExternalPlayer_GetCurrentPresentation_Finished(string playerID, string programName, string rootPlaylist)
    {
        // Reports for a player ID that has no entry are ignored.
        if (_streamingSourceDictionary.ContainsKey(playerID))
        {
            _streamingSourceDictionary[playerID].SetProgram(programName, rootPlaylist);
        }
    }

    /// <summary>
    /// Each debug entry also passes its ID as the host name given to the command.
    /// </summary>
    Dictionary<string, StreamingSource> Debug_CreateStreamingSourceList(Module module)
    {
        var playerList = new Dictionary<string, string>();
        playerList.Add("KK3KProg2", "KK3KProg2");
        playerList.Add("KK3KProg3", "KK3KProg3");
        playerList.Add("KK3KProg4", "KK3KProg4");
        playerList.Add("KK3KProg5", "KK3KProg5");

        var streamingSourceDictionary = new Dictionary<string, StreamingSource>();
        foreach (var player in playerList)
        {
            CommandExternalPlayer commandExternalPlayer = CreateCommandExternalPlayer(module, player.Key, player.Value);
            if (commandExternalPlayer != null)
            {
                StreamingSource streamingSource = new StreamingSource(player.Key, commandExternalPlayer);
                streamingSourceDictionary.Add(player.Key, streamingSource);
            }
        }

        return streamingSourceDictionary;
    }
}
