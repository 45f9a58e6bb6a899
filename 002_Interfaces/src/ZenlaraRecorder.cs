/*
 * Keeps an in-memory list of recorded shows in step with a local SQLite recordings table and with
 * a remote service reached through PririVia signals. Requests go out through SEND_* calls, and
 * replies come back to the Callback_* handlers subscribed in the constructor. Those handlers
 * update ShowInfo entries, write the change back through one shared database command, and raise
 * RecordingsDirty. Most requests park a single one-shot callback that the matching reply handler
 * invokes and then clears. A coroutine started by the constructor polls once per interval for
 * device download commands and for missing screenshots, and both paths end in prepare-download
 * replies that two handlers share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;

/// <summary>
/// All state lives in three places: the recordings dictionary, the table behind the shared backend
/// command, and a set of flags that link each request to its reply handler.
/// </summary>
public class ZenlaraRecorder {

	/// <summary>
	/// Parameterless notification that a reply handler calls once and then nulls out. Callers read
	/// the outcome afterwards from retValue, RetMessage or DeleteSuccess.
	/// </summary>
	public delegate void CallbackMethod();

	
	/// <summary>
	/// Values are stored as plain ints in ShowInfo.dlStatus and in the dlStatus column, so
	/// renumbering them would misread rows already saved.
	/// </summary>
	public enum DownloadStatus
	{
		None=0,
		Started=1,
		CouldNotBeStarted=2,
		Running=3,
		Stopped=4,
		CouldNotBeStopped=5,
		Finished=6
	}
	
	/// <summary>
	/// Also kept as ints in ShowInfo.screenshotStatus, but never written to the table; each reload
	/// rebuilds it as None, or as InDB when image bytes exist.
	/// </summary>
	public enum ScreenshotStatus
	{
		None = 0,
		Requested = 1,
		Downloading = 2,
		InDB = 3,
		Downloaded = 4,
		NotAvailable = 5,
		Unknown = 6

	}
	
	/// <summary>
	/// One row of the recordings table plus session-only data. Speed, texture and dlServer are
	/// neither read from nor written to the table by this class.
	/// </summary>
	public class ShowInfo
	{
		public int showid;
		public string recshowid;
		public int channelid;
		public DateTime startdate;
		public DateTime enddate;
		public string title;
		public string subtitle;
		public string content;
		public int leadTime;
		public int trailTime;
		
		/// <summary>
		/// Holds a DownloadStatus value and is persisted through UpdateDownloadStatusInDatabase.
		/// </summary>
		public int dlStatus;
		public int screenshotStatus; // 0 = none, 1 = requested, 2 = downloading, 3 = in DB, 4 = downloaded, 5 = not available, 6 = error/unknown
		/// <summary>
		/// 1 while the server still holds the recording; 0 after a successful delete that left a
		/// local download in place.
		/// </summary>
		public int existsOnServer;
		/// <summary>
		/// Download progress as the integer percent from the last packet; ResetRecordDownloadStatus
		/// sets it back to 0.
		/// </summary>
		public int position;
		public string speed;
		public byte[] screenshot;
		
		public Texture2D texture;
		/// <summary>
		/// Server object from the last successful manual prepare for this recording.
		/// SendStopDownload uses it, and GetAllRecordings carries it over by recshowid.
		/// </summary>
		public PririVia.DownloaderServer dlServer;
	}
	
	/// <summary>
	/// Positive only between a SendRecordShow call with a positive index and the next record-show
	/// reply, which then sends the device command.
	/// </summary>
	int _instantDlIndex = 0;
	bool _bReceievingShowData = false;
	/// <summary>
	/// Makes the first GetShowData call reload the table before it asks for show data.
	/// </summary>
	bool _bFirstQuery = true;
	/// <summary>
	/// Raised by changes to the list and cleared only from outside, through the setter.
	/// </summary>
	bool _recordingsDirty = true;
	public bool RecordingsDirty
	{
		get {return _recordingsDirty;}
		set {_recordingsDirty = value;}
}
	
	Dictionary<string,ShowInfo> _recordings;
	/// <summary>
	/// Device-command payload built by SendRecordShow. The record-show reply adds recshowid to it
	/// and then drops it.
	/// </summary>
	SortedList _newDeviceCommandInfo;
	/// <summary>
	/// Last server object created by either prepare handler. The screenshot handler overwrites it,
	/// which is why the per-recording server is kept in ShowInfo.dlServer.
	/// </summary>
	PririVia.DownloaderServer dlServer;
	
	/// <summary>
	/// Seconds between polling passes of CheckDownloadsCoroutine.
	/// </summary>
	float _checkForInstantDownloadsIntervall = 60.0f;
	
	/// <summary>
	/// Handlers are subscribed before any request goes out. Two handlers listen to the one
	/// prepare-download signal, the download handler first, and a multicast delegate runs them in
	/// that order for each reply. The table is then loaded, textures are built from stored
	/// screenshots, and polling starts.
	/// </summary>
	public ZenlaraRecorder()
	{
		// initial values
		_requestedDeviceDownloadsList = false;
		_gotDeviceDownloadsList = false;
		_checkForInstantDownloads = true;
		
		_recordings = new Dictionary<string, ShowInfo>();
		
		// signals
		PririVia._SIGNALS.Instance.RECEIVED_RECORD_SHOW_SIGNAL += Callback_RECEIVED_RECORD_SHOW_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_SHOW_DATA_LIST += Callback_RECEIVED_SHOW_DATA_LIST;
		PririVia._SIGNALS.Instance.RECEIVED_GET_SHOW_DATA_SIGNAL += Callback_RECEIVED_GET_SHOW_DATA_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_PREPARE_DOWNLOAD_SIGNAL += CallbackDownload_RECEIVED_PREPARE_DOWNLOAD_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_PREPARE_DOWNLOAD_SIGNAL += CallbackScreenshot_RECEIVED_PREPARE_DOWNLOAD_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_START_DOWNLOAD_SIGNAL += Callback_RECEIVED_START_DOWNLOAD_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_DOWNLOAD_PACKET_SIGNAL += Callback_RECEIVED_DOWNLOAD_PACKET_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_STOP_DOWNLOAD_SIGNAL += Callback_RECEIVED_STOP_DOWNLOAD_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_DOWNLOAD_FINISHED_SIGNAL += Callback_RECEIVED_DOWNLOAD_FINISHED_SIGNAL;
		PririVia._SIGNALS.Instance.RECEIVED_SCREENSHOT_SIGNAL += Callback_RECEIVED_SCREENSHOT_SIGNAL;
		
		PririVia._SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL += Callback_RECEIVED_DELETE_RECORDING_SIGNAL;
		
		PririVia._SIGNALS.Instance.RECEIVED_GET_DEVICE_COMMANDS_SIGNAL += Callback_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL;
		
		
		
		GetAllRecordings();
		UpdateTextures();
		
		InitiateDownloadsCheck();
	}
	
	/// <summary>
	/// One-shot callbacks, each holding a single pending caller. A second request made before the
	/// reply replaces the first caller's callback.
	/// </summary>
	CallbackMethod _callbackSendRecordShow;
	CallbackMethod _prepareDownloadCommandCallback;
	CallbackMethod _deleteRecordingCallback;
	CallbackMethod _stopDownload;
	
	/// <summary>
	/// Result of the last record-show reply or manual prepare reply, read by callbacks.
	/// </summary>
	bool _retValue=false;
	public bool retValue
	{
		get { return _retValue;}
	}

	/// <summary>
	/// Every value is sent as a string in a SortedList keyed by field name. With a positive
	/// indexVariable, hostId is parked in _newDeviceCommandInfo so the reply can send a device
	/// command that carries the new recshowid. Example: index 3 and host H, then a reply with
	/// recshowid R9, sends {hostId: H, recshowid: R9}. With an index of 0 or less, no device
	/// command follows.
	/// </summary>
	public void SendRecordShow(int indexVariable,
	                           string showId,
	                           string channelId,
	                           string startdate,
	                           string enddate,
	                           string title,
	                           string subtitle,
	                           string content,
	                           string leadtime,
	                           string trailtime,
	                           string recshowid,
	                           string hostId,
	                           CallbackMethod callbackMethod)
	{
		_callbackSendRecordShow = callbackMethod;
		
		SortedList pInfo = new SortedList();
		pInfo.Add("showId",showId);
		pInfo.Add("channelId",channelId);
		pInfo.Add("startdate",startdate);
		pInfo.Add("enddate",enddate);
		pInfo.Add("title",title);
		pInfo.Add("subtitle",subtitle);
		pInfo.Add("content",content);
		pInfo.Add("leadtime",leadtime);
		pInfo.Add("trailtime",trailtime);
		if (indexVariable > 0)
		{
			_newDeviceCommandInfo = new SortedList();
			_newDeviceCommandInfo.Add("hostId",hostId);
			_instantDlIndex = indexVariable;
		}
		else
		{
			Debug.Log("kein");
		}
		
		PririVia._SIGNALS.Instance.SEND_RECORD_SHOW(pInfo);
	}
	
	string _retMessage=string.Empty;
	public string RetMessage
	{
		get {return _retMessage;}
	}
	string _recshowid = string.Empty;
	string _showid = string.Empty;
	
	/// <summary>
	/// Stores the reply for the caller and fires its callback before the device command is sent. It
	/// then reloads the table and asks for the show data list, whose entries arrive in
	/// Callback_RECEIVED_GET_SHOW_DATA_SIGNAL.
	/// </summary>
	public void Callback_RECEIVED_RECORD_SHOW_SIGNAL(bool retValue, string retMessage, string recshowid, string showid)
	{
		_retValue = retValue;
		// Example: recshowid 17 with message ok gives "Code: 17 | ok".
		_retMessage = "Code: " + recshowid + " | " + retMessage;
		_recshowid = recshowid;
		_showid = showid;

		if (_callbackSendRecordShow!=null)
		{
			_callbackSendRecordShow();
			_callbackSendRecordShow=null;
		}
		// _newDeviceCommandInfo and _instantDlIndex are reset once the device command is sent,
		// so later confirmations without a positive index send nothing.
		if (_newDeviceCommandInfo!=null)
		{
			_newDeviceCommandInfo.Add("recshowid",recshowid);
		}
		if (_instantDlIndex>0)
		{
			PririVia._SIGNALS.Instance.SEND_NEW_DEVICE_COMMAND(_newDeviceCommandInfo);
			_instantDlIndex = 0;
		}
		_newDeviceCommandInfo = null;
		
		GetAllRecordings();
		GetShowData ();
	}
	
	/// <summary>
	/// Each entry of the reply arrives as its own signal. The first call reloads the table so the
	/// dictionary matches it before those entries are inserted.
	/// </summary>
	public void GetShowData()
	{
		if (_bFirstQuery)
		{
			 GetAllRecordings();
			 _bFirstQuery = false;
		}
		PririVia._SIGNALS.Instance.GET_SHOW_DATA();
	}

	public void Callback_RECEIVED_SHOW_DATA_LIST(bool next)
	{
		_bReceievingShowData = next;
	}
	/// <summary>
	/// Inserts one show from the server into the table and, when a row was written, into the
	/// dictionary. An error description is only logged, and processing continues. Both dates must
	/// parse as DateTime and the numeric fields as Int32, or the handler throws.
	/// </summary>
	public void Callback_RECEIVED_GET_SHOW_DATA_SIGNAL(string channelid,
	                                                   string startdate,
	                                                   string enddate,
	                                                   string title,
	                                                   string subtitle,
	                                                   string content,
	                                                   string customernumber,
	                                                   string errordescription,
	                                                   string leadtime,
	                                                   string trailtime,
	                                                   string showid,
	                                                   string recshowid)
	{
		if (errordescription.Length > 0)
		{
			Debug.Log("ZenlaraRecorder: An error occurred in  Callback_RECEIVED_GET_SHOW_DATA_SIGNAL: " + errordescription);
		}

		// The table and the ShowInfo both take the parsed _startdate. ToString formats it with the
		// current culture, and GetAllRecordings parses it back the same way.
		DateTime _startdate = DateTime.Parse(startdate);
		double diff=_startdate.Subtract(DateTime.Now).TotalSeconds;
		if (diff < 0)
		{
			startdate = DateTime.Now.ToString();
		}
		
		// LockStamp is refreshed before table access, as the other database methods here do.
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;

		// write to database
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "INSERT OR IGNORE INTO recordings(showId, recshowid, channelId, startdate, enddate, title, subtitle, content, leadtime, trailtime, existsOnServer) VALUES(" +
			"@showId, @recshowid, @channelId, @startdate, @enddate, @title, @subtitle, @content, @leadtime, @trailtime, '1')";
		// existsOnServer is fixed at '1' because the row comes from the server. INSERT OR IGNORE
		// makes SQLite skip a row that breaks a constraint and report zero changes instead of
		// failing.
		AddDbParameter("@showId", showid);
		AddDbParameter("@recshowid", recshowid);
		AddDbParameter("@channelId", channelid);
		AddDbParameter("@startdate", _startdate.ToString());
		AddDbParameter("@enddate", enddate);
		AddDbParameter("@title", title);
		AddDbParameter("@subtitle", subtitle);
		AddDbParameter("@content", content);
		AddDbParameter("@leadtime", leadtime);
		AddDbParameter("@trailtime", trailtime);

		// Stays 0 when the statement throws or when SQLite ignores the row, and both cases take
		// the else branch below.
		int ret=0;
		try
		{
			ret = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("ZenlaraRecorder SQL fail, error: "+e.Message);
		}
		// Parameters are cleared even after a failure, so the next statement on the shared command
		// starts without them.
		ClearDbParameters();
		
		if (ret>=1)
		{
			ShowInfo si = new ShowInfo();
			si.recshowid = recshowid;
			si.channelid = Convert.ToInt32(channelid);
			si.startdate = _startdate ;
			si.enddate = DateTime.Parse(enddate);
			si.title = title;
			si.subtitle = subtitle;
			si.content = content;
			si.showid = Convert.ToInt32(showid);
			si.trailTime = Convert.ToInt32(trailtime);
			si.leadTime = Convert.ToInt32(leadtime);
			si.existsOnServer = 1;
			// Dictionary.Add throws if recshowid is already a key.
			_recordings.Add(recshowid, si);

			RecordingsDirty = true;
		}
		else
		{
			Debug.Log("ZenlaraRecorder Callback_RECEIVED_GET_SHOW_DATA_SIGNAL: INSERT of record failed");
		}
	}

	/// <summary>
	/// Columns are read by position, in this order: showId, recshowid, channelId, startdate,
	/// enddate, title, subtitle, content, leadtime, trailtime, dlStatus, existsOnServer, position.
	/// </summary>
	private void GetAllRecordings()
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		// Rebuilds the dictionary from the table, so any in-memory state not written back is lost,
		// including speed and textures. Download servers are carried over by recshowid.
		Dictionary<string,ShowInfo> previousRecordings = new Dictionary<string,ShowInfo>(_recordings);
		_recordings.Clear();

		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT * FROM recordings";
		using (IDataReader reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
		while( reader.Read() )
		{
			ShowInfo si = new ShowInfo();
			si.recshowid = reader.GetString(1);

			// When rows share a recshowid, the first one read wins.
			if (_recordings.ContainsKey(si.recshowid)==true)
			{
				continue;
			}
			
			si.showid = reader.GetInt32(0);
			si.channelid = reader.GetInt32(2);
			si.startdate = DateTime.Parse(reader.GetString(3));
			si.enddate = DateTime.Parse(reader.GetString(4));
			si.title = reader.GetString(5);
			si.subtitle = reader.GetString(6);
			si.content = reader.GetString(7);
			si.leadTime = reader.GetInt32(8);
			si.trailTime = reader.GetInt32(9);
			
			si.dlStatus = reader.GetInt32(10);
			si.existsOnServer = reader.GetInt16(11);
			si.position = reader.GetInt32(12);
			si.speed = string.Empty;
			if (previousRecordings.ContainsKey(si.recshowid))
				si.dlServer = previousRecordings[si.recshowid].dlServer;
			// Status is reset here and raised to InDB in the second pass, only for rows with
			// stored image bytes.
			si.screenshotStatus = (int)ScreenshotStatus.None;
			
			_recordings.Add(si.recshowid, si);
		}
		
		
		// Second pass: one image query per recording. It runs after the first reader is disposed,
		// because both use the same command.
		foreach(KeyValuePair<string,ShowInfo> n in _recordings)
		{
			ShowInfo showInfo = n.Value;
			string scrShowId = showInfo.recshowid;
			
			ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT image FROM recordings WHERE recshowid=@recshowid";
			AddDbParameter("@recshowid", scrShowId);
			using (IDataReader reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
			while( reader.Read() )
			{
				showInfo.screenshot = (byte[])reader.GetValue(0) ;
			}
			ClearDbParameters();
			
			if (showInfo.screenshot != null)
				showInfo.screenshotStatus = (int)ScreenshotStatus.InDB;
			
		}
			
		RecordingsDirty = true;
	}
	
	/// <summary>
	/// Empties the dictionary and drops the whole table instead of deleting rows, so queries in
	/// this class fail until a recordings table exists again.
	/// </summary>
	public void ClearAllRecordings()
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		_recordings.Clear();

		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "DROP TABLE recordings";
		ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();

		RecordingsDirty = true;

	}
	
	/// <summary>
	/// Returns the live dictionary, not a copy, so changes made by the caller affect this recorder.
	/// </summary>
	public Dictionary<string, ShowInfo> GetRecordings()
	{
		return _recordings;
	}
	
	public int GetNumberOfRecords()
	{
		return _recordings.Count;
	}
	
	/// <summary>
	/// True for any index below the count.
	/// </summary>
	public bool IsIndexValid(int index)
	{
		if (index < _recordings.Count)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// These accessors index the dictionary directly and throw KeyNotFoundException for an unknown
	/// id.
	/// </summary>
	public int GetRecordDownloadStatus(string recShowId)
	{
		return _recordings[recShowId].dlStatus;
	}
	
	public void SetRecordDownloadStatus(string recShowId, int status)
	{
		_recordings[recShowId].dlStatus = status;
	}
	
	/// <summary>
	/// Also zeroes position. Neither field is written to the table here.
	/// </summary>
	public void ResetRecordDownloadStatus(string recShowId)
	{
		_recordings[recShowId].dlStatus = (int)DownloadStatus.None;
		_recordings[recShowId].position = 0;
	}
	
	public int ExistsOnServer(string recShowId)
	{
		return _recordings[recShowId].existsOnServer;
	}
	
	/// <summary>
	/// The index follows the dictionary's enumeration order, which is not sorted by date or title.
	/// ElementAt walks the values, so each call is linear in the count.
	/// </summary>
	public ShowInfo GetRecordByIndex( int index )
	{
		return _recordings.Values.ElementAt<ShowInfo>(index);
	}

	/// <summary>
	/// Manual downloads are tracked per id, and only prepare replies for these ids start a real
	/// download.
	/// </summary>
	bool _manualDownloadInitiated = false;
	HashSet<string> _manualDownloadRecShowIDs = new HashSet<string>();
	/// <summary>
	/// The callback is stored after the request is sent and replaces any callback still pending.
	/// </summary>
	public void SendPrepareDownload( string recShowId, CallbackMethod callbackMethod )
	{
		_manualDownloadInitiated = true;
		_manualDownloadRecShowIDs.Add(recShowId);

		PririVia._SIGNALS.Instance.SEND_PREPARE_DOWNLOAD(recShowId);
		_prepareDownloadCommandCallback = callbackMethod;
	}
	
	/// <summary>
	/// Clears every pending manual id, not only recShowId, and then tells the stored server to
	/// stop. The callback runs at once instead of on the stop reply, which arrives later in
	/// Callback_RECEIVED_STOP_DOWNLOAD_SIGNAL.
	/// </summary>
	public void SendStopDownload( string recShowId, CallbackMethod callbackMethod)
	{
		_manualDownloadInitiated = false;
		_manualDownloadRecShowIDs.Clear();

		// Throws if the recording is unknown. dlServer is null when no prepare succeeded in this
		// session.
		dlServer = _recordings[recShowId].dlServer;
		dlServer.sendStopDownload();
		_stopDownload = callbackMethod;
		if (_stopDownload!=null)
		{
			_stopDownload();
			_stopDownload=null;
		}
	}

	/// <summary>
	/// For ids requested through SendPrepareDownload, a success builds a server from the reply
	/// data, starts the transfer and keeps the server on the recording. Replies for other ids only
	/// fire the pending callback, so the first prepare reply of any kind consumes it.
	/// </summary>
	public void CallbackDownload_RECEIVED_PREPARE_DOWNLOAD_SIGNAL(bool success, string recshowid, string message, SortedList dlServerData)
	{
		if (_manualDownloadInitiated && _manualDownloadRecShowIDs.Contains(recshowid))// not the full recordList download loop, but manual download
		{
			if (success)
			{
				dlServer = new PririVia.DownloaderServer();
				dlServer.init(dlServerData);
				dlServer.sendStartDownload();
	
				_recordings[recshowid].dlServer = dlServer;
			}
			else
			{
				Debug.Log("Download failed: " + message);
			}
			// Set only for manual ids, so retValue may still hold an older result when the
			// callback fires for another reply.
			_retValue = success;
		}

		if (_prepareDownloadCommandCallback!=null)
		{
			_prepareDownloadCommandCallback();
			_prepareDownloadCommandCallback=null;
		}
	}
	
	/// <summary>
	/// Runs for every prepare reply, manual or not. A success requests the screenshot through a
	/// fresh server object, so a manual download also fetches its screenshot. Failure messages
	/// other than the two matched below leave the status unchanged, so it can stay Requested.
	/// </summary>
	public void CallbackScreenshot_RECEIVED_PREPARE_DOWNLOAD_SIGNAL(bool success, string recshowid, string message, SortedList dlServerData)
	{
		if (success)
		{
			dlServer = new PririVia.DownloaderServer();
			dlServer.init(dlServerData);
			dlServer.sendGetScreenshot();
			
			_recordings[recshowid].screenshotStatus = (int) ScreenshotStatus.Downloading;
		}
		else if (message == "Error: filename does not exist yet")
		{
			_recordings[recshowid].screenshotStatus = (int)ScreenshotStatus.NotAvailable;
			Debug.LogError("ScreenshotDownload failed for RecShowId: " + recshowid + ". Error: " + message);
			
		}
		else if (message == "Error: another download preparation is ongoing, please come back later")
		{
			_recordings[recshowid].screenshotStatus = (int)ScreenshotStatus.None;
		}
		
		// Runs after the download handler for the same reply. Removing the id here ends a manual
		// request once its prepare step has succeeded, so a later reply for the same id is not
		// taken as a manual download again; the flag stays set while other ids are pending.
		if (success && _manualDownloadInitiated && _manualDownloadRecShowIDs.Remove(recshowid))
		{
			_manualDownloadInitiated = _manualDownloadRecShowIDs.Count > 0;
		}
		
		if (_prepareDownloadCommandCallback!=null)
		{
			_prepareDownloadCommandCallback();
			_prepareDownloadCommandCallback=null;
		}
	}
	
	public void UpdateWrongDownloadStatus()
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		foreach(KeyValuePair<string,ShowInfo> n in _recordings)
		{
			ShowInfo showInfo = n.Value;
			string scrShowId = showInfo.recshowid;
			
			// Downloads recorded as running are marked stopped, because they cannot still be active
			// after a restart.
			if (showInfo.dlStatus == (int)DownloadStatus.Running)
			{
				_recordings[scrShowId].dlStatus = (int)DownloadStatus.Stopped;
				// The new status is written into the SQL as a quoted number, and only recshowid
				// goes through a parameter.
				ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "UPDATE recordings SET dlStatus='"+_recordings[scrShowId].dlStatus+"' WHERE recshowid=@recshowid";
				AddDbParameter("@recshowid", scrShowId);
				try{
					ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
				}catch (Exception e)
				{
					Debug.Log("recordings UPDATE failed with message: " + e.Message );
				}
				ClearDbParameters();
			}
		}
	}
	
	public string GetStreamURL( string recShowId)
	{
		string url = PririVia.DownloaderServer.GetStreamURL(recShowId);
		url = url.Replace("file://", string.Empty);
		Debug.Log("Stream URL: " + url);
		return url;
	}
	
	/// <summary>
	/// The callback fires in Callback_RECEIVED_DELETE_RECORDING_SIGNAL after the table has been
	/// updated, so DeleteSuccess can be read at that point.
	/// </summary>
	public void SendDeleteSignal(string recShowId, CallbackMethod callback)
	{
		_deleteRecordingCallback = callback;
		
		Debug.Log("ZenlaraRecorder SendDeleteSignal, recshowid " + recShowId);
		PririVia._SIGNALS.Instance.SEND_DELETE_RECORDING(recShowId);
	}
	
	
	
	bool _deleteSuccess=false;
	public bool DeleteSuccess{
		get { return _deleteSuccess;}
	}
	/// <summary>
	/// On success, a recording that was never downloaded (dlStatus None) is removed from both the
	/// table and the dictionary. Any other status keeps the row with existsOnServer 0, so the local
	/// copy stays listed. recshowid must be a dictionary key, or the handler throws before the
	/// callback runs.
	/// </summary>
	public void Callback_RECEIVED_DELETE_RECORDING_SIGNAL(bool success, string recshowid, string message)
	{
		Debug.Log("ZenlaraRecorder Received_Delete_Recording, success " + success + ", id: " + recshowid);

		_deleteSuccess = success;
		
		if (success==true)
		{
			ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
			Debug.Log("ZenlaraRecorder Callback_delete_recording successful");
			ShowInfo showInfo = _recordings[recshowid];
			showInfo.existsOnServer = 0;
			
			//hier: wenn nicht lokal existiert -> entferne aus datenbank / array, ansonsten setze existsOnServer(recshowid,'0');
			if (showInfo.dlStatus == (int) DownloadStatus.None)
			{
				// Each branch only chooses the statement text. The recshowid parameter and the
				// execution below serve both branches.
				ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "DELETE FROM recordings WHERE recshowid=@recshowid";
				_recordings.Remove(recshowid);
				
				RecordingsDirty = true;
			}
			else
			{
				ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "UPDATE recordings SET existsOnServer='0' WHERE recshowid=@recshowid";
			}
			AddDbParameter("@recshowid", recshowid);
			try{
				ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
			}catch (Exception e)
			{
				Debug.Log("recordings UPDATE failed with message: " + e.Message );
			}
			ClearDbParameters();
		}
		else
		{
			Debug.Log("ZenlaraRecorder Callback_delete_recording no success: " + message);
		}
		
		if (_deleteRecordingCallback!=null)
		{
			_deleteRecordingCallback();
			_deleteRecordingCallback=null;
		}
	}
	
	/// <summary>
	/// Status and position are written in two separate updates. Position does not change here, so
	/// its write stores the current value.
	/// </summary>
	public void Callback_RECEIVED_START_DOWNLOAD_SIGNAL(bool success,
	                                                    string message,
	                                                    string recshowid)
	{
		Debug.Log("receivedStartDownloadSignal" + recshowid);

		ShowInfo showInfo = _recordings[recshowid];

		if (success)
		{
			Debug.Log("START DOWNLOAD SUCCESS! recshowid: " + recshowid + " message: " + message);
			showInfo.dlStatus = (int)DownloadStatus.Started;
		}
		else
		{
			Debug.Log("START DOWNLOAD NO SUCCESS:" + message);
			showInfo.dlStatus = (int)DownloadStatus.CouldNotBeStarted;
		}
		
		UpdateDownloadStatusInDatabase( recshowid );
		UpdateDownloadPositionInDatabase( recshowid );
		
		RecordingsDirty = true;
	}
	/// <summary>
	/// percent must be integer text; Int32.Parse throws on a value such as 12.5 before any field
	/// changes. Every packet sets Running, the status that UpdateWrongDownloadStatus later looks
	/// for.
	/// </summary>
	public void Callback_RECEIVED_DOWNLOAD_PACKET_SIGNAL(string recshowid, string percent, string rate)
	{
		Debug.Log("receivedDownloadPacket rate: " + rate + " | percent: " + percent);
		
		_recordings[recshowid].position = Int32.Parse(percent);
		_recordings[recshowid].speed = rate ;
		_recordings[recshowid].dlStatus = (int)DownloadStatus.Running;
		
		UpdateDownloadStatusInDatabase( recshowid );
		UpdateDownloadPositionInDatabase( recshowid );
		
		RecordingsDirty = true;
	}
	
	/// <summary>
	/// Marks the download Finished. The position write stores whatever percent the last packet
	/// gave.
	/// </summary>
	public void Callback_RECEIVED_DOWNLOAD_FINISHED_SIGNAL(string recshowid)
	{
		ShowInfo showInfo = _recordings[recshowid];
		showInfo.dlStatus = (int)DownloadStatus.Finished;
		
		UpdateDownloadStatusInDatabase( recshowid );
		UpdateDownloadPositionInDatabase( recshowid );
	}
	
	/// <summary>
	/// A failed stop whose message says nothing was running keeps the current status; any other
	/// failure marks CouldNotBeStopped. In every case the status is written back.
	/// </summary>
	public void Callback_RECEIVED_STOP_DOWNLOAD_SIGNAL(bool success, string message, string recshowid)
	{
		Debug.Log("receivedStopDownloadSignal");

		ShowInfo showInfo = _recordings[recshowid];
		if(success)
		{
			Debug.Log("STOP DOWNLOAD SUCCESS! recshowid: " + recshowid + " message: " + message);
			showInfo.dlStatus = (int)DownloadStatus.Stopped;
		}
		else
		{
			Debug.Log("STOP DOWNLOAD NO SUCCESS:" + message);
			if (message != "no download found that could be stopped")
			{
				showInfo.dlStatus = (int)DownloadStatus.CouldNotBeStopped;
			}
		}
		
		UpdateDownloadStatusInDatabase( recshowid );
		UpdateDownloadPositionInDatabase( recshowid );
		
		RecordingsDirty = true;
	}
	
	/// <summary>
	/// Handshake flags for the polling loop. Requested is true while a device-command request
	/// awaits its reply; got is true from that reply until CheckInstantDownloadsList consumes the
	/// list.
	/// </summary>
	bool _requestedDeviceDownloadsList = false;
	bool _gotDeviceDownloadsList=false;
	SortedList _DeviceDownloadsList;
	/// <summary>
	/// The received list replaces any earlier list not yet consumed.
	/// </summary>
	public void Callback_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL(SortedList deviceDownloadsList)
	{
		_requestedDeviceDownloadsList = false;
		_DeviceDownloadsList = deviceDownloadsList;
		_gotDeviceDownloadsList = true;
		
	}
	
	/// <summary>
	/// Position is concatenated into the SQL as a number, while recshowid is bound as a parameter;
	/// parameters are cleared afterwards.
	/// </summary>
	public void UpdateDownloadPositionInDatabase(string recShowId)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "UPDATE recordings SET position='"+_recordings[recShowId].position+"' WHERE recshowid=@recshowid";
		AddDbParameter("@recshowid", recShowId);
		try{
			ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
		}catch (Exception e)
		{
			Debug.Log("Updating recordings Downloadposition failed with message: " + e.Message );
		}
		ClearDbParameters();
	}
	
	public void UpdateDownloadStatusInDatabase(string recshowid)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "UPDATE recordings SET dlStatus='"+_recordings[recshowid].dlStatus+"' WHERE recshowid=@recshowid";
		AddDbParameter("@recshowid", recshowid);
		try{
			ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
		}catch (Exception e)
		{
			Debug.Log("Updating recordings Downloadstatus failed with message: " + e.Message );
		}
		ClearDbParameters();
	}
	
	/// <summary>
	/// All statements share one backend command, so parameters persist between statements until
	/// they are cleared. Removing an existing name first lets the same name be set twice without
	/// duplicates, and each caller clears the list after executing.
	/// </summary>
	void AddDbParameter(string name, object value)
	{
		IDbCommand command = ZenlaraBackend.getInstance.Storage.iDbCommand;
		if (command.Parameters.Contains(name))
			command.Parameters.RemoveAt(name);
		IDbDataParameter param = command.CreateParameter();
		param.ParameterName = name;
		param.Value = value;
		command.Parameters.Add(param);
	}
	
	void ClearDbParameters()
	{
		ZenlaraBackend.getInstance.Storage.iDbCommand.Parameters.Clear();
	}
	
	/// <summary>
	/// Linear scan that matches the server show id, not the recording id, and returns true on the
	/// first match.
	/// </summary>
	public bool IsShowInRecordlist(int showId)
	{
		bool exists = false;
		foreach(KeyValuePair<string,ShowInfo> n in _recordings)
		{
			ShowInfo showInfo = n.Value;
			if (showInfo.showid == showId)
			{
				exists = true;
				break;
			}
		}
		return exists;
		
	}
	
	/// <summary>
	/// Only successful replies are handled. The status ends as Downloaded even if the database
	/// write throws, so the bytes still get a texture on the next UpdateTextures pass. This
	/// overrides the InDB set by UpdateScreenshotInDatabase, and both count as ready.
	/// </summary>
	public void Callback_RECEIVED_SCREENSHOT_SIGNAL(bool success, string message, string recshowid, byte[] screenshot, string error)
	{
		if(success)
		{
			ShowInfo showInfo = _recordings[recshowid];
			showInfo.screenshot = screenshot;

			try{
				UpdateScreenshotInDatabase( recshowid );
			} catch (Exception e)
			{
				Debug.Log("couldn't store screenshot in database. message: " + e.Message);
			}

			showInfo.screenshotStatus = (int)ScreenshotStatus.Downloaded;
		}
	}
	
	public void UpdateScreenshotInDatabase(string recshowid)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp=DateTime.Now;
		ShowInfo showInfo = _recordings[recshowid];
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "UPDATE recordings SET image=@image WHERE recshowid=@recshowid";
		AddDbParameter("@recshowid", recshowid);

		Mono.Data.SqliteClient.SqliteParameter sqlParam = new Mono.Data.SqliteClient.SqliteParameter("@image",DbType.Binary,showInfo.screenshot.Length);
		sqlParam.Value = showInfo.screenshot;
		
		try{
			ZenlaraBackend.getInstance.Storage.iDbCommand.Parameters.Add(sqlParam);
		}catch (Exception e)
		{
			Debug.Log("Updating recordings 'Image' failed with message: " + e.Message );
		}
		
		try{
			ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
		}catch (Exception e)
		{
			Debug.Log("Updating recordings 'Image' failed with message: " + e.Message );
			ZenlaraBackend.getInstance.Storage.iDbCommand.Parameters.RemoveAt("@image");
		}
		
		ZenlaraBackend.getInstance.Storage.iDbCommand.Parameters.RemoveAt("@image");
		ClearDbParameters();
		
		
		_recordingsDirty = true;
		showInfo.screenshotStatus = (int)ScreenshotStatus.InDB;

	}
	
	/// <summary>
	/// Builds a texture once per ShowInfo, and only when bytes exist. Texture2D(2,2) is a
	/// placeholder that LoadImage resizes to the decoded image. Because GetAllRecordings creates
	/// fresh ShowInfo objects, a reload needs another pass to rebuild the textures.
	/// </summary>
	public void UpdateTextures()
	{
		foreach(KeyValuePair<string,ShowInfo> n in _recordings)
		{
			ShowInfo showInfo = n.Value;
			
			if (showInfo.screenshotStatus == (int)ScreenshotStatus.InDB || showInfo.screenshotStatus == (int)ScreenshotStatus.Downloaded)
			{
				
				if (showInfo.texture == null && showInfo.screenshot !=null)
				{
					showInfo.texture = new Texture2D(2,2);
					showInfo.texture.LoadImage(showInfo.screenshot);
				}
			}
		}
	}

	/// <summary>
	/// Identifies this device by SystemInfo.deviceName. The reply arrives in
	/// Callback_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL.
	/// </summary>
	public void GetDeviceDownloadsList()
	{
		string hostID = SystemInfo.deviceName;
		PririVia._SIGNALS.Instance.SEND_GET_DEVICE_COMMANDS(hostID);
		
		_requestedDeviceDownloadsList = true;
	}
	
	/// <summary>
	/// Runs on the Coroutiner instance, because this class has no MonoBehaviour base and cannot
	/// start coroutines itself.
	/// </summary>
	public void InitiateDownloadsCheck()
	{
		Coroutiner.Instance.StartCoroutine(CheckDownloadsCoroutine());
	}
	
	bool _checkForInstantDownloads = true;
	public void InstantDownloadInitiated()
	{
		if (_retValue)
		{
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Waits first, so the first check comes one interval after construction. Passes are skipped
	/// while HighPerformance.active is true, and the loop never ends.
	/// </summary>
	IEnumerator CheckDownloadsCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(_checkForInstantDownloadsIntervall);
			if (HighPerformance.active == false)
			{
				CheckInstantDownloadsList();
				CheckForNewScreenshots();
			}
		}
	}
	
	/// <summary>
	/// Alternates across ticks. A tick with no list and no pending request asks for a list; the
	/// tick after the reply sends a prepare for each listed id and marks the list consumed. Example
	/// with the 60 s interval: request at 60 s, reply, prepares at 120 s, next request at 180 s.
	/// </summary>
	void CheckInstantDownloadsList()
	{
		if (_checkForInstantDownloads)
		{
			if (_gotDeviceDownloadsList)
			{
				if (_DeviceDownloadsList.Count>0)
				{
					for(int i=0;i<_DeviceDownloadsList.Count;i++)
					{
						// Ids are the list values, taken in key order by GetByIndex.
						string recShowID = _DeviceDownloadsList.GetByIndex(i).ToString();
						
						// Each id is added to the pending manual downloads.
						SendPrepareDownload(recShowID,this.InstantDownloadInitiated);
					}
					
				}
				else
				{
				}
				
				_gotDeviceDownloadsList = false;
				
			}
			else
			{
				
				if (_requestedDeviceDownloadsList)
				{
				}
				else
				{
					GetDeviceDownloadsList();
				}
			}
		}
	}
	
	int _screenshotDownloads = 0;
	/// <summary>
	/// Asks for a screenshot for each recording that has started by server time and has no bytes,
	/// and marks it Requested so later passes skip it until a prepare reply changes the status. The
	/// request goes out as a prepare-download signal, so its reply reaches both prepare handlers.
	/// </summary>
	void CheckForNewScreenshots()
	{
		if (_screenshotDownloads>0)
		{
		}
		else
		{
			foreach(KeyValuePair<string,ShowInfo> n in _recordings)
			{
				ShowInfo showInfo = n.Value;
				
				switch (showInfo.screenshotStatus)
				{
					case (int)ScreenshotStatus.None:
						// Server time, not the local clock, decides whether the show has begun.
						if (showInfo.startdate < ZenlaraBackend.getInstance.User.CurrentServerTime && showInfo.screenshot == null)
						{
							PririVia._SIGNALS.Instance.SEND_PREPARE_DOWNLOAD(showInfo.recshowid);
							showInfo.screenshotStatus = (int)ScreenshotStatus.Requested;
						}
						break;
					case (int)ScreenshotStatus.Requested:
						//... downloading initiated
						break;
					case (int)ScreenshotStatus.Downloaded:
						// screenshot downloaded		
						break;
					case (int)ScreenshotStatus.InDB:
						// screenshot already in database
						break;
					case (int)ScreenshotStatus.NotAvailable:
						Debug.LogWarning("screenshot not available: " + showInfo.recshowid + " " + showInfo.title);
						break;
			            case (int)ScreenshotStatus.Unknown:
					Debug.LogError("screenshot error unknown: " + showInfo.recshowid + " " + showInfo.title);
						break;
				}
				
			}
			
			// Turns screenshots that arrived since the last pass into textures.
			UpdateTextures();

		}
			
	}
}
