/*
 * Holds the app's local SQLite storage and the entry point that builds and wires the data models.
 * LocalStorage opens PririVia.db, creates a variable/value settings table if it is missing, and
 * offers read and upsert of settings and table checks through one shared command. ZenlaraInterface
 * is created lazily on first access to Instance. Its constructor first creates the storage, then
 * the models, which subscribe to signals, and then fires LOAD_SETTINGS so every model reads its
 * settings from that storage. OnApplicationQuit fires SAVE_SETTINGS with the same storage.
 */
using UnityEngine;
using System;

namespace PririVia {
	/// <summary>
	/// Holds one connection to PririVia.db under persistentDataPath and one shared command object,
	/// so every call overwrites CommandText and Parameters and calls must not interleave.
	/// </summary>
	public class LocalStorage {
		string datapath = "URI=file:"+Application.persistentDataPath+"/PririVia.db";
		
		System.Data.IDbConnection dbConnection;
		bool _dataBaseReady=false;
		bool _dataBaseCreated=false;
		
		public System.Data.IDbCommand iDbCommand;
			
		private static string TAG = "PririVia/LocalStorage"; 
		/// <summary>
		/// If opening or creating the table throws, the exception is only logged and _dataBaseReady
		/// stays false. If Open itself failed, iDbCommand stays unset.
		/// </summary>
		public LocalStorage() {
			dbConnection = new Mono.Data.SqliteClient.SqliteConnection(datapath);
			try {
				dbConnection.Open();
				iDbCommand = dbConnection.CreateCommand();
				if (!tableExists("HiptvSettings")) { //DB anlegen falls nicht vorhanden
					Debugging.RalvavioDebug.Log(TAG + " create table HiptvSettings");
					iDbCommand.CommandText = "CREATE TABLE HiptvSettings ( variable VARCHAR(256), value VARCHAR(256))";
					iDbCommand.ExecuteNonQuery();
					// True only when this run created the settings table, that is, on a new
					// database file.
					_dataBaseCreated = true;
				}
				_dataBaseReady = true;
			}
			catch(Exception) {
				Debugging.RalvavioDebug.Log(TAG  + " opening database failed!" );
			}
		}

		public System.Data.IDbConnection DBConnection {
			get { 
				return dbConnection; 
			}
		}

		public bool DataBaseReady() {
			return _dataBaseReady;
		}
		
		public bool DataBaseCreated() {
			return _dataBaseCreated;
		}
		
		public void dropTable() {
			iDbCommand.CommandText = "DROP TABLE HiptvSettings";
			iDbCommand.ExecuteNonQuery();
		}

		private void addParameter(string name, string value) {
			System.Data.IDbDataParameter parameter = iDbCommand.CreateParameter();
			parameter.ParameterName = name;
			// A null value is stored as an empty string.
			parameter.Value = value ?? string.Empty;
			iDbCommand.Parameters.Add(parameter);
		}
		
		public bool tableExists(string tableName) {
			iDbCommand.Parameters.Clear();
			iDbCommand.CommandText = "SELECT * FROM sqlite_master WHERE type = 'table' AND name = @tableName";
			addParameter("@tableName", tableName);
			// ExecuteScalar gives the first column of the first matching row, or null when the
			// name matches no table.
			return (iDbCommand.ExecuteScalar()!=null);
		}
		
		/// <summary>
		/// Returns string.Empty when the variable has no row. Callers such as EpgDataModel test for
		/// that to apply defaults. Only the first matching row is read.
		/// </summary>
		public string getSetting(string variable) {
			Debugging.RalvavioDebug.Log(TAG + " getSetting()");
			string setvalue=string.Empty;
			iDbCommand.Parameters.Clear();
			iDbCommand.CommandText = "SELECT value FROM HiptvSettings WHERE variable=@variable";
			addParameter("@variable", variable);
			System.Data.IDataReader settingReader = iDbCommand.ExecuteReader();
			if (settingReader.Read()) {
				setvalue = settingReader["value"].ToString();
			} 
			settingReader.Close();
			return setvalue;
		}
		
		public bool setSetting(string variable, string value) {
			Debugging.RalvavioDebug.Log(TAG + " setSetting()");
			iDbCommand.Parameters.Clear();
			iDbCommand.CommandText = "SELECT value FROM HiptvSettings where variable=@variable";
			addParameter("@variable", variable);
			System.Data.IDataReader settingReader = iDbCommand.ExecuteReader();
			bool settingExists = settingReader.Read();
			settingReader.Close();
			iDbCommand.Parameters.Clear();
			addParameter("@variable", variable);
			addParameter("@value", value);
			if (!settingExists) {
				iDbCommand.CommandText = "INSERT INTO HiptvSettings (variable, value) VALUES(@variable, @value)";
				iDbCommand.ExecuteNonQuery();
			}
			else {
				iDbCommand.CommandText = "UPDATE HiptvSettings SET value=@value WHERE variable=@variable";
				iDbCommand.ExecuteNonQuery();
			}
			_dataBaseReady = true;
			return true;
		}
	}
}



public class ZenlaraInterface {
	private static ZenlaraInterface _instance=null;
	

	public PririVia.LocalStorage localStorage;
	public PririVia.MsServerGroup msServerGroup;
	public PririVia.RegistrationFrameBusinessLogic registrationFrameBusinessLogic;
	public PririVia.ChannelDataModel channelDataModel;
	public PririVia.EpgDataModel epgDataModel;
	public PririVia.TariffOptionModel tariffOptionModel;
	public PririVia.TariffPacketModel tariffPacketModel;
	public PririVia.StatisticsDataModel statisticsDataModel;
	public PririVia.RecorderDataModel recorderDataModel;

	public static string OSVersion = string.Empty;

	private static bool s_isRunning=false;
	
	/// <summary>
	/// Models are constructed before LOAD_SETTINGS fires, so their handlers are already attached.
	/// This object subscribes last, so its handler runs after theirs.
	/// </summary>
	public ZenlaraInterface() {
		Debugging.RalvavioDebug.Log("Hello, world!");
		OSVersion = SystemInfo.operatingSystem;							
		Debugging.RalvavioDebug.Log("SystemInfo.operatingSystem: " + OSVersion);
		localStorage = new PririVia.LocalStorage();
		msServerGroup = new PririVia.MsServerGroup();
		registrationFrameBusinessLogic = new PririVia.RegistrationFrameBusinessLogic();
		channelDataModel = new PririVia.ChannelDataModel();
		epgDataModel = new PririVia.EpgDataModel();
		tariffOptionModel = new PririVia.TariffOptionModel();
		tariffPacketModel = new PririVia.TariffPacketModel();
		statisticsDataModel = new PririVia.StatisticsDataModel();
		recorderDataModel = new PririVia.RecorderDataModel();
		s_isRunning = true;
		PririVia._SIGNALS.Instance.LOAD_SETTINGS += this.loadSettings;
		// Invoked without a null check. The subscription on the line above guarantees at least one
		// handler.
		PririVia._SIGNALS.Instance.LOAD_SETTINGS(localStorage);

		Debugging.RalvavioDebug.Log("Version: " + System.Environment.Version);
		
	}
	
	/// <summary>
	/// Creates the interface, and with it the storage and all models, on the first access.
	/// </summary>
	public static ZenlaraInterface Instance {
		get
		{
			if(_instance == null) 
			{
				_instance = new ZenlaraInterface();
			}
			return _instance;
		}
	
	}
	
	public void loadSettings(PririVia.LocalStorage localStorage) {
		Debugging.RalvavioDebug.Log("Main: received event LOAD_SETTINGS()");
	}
	
	/// <summary>
	/// Fires LOAD_SETTINGS again with the same storage, so every subscribed model reloads its
	/// settings.
	/// </summary>
	public void LoadSettings() {
		PririVia._SIGNALS.Instance.LOAD_SETTINGS(localStorage);
	}

	public void OnApplicationQuit() {
		Debugging.RalvavioDebug.Log("Zenlarainterface Quitting");
		// SAVE_SETTINGS makes EpgDataModel clear isRunning, which stops a running writer loop
		// before its next show.
		if(PririVia._SIGNALS.Instance.SAVE_SETTINGS != null) {
			PririVia._SIGNALS.Instance.SAVE_SETTINGS(localStorage);
		}
	}
	
	public static bool IsRunning() {
		return s_isRunning;
	}
	
	public static string GetOSVersion() {
		return OSVersion;
	}
}
