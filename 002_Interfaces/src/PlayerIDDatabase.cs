using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Interfaces.CMDB;

public class PlayerIDDatabase
{
	#region Member Variables

	/// <summary>
	/// Name of the file that contains the default PlayerID hashes.
	/// </summary>
	private const string _cmdbXmlFilename = "cmdb.xml";					// Name of the file that contains the default PlayerID hashes

	/// <summary>
	/// Temporary cache of Dynamically acquired PlayerIDs and hostnames 
	/// used while the session is active.
	/// </summary>
	private Dictionary<string, HostContainer> _playerIDDictionary;		// Temporary cache of Dynamically acquired PlayerIDs and hostnames

	/// <summary>
	/// Dictionary that contains the static player Ids to host name mappings
	/// defined with in the cmdb.xml resource file.
	/// </summary>
	private Dictionary<string, string> _defaultPlayerIDDictionary;		// Dictionary that contains the static player Ids to host name mappings

	/// <summary>
	/// The instance.
	/// </summary>
	private static PlayerIDDatabase _instance;

	#endregion

	/// <summary>
	/// Container for storing hostnames and their state.
	/// </summary>
	private class HostContainer
	{
		private string _hostname;
		private string _defaultHostname;
		private HostState _state;
		public HostContainer()
		{
			this._defaultHostname = string.Empty;
			this._hostname = string.Empty;
			this._state = HostState.Pending;
		}

		public HostContainer(string defaultHostname)
		{
			this._defaultHostname = defaultHostname;
			this._hostname = string.Empty;
			this._state = HostState.Pending;
		}
		public HostContainer(HostState hostState)
		{
			this._defaultHostname = string.Empty;
			this._hostname = string.Empty;
			this._state = hostState;
		}
		public HostContainer(string hostname, HostState hostState)
		{
			this._hostname = hostname;
			this._state = hostState;
		}
		public HostContainer(string defaultHostname, string hostname, HostState hostState)
		{
			this._defaultHostname = defaultHostname;
			this._hostname = hostname;
			this._state = hostState;
		}

		/// <summary>
		/// Gets the hostname from the dynamic PlayerID table. If the value is not in the table, return the 
		/// default value.
		/// </summary>
		/// <value>The hostname.</value>
		public string Hostname
		{
			// A null or empty dynamic hostname falls back to the default, so a failed lookup still
			// yields the mapping from cmdb.xml.
			get { return string.IsNullOrEmpty(this._hostname) ? this._defaultHostname : this._hostname; }
			set { this._hostname = value; }
		}

		/// <value>The default hostname corresponding to the cmdb.xml resource file.</value>
		public string DefaultHostname
		{
			get { return this._defaultHostname; }
		}

		/// <summary>
		/// Gets or sets the state of the host.
		/// </summary>
		/// <value>State of the host indicating whether or not the hostname has been
		/// dynamically acquired or if the hostname was found.</value>
		public HostState State
		{
			get { return this._state; }
			set { this._state = value; }
		}
	}

	/// <summary>
	/// Initializes the <see cref="PlayerIDDatabase"/> class.
	/// </summary>
	private PlayerIDDatabase()
	{
		this._playerIDDictionary = new Dictionary<string, HostContainer>();
		// The default map is read once per session, so later edits to cmdb.xml are not seen.
		this._defaultPlayerIDDictionary = this.InitializeDefaultPlayerIDDictionary();
	}

	public List<string> DefaultPlayerIDList
	{
		// Each call returns a new copy; the order of dictionary keys is not defined.
		get { return _defaultPlayerIDDictionary.Keys.ToList(); }
	}
	/// <summary>
	/// Gets that instance. This class is a singleton.
	/// </summary>
	/// <value>The instance.</value>
	public static PlayerIDDatabase Instance
	{
		get
		{
			// The instance is created on first access, which is when cmdb.xml is read. There is no
			// locking.
			if (_instance == null)
			{
				_instance = new PlayerIDDatabase();
			}
			return _instance;
		}
	}



	/// <summary>
	/// Gets the hostname by player ID.
	/// </summary>
	/// <returns>The hostname by player ID.</returns>
	/// <param name="playerID">Player ID.</param>
	public string GetHostnameByPlayerID(string playerID)
	{
		string hostname = string.Empty;

		// Does the XML file have a host name from a webservice?
		if(!(ConfigManager.Instance.HasProperty("CMDBWebService")) || (ConfigManager.Instance.HasProperty("CMDBWebService") && string.IsNullOrEmpty(ConfigManager.Instance.GetString("CMDBWebService"))))
		{
			// Gets from only the local hash table
			hostname = this.GetHostnameFromLocalResouce(playerID);
		}
		else
		{
			// Gets from the hash table OR calls the web service to get it.
			hostname = this.GetHostnameFromOnlineResource(playerID);
		}
		return hostname;
	}

	/// <summary>
	/// Gets the state of the hostname.
	/// </summary>
	/// <returns>The hostname status.</returns>
	/// <param name="playerID">Player I.</param>
	public HostState GetHostnameStatus(string playerID)
	{
		// Returns None for IDs never looked up online, which includes every ID when running in
		// local-only mode.
		HostState hostState = HostState.None;
		if(this._playerIDDictionary.ContainsKey(playerID))
		{
			hostState = this._playerIDDictionary[playerID].State;
		}

		return hostState;
	}

	/// <summary>
	/// Gets the hostname from online resource.
	/// </summary>
	/// <returns>The hostname from online resource.</returns>
	/// <param name="playerID">Player I.</param>
	private string GetHostnameFromOnlineResource(string playerID)
	{
		string hostname = string.Empty;

		// Is this a pre-assigned playerID? (static from the file)
		if(this._defaultPlayerIDDictionary.ContainsKey(playerID) && !this._playerIDDictionary.ContainsKey(playerID))
		{	
			hostname = this._defaultPlayerIDDictionary[playerID];
			this._playerIDDictionary.Add(playerID, new HostContainer(hostname));
			this.GetHostnameFromCMDB(playerID);
		}

		// Is this a known playerID
		// Value of playerID is not in hash table.
		if(!this._playerIDDictionary.ContainsKey(playerID))
		{
			// An unknown ID returns an empty string until a callback sets its state. While the
			// state stays Pending, later calls return empty and start no second request.
			this._playerIDDictionary.Add(playerID, new HostContainer());

			this.GetHostnameFromCMDB(playerID);
		} 
		else if(this._playerIDDictionary[playerID].State == HostState.PlayerIDNotFound)
		{
			hostname = this._playerIDDictionary[playerID].DefaultHostname;
		}
		else if(this._playerIDDictionary[playerID].State == HostState.CouldNotResolve)
		{
			// Allows recall of playerIDs whose host could not be resolved.
			this._playerIDDictionary[playerID].State = HostState.Pending;
			this.GetHostnameFromCMDB(playerID);
			hostname = this._playerIDDictionary[playerID].Hostname;
		}
		else if(this._playerIDDictionary[playerID].State == HostState.OK || this._playerIDDictionary[playerID].State == HostState.Pending)
		{
			hostname = this._playerIDDictionary[playerID].Hostname;
		}

		return hostname;
	}

	/// <summary>
	/// Gets the host name from local resouce.
	/// </summary>
	/// <returns>The hostname from local resouce.</returns>
	/// <param name="playerID">Player I.</param>
	private string GetHostnameFromLocalResouce(string playerID)
	{
		string hostname = string.Empty;

		// NOTE: We are not logging errors for locally taken PlayerIDs

		// Does the host name correspond to an internal value?
		if(this._defaultPlayerIDDictionary.ContainsKey(playerID))
		{
			hostname = this._defaultPlayerIDDictionary[playerID];
		}
		return hostname;
	}

	/// <summary>
	/// Gets the hostname from CMDB via webservice.
	/// </summary>
	/// <param name="playerID">Player I.</param>
	private void GetHostnameFromCMDB(string playerID)
	{
		GetPlayerByPlayerID command = new  GetPlayerByPlayerID (playerID, this.GetHostnameFromCMDB_SuccessCallback, this.GetHostnameFromCMDB_ErrorCallback);
		command.Execute ();
	}

	/// <summary>
	/// Handles the get hostname from reference_Successcallback.
	/// </summary>
	/// <param name="playerID">Player I.</param>
	/// <param name="hostname">Hostname.</param>
	private void GetHostnameFromCMDB_SuccessCallback(string playerID, string hostname)
	{
		this._playerIDDictionary[playerID].Hostname = hostname;
		this._playerIDDictionary[playerID].State = HostState.OK;
	}

	/// <summary>
	/// Handles the get hostname from cmdb_error callback.
	/// </summary>
	/// <param name="playerID">Player I.</param>
	/// <param name="error">Error.</param>
	private void GetHostnameFromCMDB_ErrorCallback(string playerID, string error)
	{
		// This error is told apart only by its message text. The entry keeps its hostname and is
		// retried on the next lookup; any other error marks the ID as not found and is also
		// logged.
		if(error.Contains("Could not resolve host:"))
		{
			// Known exception, missing the ability to check for.
			this._playerIDDictionary[playerID].State = HostState.CouldNotResolve;
			ErrorLabel.Instance.Show(error);
		}
		else
		{
			// Clearing the dynamic value makes Hostname fall back to the cmdb.xml default, which
			// is empty for IDs not in the file.
			this._playerIDDictionary[playerID].Hostname = string.Empty;
			this._playerIDDictionary[playerID].State = HostState.PlayerIDNotFound;
			ErrorLabel.Instance.Show(error);
			Debug.LogError(error);
		}
	}

	/// <summary>
	/// Initializes the default player ID dictionary.
	/// </summary>
	/// <returns>The default player ID dictionary.</returns>
	private Dictionary<string, string> InitializeDefaultPlayerIDDictionary()
	{
		Dictionary<string, string> defaultPlayerIDDictionary;
		string filepath = Application.streamingAssetsPath + "/" + _cmdbXmlFilename;

		// The built-in list is used only when the file is missing. A file without a root element
		// gives an empty map, and the returned bool is not checked.
		if (FileHandler.CheckFileExists(filepath))
		{
			this.TryInitializeDefaultPlayerIDDatabaseFromCmdbXmlFile(filepath, out defaultPlayerIDDictionary);
		}
		else
		{
			this.TryInitializeDefaultPlayerIDDatabaseFromCodeFallback(out defaultPlayerIDDictionary);
		}

		return defaultPlayerIDDictionary;
	}

	/// <summary>
	/// Tries the initialize default player ID database from cmdb xml file.
	/// </summary>
	/// <returns><c>true</c>, if initialize default player I was initialized, <c>false</c> otherwise.</returns>
	/// <param name="filepath">Filepath.</param>
	/// <param name="defaultPlayerIDDictionary">Default player ID dictionary.</param>
	private bool TryInitializeDefaultPlayerIDDatabaseFromCmdbXmlFile(string filepath, out Dictionary<string, string> defaultPlayerIDDictionary)
	{
		bool hasBeenInitialized = false;
		defaultPlayerIDDictionary = new Dictionary<string, string>();

		// Get the XML file where the PlayerID contain is stored
		XmlDocument cmdbXml = new XmlDocument();
		// Load throws on malformed XML, and nothing here catches it, so the singleton is not
		// created.
		cmdbXml.Load(filepath);

		// Handle errors in loading the XML
		if(cmdbXml.DocumentElement != null)
		{
			hasBeenInitialized = true;
			// A child with no "id" or with empty text is skipped. For a duplicate id the last one
			// wins: two nodes with id "AU1" keep the second node's text.
			foreach (XmlNode node in cmdbXml.DocumentElement.ChildNodes)
			{
				if(node is XmlComment)
				{
					continue;
				}
					
				string playerID = string.Empty;
				// InnerText joins the text of all descendants, not only direct text.
				string hostname = node.InnerText;

				// Does the attribute "ID" exist?
				if(node.Attributes["id"] != null)
				{
					playerID = node.Attributes["id"].InnerText;
				}

				// Add to dictionary
				if(!string.IsNullOrEmpty(playerID) && !string.IsNullOrEmpty(hostname))
				{
					if(defaultPlayerIDDictionary.ContainsKey(playerID))
					{
						defaultPlayerIDDictionary[playerID] = hostname;
					}
					else
					{
						defaultPlayerIDDictionary.Add(playerID, hostname);
					}
				}
			}
		}

		return hasBeenInitialized;
	}

	/// <summary>
	/// Tries the initialize default player ID database from code fallback.
	/// </summary>
	/// <returns><c>true</c>, if initialize default player I was initialized from code, <c>false</c> otherwise.</returns>
	/// <param name="defaultPlayerIDDictionary">Default player ID dictionary.</param>
	private bool TryInitializeDefaultPlayerIDDatabaseFromCodeFallback(out Dictionary<string, string> defaultPlayerIDDictionary)
	{
		// Add throws on a repeated key, so each ID may appear only once in this list.
		bool hasBeenInitialized = true;

		// Code fallback for PlayerIDs. Insert new PlayerID->Host Name mappings here.
		defaultPlayerIDDictionary = new Dictionary<string, string>();

		// Add static values to dictionary
		defaultPlayerIDDictionary.Add("AU3", "clt02.example");
		defaultPlayerIDDictionary.Add("AS1", "clt03.example");
		defaultPlayerIDDictionary.Add("EM1", "clt04.example");
		defaultPlayerIDDictionary.Add("AS3", "clt05.example");
		defaultPlayerIDDictionary.Add("IN1", "clt06.example");
		defaultPlayerIDDictionary.Add("AU2", "clt08.example");
		defaultPlayerIDDictionary.Add("AU1", "clt10.example");
		defaultPlayerIDDictionary.Add("AS4", "clt12.example");
		defaultPlayerIDDictionary.Add("AS5", "clt14.example");
		defaultPlayerIDDictionary.Add("AS2", "clt15.example");
		defaultPlayerIDDictionary.Add("GA2", "clt16.example");
		defaultPlayerIDDictionary.Add("GA1", "clt20.example");
		defaultPlayerIDDictionary.Add("MF1", "clt22.example");
		defaultPlayerIDDictionary.Add("PW2", "clt34.example");
		defaultPlayerIDDictionary.Add("PW3", "clt36.example");
		defaultPlayerIDDictionary.Add("PW1", "clt37.example");
		defaultPlayerIDDictionary.Add("IS1", "fs02.example");

		return hasBeenInitialized;
	}
}
