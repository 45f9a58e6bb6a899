/*
 * Keeps a local SQLite copy of channels, per-location local channels, channel packages, location
 * update stamps and a 'Live-TV' favourites list in step with server data that arrives through
 * _SIGNALS events. The constructor only subscribes handlers. loadSettings must run first, because
 * it stores the LocalStorage whose single shared command object every other method reuses, creates
 * any missing tables and rebuilds the favourites. After IS_ONLINE asks for a location check,
 * locationCheckResult compares stored stamps with the server's and requests updates.
 * locationUpdateResult writes the received rows, rebuilds the favourites and raises
 * CHANNEL_UPDATE_READY. Boolean flags record which tables hold data, and DataBaseReady combines
 * four of them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Mono.Data.SqliteClient;
using Debugging;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

namespace PririVia 
  {
  /// <summary>
  /// Holds no rows itself; each statement sets CommandText, and where needed Parameters, on the one
  /// command object of the stored LocalStorage before running it.
  /// </summary>
  public class ChannelDataModel
    {
    private static string TAG = "PririVia/ChannelDataModel";
    private LocalStorage localStorage;
		/// <summary>
		/// True when localchannels had at least one row at the last favourites rebuild, or when the
		/// last location check reported a Live-TV location; saveSettings persists it and
		/// HAS_LIVE_TV broadcasts it.
		/// </summary>
		private bool hasLiveTvBool;

    /// <summary>
    /// Set when the channelpackages table already existed at load, or after receivedChannelPackages
    /// has written packages.
    /// </summary>
    private bool _dataBaseReady;
    private bool _hasLocalChannels;
    private bool _hasLocations;
    private bool _hasFavList;
    private bool _hasChannels;


    /// <summary>
    /// Only subscribes handlers; localStorage stays null until LOAD_SETTINGS delivers one, so
    /// loadSettings has to run before any handler that touches the database.
    /// </summary>
    public ChannelDataModel()
      {
      RalvavioDebug.Log(TAG+": ChannelDataModel()");

			_SIGNALS.Instance.LOAD_SETTINGS += loadSettings;
			_SIGNALS.Instance.SAVE_SETTINGS += saveSettings;
      _SIGNALS.Instance.LOCATION_CHECK_RESULT += locationCheckResult;
      _SIGNALS.Instance.LOCATION_UPDATE_RESULT += locationUpdateResult;
      _SIGNALS.Instance.IS_ONLINE += performSendLocationCheck;
      _SIGNALS.Instance.RECEIVED_CHANNEL_PACKAGES += receivedChannelPackages;
      }
    
    /// <summary>
    /// True only once locations, favourites, channels and channel packages are each known to hold
    /// data or to have existed at load; _hasLocalChannels plays no part in the check.
    /// </summary>
    public bool DataBaseReady()
      {
      if (_hasLocations && _dataBaseReady && _hasFavList && _hasChannels)
        {
        return true;
        }
      return false;
      }

    /// <summary>
    /// Appends a string-typed parameter to the shared command; callers clear Parameters first so
    /// that parameters from an earlier statement are not carried into this one.
    /// </summary>
    private void addParameter(string name, string value)
      {
      IDbDataParameter parameter = localStorage.iDbCommand.CreateParameter();
      parameter.ParameterName = name;
      parameter.DbType = DbType.String;
      parameter.Value = value;
      localStorage.iDbCommand.Parameters.Add(parameter);
      }

    /// <summary>
    /// IS_ONLINE handler: serverTime is only logged and version is not read; when online it asks
    /// the listeners of SEND_LOCATION_CHECK to run the check.
    /// </summary>
    public void performSendLocationCheck(bool isOnline, DateTime serverTime, string version)
      {
      RalvavioDebug.Log(TAG+": performSendLocationCheck()"+serverTime.ToString());

      if (isOnline && _SIGNALS.Instance.SEND_LOCATION_CHECK != null)
        {
   		  _SIGNALS.Instance.SEND_LOCATION_CHECK();
        }
      }

		/// <summary>
		/// Rebuilds the 'Live-TV' list from localchannels in three transactions: add missing
		/// channels at position 0, move those new rows to the end, then renumber kept rows from 1
		/// and delete rows whose channel is no longer local. Example: A=1, B=2, a new C=0 and B no
		/// longer local gives C=3 after step two, then A=1, C=2 and B deleted.
		/// </summary>
		public void upDateFavlists()
			{
			RalvavioDebug.Log(TAG+": upDateFavlists()");

			int favlistPosition = 0;
			// Reset first, so an empty localchannels table reports no Live-TV.
			hasLiveTvBool = false;
			// Ids are kept as strings so the Contains check in step three compares the same string
			// form that is added here.
			ArrayList localChannelIds = new ArrayList();

			//add all new into favlist

			localStorage.iDbCommand.CommandText = "BEGIN TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			localStorage.iDbCommand.CommandText = "SELECT channelid FROM localchannels";
			IDataReader reader = localStorage.iDbCommand.ExecuteReader();
			while(reader.Read())
				{
				hasLiveTvBool = true;

				Int16 tmpLocalchannelId = reader.GetInt16 (0);
				localChannelIds.Add(tmpLocalchannelId.ToString());
				// The NOT EXISTS guard lets a channel already in 'Live-TV' keep its row and
				// position; only channels not yet listed are inserted, with position 0.
				string insertString = "INSERT INTO favlists(channelid, favlistname, position) SELECT '" + tmpLocalchannelId.ToString ()+ "', 'Live-TV', '0' WHERE NOT EXISTS (SELECT 1 FROM favlists WHERE channelid = '" + tmpLocalchannelId.ToString ()+ "' AND favlistname = 'Live-TV')";
				localStorage.iDbCommand.CommandText = insertString;
				localStorage.iDbCommand.ExecuteNonQuery();
				// Set for every local channel read, even when all of them were already listed.
				_hasFavList = true;
				}

			localStorage.iDbCommand.CommandText = "END TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			//set position of new entries to end
			localStorage.iDbCommand.CommandText = "BEGIN TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			// The highest current position, or 0 for an empty list, is the point after which new
			// rows are appended.
			localStorage.iDbCommand.CommandText = "SELECT position FROM favlists WHERE favlistname = 'Live-TV' ORDER BY position DESC LIMIT 1";
			reader = localStorage.iDbCommand.ExecuteReader();
			favlistPosition = 0;
			if (reader.Read())
				{
				favlistPosition = reader.GetInt16(0);
				}

			// Position 0 marks rows added in step one, and ordering by channelid gives them a
			// stable order. Example: highest position 4 and new channels 12 and 7 puts 7 at 5 and
			// 12 at 6.
			localStorage.iDbCommand.CommandText = "SELECT channelid, position FROM favlists WHERE favlistname = 'Live-TV' AND position = '0' ORDER BY channelid";
			reader = localStorage.iDbCommand.ExecuteReader();
			while(reader.Read())
				{
				favlistPosition++;
				string updateString = "UPDATE favlists SET position ='"+favlistPosition.ToString()+"' WHERE favlistname = 'Live-TV' AND channelid = @channelid";
				// Cleared on every row because the command is reused for each statement and would
				// otherwise collect another @channelid.
				localStorage.iDbCommand.Parameters.Clear();
				addParameter("@channelid", reader.GetString(0));

				localStorage.iDbCommand.CommandText = updateString;
				localStorage.iDbCommand.ExecuteNonQuery();
				}

			localStorage.iDbCommand.CommandText = "END TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			//delete channels not available any more if any
			int position = 1;
			localStorage.iDbCommand.CommandText = "BEGIN TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			// Ordered by position, so renumbering keeps the list order while closing the gaps left
			// by deleted channels.
			localStorage.iDbCommand.CommandText = "SELECT channelid FROM favlists WHERE favlistname = 'Live-TV' ORDER BY position";
			reader = localStorage.iDbCommand.ExecuteReader();
			while(reader.Read())
				{
				Int16 channelId = reader.GetInt16(0);
				if (localChannelIds.Contains(channelId.ToString ()))
					{
					string updateString = "UPDATE favlists SET position ='"+position.ToString()+"' WHERE favlistname = 'Live-TV' AND channelid = '" + channelId.ToString() + "'";

					localStorage.iDbCommand.CommandText = updateString;
					localStorage.iDbCommand.ExecuteNonQuery();
					position++;

					}
				else
					{
					string deleteString = "DELETE FROM favlists WHERE favlistname = 'Live-TV' AND channelid = '" + channelId.ToString() + "'";

					localStorage.iDbCommand.CommandText = deleteString;
					localStorage.iDbCommand.ExecuteNonQuery();

					}
				}

			localStorage.iDbCommand.CommandText = "END TRANSACTION";
			localStorage.iDbCommand.ExecuteNonQuery();

			// Listeners learn after every rebuild, including the one at load, whether any local
			// channel exists.
			if (_SIGNALS.Instance.HAS_LIVE_TV != null)
				{
				_SIGNALS.Instance.HAS_LIVE_TV(hasLiveTvBool);
				}
			}


    /// <summary>
    /// LOAD_SETTINGS handler and required first call: stores the storage for all later methods and
    /// creates each missing table. A table that already existed is taken as holding data from an
    /// earlier run and sets its flag; a freshly created one leaves the flag unset until data
    /// arrives. It ends with a favourites rebuild and logs the elapsed time as a warning.
    /// </summary>
    public void loadSettings(LocalStorage localStorage)
      {
      System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

      RalvavioDebug.Log(TAG+": loadSettings()");
      this.localStorage = localStorage;
      // With recreateTable true every table would be dropped and created empty, so no ready flag
      // would be set; it is false here, so tables persist between runs.
      bool recreateTable = false;

      /***************************** create table locations ************/
      if (recreateTable)
        {
        localStorage.iDbCommand.CommandText = "DROP TABLE locations";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      if (!localStorage.tableExists("locations"))
        {
        // Stores one lastupdate stamp per location object; object '0' carries the stamp of the
        // general channel list.
        localStorage.iDbCommand.CommandText = "CREATE TABLE locations (objectid INTEGER, objectname VARCHAR(255), lastupdate VARCHAR(64))";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      else
        {
        _hasLocations = true;
        }


       /***************************** create table localchannels ************/
      if (recreateTable)
        {
        localStorage.iDbCommand.CommandText = "DROP TABLE localchannels";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      if (!localStorage.tableExists("localchannels"))
        {
        localStorage.iDbCommand.CommandText = "CREATE TABLE localchannels (objectid INTEGER, channelid INTEGER, localmrl VARCHAR(64))";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      else
        {
        _hasLocalChannels = true;
        }
        
        
      /***************************** create table channels ************/
      if (recreateTable)
        {
        localStorage.iDbCommand.CommandText = "DROP TABLE channels";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      if (!localStorage.tableExists("channels"))
        {
        // The logo BLOB is not written by the channel upsert; locationUpdateResult fills it
        // separately from the logo list.
        localStorage.iDbCommand.CommandText = "CREATE TABLE channels (channelid INTEGER, displayname VARCHAR(64), epgname VARCHAR(64), streamingchannel INTEGER, recorderchannel INTEGER, logo BLOB, hdquality VARCHAR(1), packageid INTEGER, errormessage VARCHAR(64))";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      else
        {
        _hasChannels = true;
        }
        
        
      /***************************** create table channelpackages *********/
      if (recreateTable)
        {
        localStorage.iDbCommand.CommandText = "DROP TABLE channelpackages";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      if (!localStorage.tableExists("channelpackages"))
        {
        localStorage.iDbCommand.CommandText = "CREATE TABLE channelpackages (packageid INTEGER, description VARCHAR(64))";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      else
        {
        _dataBaseReady = true;
        }
        
      /***************************** create table favlists *********/
      if (recreateTable)
        {
        localStorage.iDbCommand.CommandText = "DROP TABLE favlists";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      if (!localStorage.tableExists("favlists"))
        {
        localStorage.iDbCommand.CommandText = "CREATE TABLE favlists (channelid INTEGER, favlistname VARCHAR(64), position INTEGER)";
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      else
        {
        _hasFavList = true;
        }

      // Runs after every table exists, because it reads localchannels and writes favlists.
      upDateFavlists();

      Debug.LogWarning("Time in " + this.GetType().Name + ": " + sw.ElapsedMilliseconds + "ms");
      }

          
    /// <summary>
    /// SAVE_SETTINGS handler: stores the Live-TV flag as the text 'true' or 'false', using the
    /// storage passed in rather than the stored field.
    /// </summary>
    public void saveSettings(LocalStorage localStorage)
      {
      RalvavioDebug.Log(TAG+": saveSettings()");

		//	set channeldatamodel.hasLiveTv

			if (hasLiveTvBool)
				{
				localStorage.setSetting("Channeldatamodel.hasLiveTv", "true");
				}
			else
				{
				localStorage.setSetting("Channeldatamodel.hasLiveTv", "false");
				}
					
     }
        
    /// <summary>
    /// Handles the location check result: broadcasts the Live-TV flag, then for a Live-TV location
    /// requests SEND_LOCATION_UPDATE when its stored stamp differs from the server's or the
    /// location is new. It then does the same for general object '0' using lastUpdateGeneral.
    /// </summary>
    public void locationCheckResult(bool isAtLiveTvLocation, SortedList locationData)
      {
      RalvavioDebug.Log(TAG+": locationCheckResult()");

			hasLiveTvBool = isAtLiveTvLocation;
			if (_SIGNALS.Instance.HAS_LIVE_TV != null)
				{
				_SIGNALS.Instance.HAS_LIVE_TV(hasLiveTvBool);
				}


      // Assigned in both branches, since both read lastUpdateGeneral from locationData; a key
      // missing from the SortedList gives null, and ToString on it throws.
      string lastUpdateGeneral;
 
      if (isAtLiveTvLocation)
        {
        string objectid = locationData["objectid"].ToString();
        string objectname = locationData["objectname"].ToString();
        string lastUpdate = locationData["lastUpdate"].ToString();
        lastUpdateGeneral = locationData["lastUpdateGeneral"].ToString();
        
        RalvavioDebug.Log(TAG+":objectid = "+objectid);
        RalvavioDebug.Log(TAG+":objectname = "+objectname);
        RalvavioDebug.Log(TAG+":lastUpdate = "+lastUpdate);
        RalvavioDebug.Log(TAG+":lastUpdateGeneral = "+lastUpdateGeneral);

        string selectString = "SELECT objectid, objectname, lastUpdate FROM locations WHERE objectid =@objectid";
        RalvavioDebug.Log(TAG+":selectString = "+selectString);
        
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@objectid", objectid);
        localStorage.iDbCommand.CommandText = selectString;
        IDataReader reader = localStorage.iDbCommand.ExecuteReader();
        string localLastUpdate = string.Empty;
        if (reader.Read())
          {
          try
            {
            // An unreadable column falls back to empty, so any non-empty server stamp then
            // requests an update.
            localLastUpdate = reader["lastUpdate"].ToString();
            }
          catch (Exception e)
            {
            RalvavioDebug.Log(TAG+"exception reached "+e.Message+e.HelpLink);
            localLastUpdate = string.Empty;
            }
          RalvavioDebug.Log(TAG+"lastUpdate:"+localLastUpdate);

          if (lastUpdate == localLastUpdate)
            {
            RalvavioDebug.Log(TAG+"no update necessary");
            }
          else
            {
            if (_SIGNALS.Instance.SEND_LOCATION_UPDATE != null)
              {
              _SIGNALS.Instance.SEND_LOCATION_UPDATE(objectid);
              }
            }
          }
        else
          {
          RalvavioDebug.Log(TAG+"inserting new location into database:"+objectid);
            
          // New locations start with stamp '0', which the update requested next replaces once
          // locationUpdateResult stores the server stamp.
          string insertString =  "INSERT INTO locations (objectid, objectname, lastUpdate) VALUES (@objectid, @objectname, '0')";
          localStorage.iDbCommand.Parameters.Clear();
          addParameter("@objectid", objectid);
          addParameter("@objectname", objectname);
          localStorage.iDbCommand.CommandText = insertString;
          localStorage.iDbCommand.ExecuteNonQuery();
          _hasLocations = true;
          if (_SIGNALS.Instance.SEND_LOCATION_UPDATE != null)
            {
            _SIGNALS.Instance.SEND_LOCATION_UPDATE(objectid);
            }
          }
        }
      else
        {
        string errorMessage = locationData["errorMessage"].ToString();
        lastUpdateGeneral = locationData["lastUpdateGeneral"].ToString();
        RalvavioDebug.Log("does not have Live-TV!! "+errorMessage+" "+lastUpdateGeneral);
        }


      // Object '0' holds the general channel list's stamp; the id is written into the SQL, so no
      // parameter is bound for it.
      localStorage.iDbCommand.CommandText = "SELECT lastUpdate FROM locations WHERE objectid = '0'";
      IDataReader generalReader = localStorage.iDbCommand.ExecuteReader();
      if (generalReader.Read())
        {
        string localLastUpdateGeneral = generalReader.GetString(0);
        RalvavioDebug.Log("lastUpdate:"+localLastUpdateGeneral);
        // An empty server stamp always requests a refresh. Example: local '5' and server '5' skip
        // it, while local '' and server '' still ask again.
        if (localLastUpdateGeneral == lastUpdateGeneral && lastUpdateGeneral != string.Empty)
          {
          RalvavioDebug.Log("no update of channels necessary");
          }
        else
          {
          if (_SIGNALS.Instance.SEND_LOCATION_UPDATE != null)
            {
            _SIGNALS.Instance.SEND_LOCATION_UPDATE("0");
            }
          }
        }
      else
        {
        RalvavioDebug.Log("no location 0 found, inserting new");

        // Seeds object '0' under the name 'allgemein' with stamp '0', then requests the general
        // list at once.
        string insertString =  "INSERT INTO locations(objectid, objectname, lastUpdate) VALUES ('0', 'allgemein', '0')";
        localStorage.iDbCommand.CommandText = insertString;
        localStorage.iDbCommand.ExecuteNonQuery();
        _hasLocations = true;
        if (_SIGNALS.Instance.SEND_LOCATION_UPDATE != null)
          {
          _SIGNALS.Instance.SEND_LOCATION_UPDATE("0");
          }
        }
      }
      
   /// <summary>
   /// Applies data fetched for one location object. Object '0' upserts the general channels, prunes
   /// rows outside the received id range and stores logos; any other id replaces the local channel
   /// entries of other locations. Both paths store the new stamp, then rebuild 'Live-TV' and raise
   /// CHANNEL_UPDATE_READY.
   /// </summary>
   public void locationUpdateResult(string objectid, string lastUpdate, SortedList channelUpdates, SortedList logoList)
      {
      RalvavioDebug.Log(TAG+": locationUpdateResult(), objectid: "+objectid+", lastUpdate:"+lastUpdate);

      string deleteString;
      string updateString;
      string insertString;

      ArrayList favlists = new ArrayList();
      string firstChannelId = "0";
      string lastChannelId = "0";
      IDataReader reader;
			localStorage.iDbCommand.CommandText = "SELECT DISTINCT favlistname FROM favlists";
			reader = localStorage.iDbCommand.ExecuteReader();
			while (reader.Read())
				{
				favlists.Add (reader.GetString(0));
        RalvavioDebug.Log(TAG+":favlist: "+reader.GetString(0));
				}
			if (favlists.Count < 1)
				{
				favlists.Clear ();
				favlists.Add("Live-TV");
				}

			if (objectid == "0")
        {
        RalvavioDebug.Log("received list of general channels:"+channelUpdates.Count+", "+logoList.Count);
        for (int i=0; i<channelUpdates.Count; i++)
          {
          // Each value of channelUpdates is a SortedList of one channel's fields, read by the
          // exact key names below.
          SortedList channelUpdate = (SortedList)channelUpdates.GetByIndex (i);
          string channelid = channelUpdate["channelid"].ToString();
          string displayname = channelUpdate["displayname"].ToString();
          string epgname = channelUpdate["epgname"].ToString();
          string streamingChannel = channelUpdate["streamingChannel"].ToString();
          string recorderChannel = channelUpdate["recorderChannel"].ToString();
          string hdQuality = channelUpdate["hdQuality"].ToString();
          string packageid = channelUpdate["packageid"].ToString();
          string errorMessage = channelUpdate["errorMessage"].ToString();

          // firstChannelId ends up as the first channelid in the list's key order, and lastChannelId
          // as the largest id. Together they bound the rows kept below. Example: ids 5, 7 and 9
          // arrive, so rows below 5 and above 9 are deleted, while a stored 6 stays.
          if (firstChannelId == "0")
            {
            firstChannelId = channelid;
            }
          if (Convert.ToInt32(channelid) > Convert.ToInt32(lastChannelId))
            {
            lastChannelId = channelid;
            }
          
          // All eight parameters are bound before the existence check, so the same set serves
          // whichever of UPDATE or INSERT follows.
          localStorage.iDbCommand.Parameters.Clear();
          addParameter("@channelid", channelid);
          addParameter("@displayname", displayname);
          addParameter("@epgname", epgname);
          addParameter("@streamingChannel", streamingChannel);
          addParameter("@recorderChannel", recorderChannel);
          addParameter("@hdQuality", hdQuality);
          addParameter("@packageid", packageid);
          addParameter("@errormessage", errorMessage);
          localStorage.iDbCommand.CommandText = "SELECT * FROM channels WHERE channelid=@channelid";
          reader = localStorage.iDbCommand.ExecuteReader();
          if (reader.Read())
            {
            updateString = "UPDATE channels SET displayname=@displayname, epgname=@epgname, streamingChannel=@streamingChannel, recorderChannel=@recorderChannel, hdQuality=@hdQuality, packageid=@packageid, errormessage=@errormessage WHERE channelid=@channelid";
            localStorage.iDbCommand.CommandText = updateString;
            localStorage.iDbCommand.ExecuteNonQuery();
            }
          else
            {
            insertString = "INSERT INTO channels(channelid, displayname, epgname, streamingChannel, recorderChannel, hdQuality, packageid, errormessage) VALUES(@channelid, @displayname, @epgname, @streamingChannel, @recorderChannel, @hdQuality, @packageid, @errormessage)";
            localStorage.iDbCommand.CommandText = insertString;
            localStorage.iDbCommand.ExecuteNonQuery();
            _hasChannels = true;
            }
          }
        // With an empty channelUpdates both bounds stay '0', so both deletes run against 0 and
        // every stored channel with an id above 0 is removed.
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@firstchannelid", firstChannelId);
        addParameter("@lastchannelid", lastChannelId);
        deleteString = "DELETE FROM channels WHERE channelid<@firstchannelid";
        localStorage.iDbCommand.CommandText = deleteString;
        localStorage.iDbCommand.ExecuteNonQuery();
        deleteString = "DELETE FROM channels WHERE channelid>@lastchannelid";
        localStorage.iDbCommand.CommandText = deleteString;
        localStorage.iDbCommand.ExecuteNonQuery();
        
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@lastUpdate", lastUpdate);
        // The general stamp is stored after the channel rows are written, and the next location
        // check compares against it.
        localStorage.iDbCommand.CommandText = "UPDATE locations SET lastUpdate=@lastUpdate WHERE objectid='0'";
        localStorage.iDbCommand.ExecuteNonQuery();
        RalvavioDebug.Log("UPDATE lastUpdate of object '0' to "+lastUpdate);
        
        RalvavioDebug.Log("logoList.Count: "+logoList.Count);
        // Logo keys are channel ids, and a null entry leaves that channel's stored logo unchanged.
        // Each logo goes in as a binary parameter sized to its byte length, beside a string-typed
        // @channelid.
        for (int i=0; i<logoList.Count; i++)
          {
          string tmpKey = logoList.GetKey (i).ToString();
          byte[] tmpByteArray = (byte[]) logoList[tmpKey];
          if (tmpByteArray == null)
            continue;
          localStorage.iDbCommand.Parameters.Clear();
          RalvavioDebug.Log("i: "+i.ToString()+", key: "+tmpKey+", logoLength: "+tmpByteArray.Length.ToString());
          localStorage.iDbCommand.CommandText = "UPDATE channels SET logo=@logo WHERE channelid=@channelid";
          RalvavioDebug.Log(localStorage.iDbCommand.CommandText);

          SqliteParameter updateParam = new SqliteParameter ("@logo",  DbType.Binary, tmpByteArray.Length);
          RalvavioDebug.Log("parameter zugewiesen...");
          updateParam.Value = (byte[]) logoList [ tmpKey ];
          RalvavioDebug.Log("value zugewiesen...");
          localStorage.iDbCommand.Parameters.Add (updateParam);
          addParameter("@channelid", tmpKey);
          RalvavioDebug.Log("added...");
          localStorage.iDbCommand.ExecuteNonQuery();
          RalvavioDebug.Log("ExecuteNonQuery");
          }
        }
      else
        {
        RalvavioDebug.Log("received list of local channels:"+channelUpdates.Count+", "+logoList.Count);
        
        // Entries for any other location are removed first, so channels of a previously visited
        // location drop out of the next 'Live-TV' rebuild.
        deleteString = "DELETE FROM localchannels WHERE NOT objectid=@objectid";
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@objectid", objectid);
        localStorage.iDbCommand.CommandText = deleteString;
        localStorage.iDbCommand.ExecuteNonQuery();
        
        // Upserts keyed by channelid and objectid; channels of this location that are no longer
        // sent are not deleted in this loop.
        for (int i=0; i<channelUpdates.Count; i++)
          {
          SortedList channelUpdate = (SortedList)channelUpdates.GetByIndex (i);
          string channelid = channelUpdate["channelid"].ToString();
          string localmrl = channelUpdate["localmrl"].ToString();
          RalvavioDebug.Log(TAG+"channelid: "+channelid+", mrl: "+localmrl);

          localStorage.iDbCommand.Parameters.Clear();
          addParameter("@objectid", objectid);
          addParameter("@channelid", channelid);
          addParameter("@localmrl", localmrl);
          localStorage.iDbCommand.CommandText = "SELECT * FROM localchannels WHERE channelid=@channelid AND objectid=@objectid";
          reader = localStorage.iDbCommand.ExecuteReader();
          if (reader.Read())
            {
            updateString = "UPDATE localchannels SET localmrl=@localmrl WHERE channelid=@channelid AND objectid=@objectid";
            RalvavioDebug.Log(TAG+updateString);
            localStorage.iDbCommand.CommandText = updateString;
            localStorage.iDbCommand.ExecuteNonQuery();
            }
          else
            {
            insertString = "INSERT INTO localchannels(objectid, channelid, localmrl) VALUES(@objectid, @channelid, @localmrl)";
            RalvavioDebug.Log(TAG+insertString);
            localStorage.iDbCommand.CommandText = insertString;
            localStorage.iDbCommand.ExecuteNonQuery();
            _hasLocalChannels = true;
            }
          }
        // Stores this location's new stamp, so the next check of this object skips the update when
        // the server stamp is unchanged.
        updateString = "UPDATE locations SET lastUpdate=@lastUpdate WHERE objectid=@objectid";
        RalvavioDebug.Log(TAG+updateString);
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@lastUpdate", lastUpdate);
        addParameter("@objectid", objectid);
        localStorage.iDbCommand.CommandText = updateString;
        localStorage.iDbCommand.ExecuteNonQuery();
        }
      // Runs after both paths, since either can change which channels count as local.
      upDateFavlists();

      if (_SIGNALS.Instance.CHANNEL_UPDATE_READY != null)
        {
        _SIGNALS.Instance.CHANNEL_UPDATE_READY();
        }
      }

    /// <summary>
    /// Replaces the whole package table with the received id-to-description pairs, then marks the
    /// database ready; an empty list leaves the table empty but still sets the flag.
    /// </summary>
    public void receivedChannelPackages(SortedList channelPackages)
      {
      RalvavioDebug.Log("received list of channelPackages:"+channelPackages.Count);
      localStorage.iDbCommand.CommandText = "DELETE FROM channelPackages";
      localStorage.iDbCommand.ExecuteNonQuery();
      
      for (int i=0; i<channelPackages.Count; i++)
        {
        string key = channelPackages.GetKey (i).ToString();
        string desc = channelPackages.GetByIndex (i).ToString();
        RalvavioDebug.Log("key:"+key+", desc:"+desc);
        string insertString = "INSERT INTO channelPackages(packageid, description) VALUES(@packageid, @description)";
        localStorage.iDbCommand.Parameters.Clear();
        addParameter("@packageid", key);
        addParameter("@description", desc);
        localStorage.iDbCommand.CommandText = insertString;
        localStorage.iDbCommand.ExecuteNonQuery();
        }
        _dataBaseReady = true;
      }
    }
  }
