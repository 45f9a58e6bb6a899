/*
 * Keeps a list of management servers, picks one of them as the active server by pinging random
 * candidates on a timer, and routes application requests to that server and its replies back out
 * as application signals. Server addresses and the time of the last server-list refresh are stored
 * through LocalStorage by loadSettings and saveSettings. loadSettings must run first, because it
 * fills the list, attaches the reply handlers and starts the timer. Each ping result arrives in
 * isOnlineSlot, which either schedules the next check or tries another server at once. While a
 * check is in flight, outgoing requests are queued and later replayed or dropped when IS_ONLINE is
 * raised.
 */
using System;
using System.Timers;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using Debugging;

namespace PririVia
{
	/// <summary>
	/// The constructor subscribes to the application request signals, so creating an instance is
	/// enough for it to receive requests. The management-server reply signals are only attached
	/// later, in loadSettings.
	/// </summary>
	public class MsServerGroup
	{
		private static String TAG = "PririVia/MSServerGroup";
		/// <summary>
		/// Every known server. It is filled from the database in loadSettings, replaced by a fresh
		/// list in hasNewMsServer, and emptied by saveSettings.
		/// </summary>
		private ArrayList MsServers;
		/// <summary>
		/// Candidates for the current check round, rebuilt from MsServers by createCheckList on
		/// every checkIsOnline call.
		/// </summary>
		private ArrayList checkList;
		
		/// <summary>
		/// Server last chosen by checkIsOnline; every outgoing request and authentication is sent
		/// to it. It stays null until the first checkIsOnline picks a server.
		/// </summary>
		private ManagementServer activeMsServer;
		
		/// <summary>
		/// Credentials sent with most requests. They are set by isRegisteredSlot,
		/// isAuthenticatedSlot and a successful registration reply, and reset to empty when the
		/// user is not registered. An empty Loginname makes isOnlineSlot skip authentication.
		/// </summary>
		private String Loginname;
		private String Password;
		
		// defines if the webserver has been checked
		// true:  MsServer is online
		// false: MsServer is offline
		private Boolean statusIsOnline;
		
		/// <summary>
		/// Set only from the authentication reply in isAuthenticatedSlot; isOnlineSlot and
		/// isRegisteredSlot send authentication only while it is false.
		/// </summary>
		private Boolean statusIsAuthenticated;

		// the webserver provides times stamps (e.g. for last update),
		// so we need to know the offset between server time and local time
		private long timerOffsetInSec;
		
		// when the app starts we wait a few seconds for the app
		// to initialize - then we perform the configserver check.
		// if the configserver is online, we wait 'interCheckInterval' seconds
		// until we check the state again.
		// if the configserver is not accessable, we perform the next check
		// after 'offlineInterCheckInterval' seconds.
		
		private static int initialInterCheckInterval = 4;			// seconds after app startup
		/// <summary>
		/// Serves both as the timer period and, through interCheckInterval, as the minimum age of a
		/// server's last check before createCheckList offers that server again.
		/// </summary>
		private static int onlineInterCheckInterval = 3600;			// in seconds
		/// <summary>
		/// Shorter period used after a round in which createCheckList found no candidate server.
		/// </summary>
		private static int offlineInterCheckInterval = 60;			// in seconds

		/// <summary>
		/// Drives checkIsOnline. It is stopped while a check runs and restarted by isOnlineSlot, by
		/// the no-candidate branch of checkIsOnline or by resetCheckIsOnlineTimer.
		/// </summary>
		private System.Timers.Timer onlineCheckTimer;
		/// <summary>
		/// Held in a field so that the same delegate instance is attached to the timer's Elapsed
		/// event.
		/// </summary>
		private System.Timers.ElapsedEventHandler checkIsOnlineEventHandler;

		/// <summary>
		/// One day. The server list is requested again only when at least 86399 seconds have passed
		/// since lastUpdateCheck.
		/// </summary>
		private static int MsServerUpgradeCheckInterval = 86400;	// in seconds
		/// <summary>
		/// When hasNewMsServer sets it, it holds server time (local time plus timerOffsetInSec),
		/// and isOnlineSlot compares it against the server's clock.
		/// </summary>
		private DateTime lastUpdateCheck;
		/// <summary>
		/// Current period in seconds, used both as the timer interval and as the age threshold in
		/// createCheckList. It starts at 4, becomes 3600 once the first timer is armed, and drops
		/// to 60 after a round with no candidates.
		/// </summary>
		private int interCheckInterval;
		
		/// <summary>
		/// True from the start of checkIsOnline until isOnlineSlot receives the ping reply. While
		/// it is set, the queuing send methods store their request instead of calling
		/// activeMsServer.
		/// </summary>
		private bool checkIsOnlineIsRunning;
		
		/// <summary>
		/// Requests queued during a check, keyed by an increasing int so that the SortedList
		/// returns them in the order they were queued.
		/// </summary>
		private SortedList pendingRequests;
		/// <summary>
		/// Next key for pendingRequests; it starts at 0 and is incremented after each use.
		/// </summary>
		private int pendingRequestKey;
		
		/// <summary>
		/// Set by loadSettings once the MsServerGroup table is known to exist.
		/// </summary>
		private bool _dataBaseReady;
	
		/// <summary>
		/// Chooses which candidate server checkIsOnline pings.
		/// </summary>
		private System.Random generator;
	
		/// <summary>
		/// Only sets defaults and subscribes to the application signals. The server list, the reply
		/// subscriptions and the timer are set up later by loadSettings, which is reached through
		/// the LOAD_SETTINGS subscription below.
		/// </summary>
		public MsServerGroup()
		{
			Loginname = String.Empty;
			Password = String.Empty;
			
			timerOffsetInSec = 0;
			statusIsOnline = false;
			statusIsAuthenticated = false;
			
			// Backdated by a year and twelve days so that, when no timestamp is stored, the first
			// successful ping is far past MsServerUpgradeCheckInterval and isOnlineSlot requests a
			// fresh server list.
			lastUpdateCheck = System.DateTime.Now.AddYears(-1).AddDays(-12);

			MsServers = new ArrayList();
			checkList = new ArrayList();
			
			checkIsOnlineEventHandler = new System.Timers.ElapsedEventHandler (this.checkIsOnline);
			
			// subscribe to events
			_SIGNALS.Instance.IS_REGISTERED += new Delegate_IS_REGISTERED (isRegisteredSlot);

			// we need the events
			_SIGNALS.Instance.LOAD_SETTINGS += new Delegate_LOAD_SETTINGS (loadSettings);
			_SIGNALS.Instance.SAVE_SETTINGS += new Delegate_SAVE_SETTINGS (saveSettings);
			
			// Registration updates, and the location and EPG requests below, go straight to
			// activeMsServer without using the queue that the later send methods use.
			_SIGNALS.Instance.UPDATE_REGISTRATION_USER_DATA += new Delegate_UPDATE_REGISTRATION_USER_DATA (sendRegistrationUserData);
			_SIGNALS.Instance.UPDATE_REGISTRATION_PAYMENT_DATA += new Delegate_UPDATE_REGISTRATION_PAYMENT_DATA (sendRegistrationPaymentData);

			_SIGNALS.Instance.SEND_LOCATION_CHECK += new Delegate_SEND_LOCATION_CHECK (sendLocationCheck);
			_SIGNALS.Instance.SEND_LOCATION_UPDATE += new Delegate_SEND_LOCATION_UPDATE (sendLocationUpdate);
			_SIGNALS.Instance.SEND_EPG_CHECK += new Delegate_SEND_EPG_CHECK (sendEpgCheck);

			_SIGNALS.Instance.REQUEST_REGISTRATION_DATA_UPDATE += new Delegate_REQUEST_REGISTRATION_DATA_UPDATE (sendRegistrationDataUpdate);

			_SIGNALS.Instance.SEND_CURRENT_TARIFF_OPTIONS += new Delegate_SEND_CURRENT_TARIFF_OPTIONS (sendCurrentTariffOptions);
			_SIGNALS.Instance.SEND_CURRENT_TARIFF_PACKET += new Delegate_SEND_CURRENT_TARIFF_PACKET (sendCurrentTariffPacket);
			
			_SIGNALS.Instance.GET_SHOW_DATA += new Delegate_GET_SHOW_DATA (sendGetShowData);

			_SIGNALS.Instance.SEND_TRY_LOGIN += new Delegate_SEND_TRY_LOGIN (sendTryLogin);
			
			_SIGNALS.Instance.SEND_RECORD_SHOW += new Delegate_SEND_RECORD_SHOW (sendRecordShow);
			_SIGNALS.Instance.SEND_PREPARE_DOWNLOAD += new Delegate_SEND_PREPARE_DOWNLOAD (sendPrepareDownload);
			_SIGNALS.Instance.SEND_DELETE_RECORDING += new Delegate_SEND_DELETE_RECORDING (sendDeleteRecording);
			_SIGNALS.Instance.SEND_STOP_RECORDING += new Delegate_SEND_STOP_RECORDING (sendStopRecording);
			
			_SIGNALS.Instance.SEND_GET_DEVICE_DATA += new Delegate_SEND_GET_DEVICE_DATA (sendGetDeviceData);
			_SIGNALS.Instance.SEND_GET_DEVICE_COMMANDS += new Delegate_SEND_GET_DEVICE_COMMANDS (sendGetDeviceCommands);
			_SIGNALS.Instance.SEND_NEW_DEVICE_COMMAND += new Delegate_SEND_NEW_DEVICE_COMMAND (sendNewDeviceCommand);
			_SIGNALS.Instance.SEND_DELETE_DEVICE += new Delegate_SEND_DELETE_DEVICE (sendDeleteDevice);
			
			// IS_ONLINE is raised by this class itself, from isOnlineSlot and checkIsOnline.
			// Queued requests are therefore replayed after a successful ping and dropped when a
			// round finds no server.
			_SIGNALS.Instance.IS_ONLINE += new Delegate_IS_ONLINE (performPendingRequests);
			
			_SIGNALS.Instance.SEND_RESET_USER_PASSWORD += new Delegate_SEND_RESET_USER_PASSWORD (sendResetUserPassword);
			_SIGNALS.Instance.SEND_SAVE_STATISTICS += new Delegate_SEND_SAVE_STATISTICS (sendSaveStatistics);
						
			generator = new System.Random();
			
			checkIsOnlineIsRunning = false;
			
			pendingRequests = new SortedList();
		}
	
		/// <summary>
		/// Reports whether loadSettings has got as far as making sure the table exists; it returns
		/// false before that.
		/// </summary>
		public bool DataBaseReady ()
		{
			return _dataBaseReady;
		}

		/// <summary>
		/// Meant to run once per instance. Each further call would attach a second handler to every
		/// management-server signal and create another timer. It reads the stored server list,
		/// falls back to a single default server, subscribes to the replies, starts the first check
		/// and restores lastUpdateCheck.
		/// </summary>
		public void loadSettings (LocalStorage localStorage)
		{
			RalvavioDebug.Log (TAG + " received event LOAD_SETTINGS()");
			
			// On the first run the table is created and seeded with the default server, so the
			// SELECT below normally returns at least one row.
			if (!localStorage.tableExists ("MsServerGroup")) 
			{
				localStorage.iDbCommand.CommandText = "CREATE TABLE MsServerGroup ( "
					+ "hostName VARCHAR(256), "
					+ "port VARCHAR(32))";

				localStorage.iDbCommand.ExecuteNonQuery ();

				// initially fill MsServers with known server
				localStorage.iDbCommand.CommandText = "INSERT INTO "
					+ "MsServerGroup (hostName, port) "
					+ "VALUES('ms3.mgmt-server.example', '1236')";
				
				localStorage.iDbCommand.ExecuteNonQuery ();
			}
			_dataBaseReady = true;
			
			// get data from database
			localStorage.iDbCommand.CommandText = "SELECT "
				+ "hostName, port "
				+ "FROM MsServerGroup";
			
			IDataReader dataReader = localStorage.iDbCommand.ExecuteReader ();
			
			while (dataReader.Read())
			{
				MsServers.Add (new ManagementServer(dataReader.GetString(0), dataReader.GetInt16(1)));
				RalvavioDebug.Log (TAG + " add a management server from settings: " + dataReader.GetString(0) + " " + dataReader.GetInt16(1));
	        }

			// Covers a table that exists but was emptied, so MsServers holds at least one server
			// when loading ends.
			if (MsServers.Count == 0) 
			{
				RalvavioDebug.Log (TAG + " add a management server from scratch");
				MsServers.Add (new ManagementServer("ms3.mgmt-server.example", 1236));
			}
			
			// now we can subscribe to events
			_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE += new Delegate_MANAGEMENT_SERVER_IS_ONLINE (isOnlineSlot);
			_SIGNALS.Instance.MANAGEMENT_SERVER_IS_AUTHENTICATED += new Delegate_MANAGEMENT_SERVER_IS_AUTHENTICATED (isAuthenticatedSlot);
			_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_MSSERVER += new Delegate_MANAGEMENT_SERVER_HAS_NEW_MSSERVER (hasNewMsServer);
			_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_CHECK_RESULT += new Delegate_MANAGEMENT_SERVER_LOCATION_CHECK_RESULT (receivedManagementServerLocationCheckResult);
			_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT += new Delegate_MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT (receivedManagementServerLocationUpdateResult);
			_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_EPGSHOW += new Delegate_MANAGEMENT_SERVER_HAS_NEW_EPGSHOW (receivedManagementServerHasNewEpgshow);
			
			
			_SIGNALS.Instance.MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED += new Delegate_MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED (receivedManagementServerNewRegistrationDataReceived);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS += new Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS (receivedManagementServerReceivedTariffPackets);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS += new Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS (receivedManagementServerReceivedTariffOptions);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET += new Delegate_MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET (receivedManagementServerReceivedCurrentTariffPacket);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS += new Delegate_MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS (receivedManagementServerReceivedCurrentTariffOptions);
			
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL (receivedManagementServerReceivedRecordShowSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL (receivedManagementServerReceivedStopRecordingSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL (receivedManagementServerReceivedDeleteRecordingSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL (receivedManagementServerReceivedPrepareDownloadSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST += new Delegate_MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST (receivedManagementServerReceivedShowDataList);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL (receivedManagementServerReceivedGetShowDataSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL (receivedManagementServerReceivedGetDeviceDataSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL (receivedManagementServerReceivedGetDeviceCommandsSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL (receivedManagementServerReceivedNewDeviceCommandSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL (receivedManagementServerReceivedDeleteDeviceSignal);
			
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA += new Delegate_MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA (receivedManagementServerNewRegistrationUserDataReceived);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA += new Delegate_MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA (receivedManagementServerNewRegistrationPaymentDataReceived);
			
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD += new Delegate_MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD (receivedManagementServerReceivedResetUserPassword);
			
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS += new Delegate_MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS (receivedManagementServerReceivedSaveStatistics);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL (receivedManagementServerReceivedTariffPacketSavedAckSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL += new Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL (receivedManagementServerReceivedTariffOptionsSavedAckSignal);
			_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES += new Delegate_MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES (receivedManagementServerReceivedChannelPackages);
			
			// The first timer uses the start-up delay: 4 seconds gives an interval of 4000 ms.
			// interCheckInterval is switched to 3600 right after the timer is armed, so even the
			// first createCheckList compares against the one-hour threshold.
			interCheckInterval = initialInterCheckInterval;
			onlineCheckTimer = new System.Timers.Timer();

			RalvavioDebug.Log(TAG + " wait for " + interCheckInterval + " seconds for initial check");

			onlineCheckTimer.Interval = interCheckInterval * 1000;
			onlineCheckTimer.Elapsed += this.checkIsOnlineEventHandler;
			onlineCheckTimer.Enabled = true;
			onlineCheckTimer.Start();
			
			interCheckInterval = onlineInterCheckInterval;
			
			// saveSettings writes this timestamp in the same invariant format, and ParseExact
			// throws a FormatException if the stored text does not match it. An empty setting
			// keeps the backdated default from the constructor.
			String storedTimeStamp = localStorage.getSetting("MsServerGroup.lastUpdateCheck");
			if (storedTimeStamp != String.Empty)
			{
				System.Globalization.CultureInfo myDateTimeFormat = System.Globalization.CultureInfo.InvariantCulture;
				string format = "yyyy-MM-dd HH:mm:ss";
				lastUpdateCheck = System.DateTime.ParseExact (storedTimeStamp, format, myDateTimeFormat);
				
				RalvavioDebug.Log(TAG + "  lastUpdateCheck from storedTimeStamp: " + this.lastUpdateCheck);
			}
		}

		/// <summary>
		/// Stops the periodic check, rewrites the table from the in-memory list, then empties the
		/// list. After this call the object has no servers until loadSettings runs again.
		/// </summary>
		public void saveSettings (LocalStorage localStorage)
		{
			RalvavioDebug.Log (TAG + " saveSettings()");
			
			this.onlineCheckTimer.Stop ();
			
			localStorage.iDbCommand.CommandText = "DELETE FROM MsServerGroup";
			localStorage.iDbCommand.ExecuteNonQuery ();
			
			foreach (ManagementServer item in this.MsServers) 
			{
				// Single quotes are doubled because the values are spliced into the SQL text; for
				// example a host name a'b is written as 'a''b'.
				String hostName = Convert.ToString(item.getHostName()).Replace("'", "''");
				String port = Convert.ToString(item.getPort()).Replace("'", "''");
				
				localStorage.iDbCommand.CommandText = "INSERT INTO MsServerGroup "
					+ "(hostName, port) "
					+ "VALUES('" 
					+ hostName + "', '" + port + "')";
				
				localStorage.iDbCommand.ExecuteNonQuery ();            
			}
			
			// remove old settings
			this.MsServers.Clear();
			
			// Stored in the format that loadSettings parses back.
			localStorage.setSetting ("MsServerGroup.lastUpdateCheck", this.lastUpdateCheck.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
		}
	
		/// <summary>
		/// Stop followed by Start restarts the countdown from zero with the current
		/// interCheckInterval, so the next check is pushed back by a full period. With 3600, for
		/// example, the next check comes an hour after this call.
		/// </summary>
		public void resetCheckIsOnlineTimer ()
		{
			this.onlineCheckTimer.Stop ();
			this.onlineCheckTimer.Interval = interCheckInterval * 1000;
			this.onlineCheckTimer.Start ();
		}

		/// <summary>
		/// Handles the reply to the ping sent by checkIsOnline. On success it publishes IS_ONLINE,
		/// computes the clock offset, authenticates if credentials are known, requests the server
		/// list once a day and re-arms the timer for an hour. On failure it starts another check at
		/// once.
		/// </summary>
		public void isOnlineSlot (bool isOnline, DateTime serverTime, String versionnumber)
		{
			RalvavioDebug.Log (TAG + " isOnlineSlot() ");
			
			// Updated before anything else so that isRegisteredSlot and sendTryLogin see the new
			// state.
			statusIsOnline = isOnline;
			
			// Cleared before IS_ONLINE is raised. performPendingRequests handles that signal, so
			// the send methods it calls find the flag off and reach activeMsServer instead of
			// queueing again.
			this.checkIsOnlineIsRunning = false;
			
			if (isOnline) 
			{
				if (_SIGNALS.Instance.IS_ONLINE != null) 
				{
					_SIGNALS.Instance.IS_ONLINE(isOnline, serverTime, versionnumber);
				}
				
				// calculate the timerOffsetInSec: this is the offset between the
				// local time and the time from the server. we need this to handle
				// the timestamps from the server.
				this.timerOffsetInSec = -1 * (long)DateTime.Now.Subtract(serverTime).TotalSeconds;
				// Worked example: with local time 12:00:00 and server time 12:00:30, Now minus
				// serverTime is -30 s, so the offset is +30, and adding it to local time yields
				// server time. The cast drops fractional seconds toward zero.
				RalvavioDebug.Log (TAG + " timerOffsetInSec: " + this.timerOffsetInSec);
				RalvavioDebug.Log (TAG + " now: " + DateTime.Now + " serverTime: " + serverTime);
				
				// isRegisteredSlot may have stored credentials while no server was online; this is
				// where they are sent once a server answers.
				if (!this.Loginname.Equals(String.Empty) && (!statusIsAuthenticated))
				{
					activeMsServer.sendAuthentication(this.Loginname, this.Password, false);
				}
				
				// Compares server time with lastUpdateCheck. With the constructor's default the
				// difference is over a year, so the first successful ping requests the list; after
				// that it is requested only when 86399 or more seconds have passed.
				if ((serverTime.Subtract(this.lastUpdateCheck).TotalSeconds) >= (MsServerUpgradeCheckInterval - 1))
				{
					RalvavioDebug.Log (TAG + " sendGetMsServers(): " + this.lastUpdateCheck.Millisecond + " " + this.lastUpdateCheck);
					activeMsServer.sendGetMsServers();
				}
				
				// since we have just checked the servers, we will wait some time to check again
				this.interCheckInterval = onlineInterCheckInterval;
				this.onlineCheckTimer.Interval = this.interCheckInterval * 1000;
				RalvavioDebug.Log (TAG + " isOnlineSlot(): schedule next checkIsOnline() " + interCheckInterval);
				this.onlineCheckTimer.Start ();
			}
			else
			{
				// perform the next check immediately
				checkIsOnline();
			}
		}
		
		/// <summary>
		/// Handles the server's authentication reply. It pushes the next online check back by a
		/// full period, adopts the credentials the reply carries and forwards the result with
		/// IS_AUTHENTICATED.
		/// </summary>
		public void isAuthenticatedSlot (bool isAuthenticated, string lastUpdate, String Loginname, String Password)
		{
			this.resetCheckIsOnlineTimer ();
			
			statusIsAuthenticated = isAuthenticated;
			
			this.Loginname = Loginname;
			this.Password = Password;
			
			if (_SIGNALS.Instance.IS_AUTHENTICATED != null) 
			{
				_SIGNALS.Instance.IS_AUTHENTICATED(isAuthenticated, lastUpdate);
			}
		}
		
		/// <summary>
		/// Receives one server address at a time. The first address that arrives a day or more
		/// after lastUpdateCheck clears the list and restamps the time. Later addresses in the same
		/// batch then see an age near zero and are appended, so a reply with three servers leaves
		/// exactly those three in MsServers.
		/// </summary>
		public void hasNewMsServer (String hostName, String port)
		{
			RalvavioDebug.Log (TAG + " hasNewMsServer()");
			
			DateTime now = System.DateTime.Now.AddSeconds(this.timerOffsetInSec);
			
			if (now.Subtract(this.lastUpdateCheck).TotalSeconds >= (MsServerUpgradeCheckInterval - 1))
			{
				this.lastUpdateCheck = now;
				
				this.MsServers.Clear();
			}
			
			// Convert.ToInt32 throws a FormatException if the port text is not a number.
			this.MsServers.Add (new ManagementServer(hostName, Convert.ToInt32(port)));
			
			// Each added server pushes the next online check back by a full interCheckInterval.
			this.resetCheckIsOnlineTimer ();
		}
		
		/// <summary>
		/// Like the other received… handlers down to
		/// receivedManagementServerReceivedChannelPackages, it only republishes the reply unchanged
		/// on the matching application signal, and does nothing when that signal has no
		/// subscribers.
		/// </summary>
		public void receivedManagementServerLocationCheckResult (bool atLocation, SortedList outputDataMap)
		{
			if (_SIGNALS.Instance.LOCATION_CHECK_RESULT != null) 
			{
				_SIGNALS.Instance.LOCATION_CHECK_RESULT (atLocation, outputDataMap);
			}
		}
		
		public void receivedManagementServerLocationUpdateResult (String objectid, String lastUpdate, SortedList channelList, SortedList logoList)
		{
			if (_SIGNALS.Instance.LOCATION_UPDATE_RESULT != null) 
			{
				_SIGNALS.Instance.LOCATION_UPDATE_RESULT (objectid, lastUpdate, channelList, logoList);
			}
		}
		
		public void receivedManagementServerHasNewEpgshow (SortedList show)
		{
			if (_SIGNALS.Instance.HAS_NEW_EPG_SHOW != null) 
			{
				_SIGNALS.Instance.HAS_NEW_EPG_SHOW(show);
			}
		}
				
		public void receivedManagementServerNewRegistrationDataReceived (SortedList registrationData)
		{
			if (_SIGNALS.Instance.NEW_REGISTRATION_DATA_RECEIVED != null)
			{
				_SIGNALS.Instance.NEW_REGISTRATION_DATA_RECEIVED(registrationData);
			}
		}

		/// <summary>
		/// The four tariff handlers log each reply before forwarding it; the other forwarding
		/// handlers do not log.
		/// </summary>
		public void receivedManagementServerReceivedTariffPackets (SortedList tariffPackets)
		{
			RalvavioDebug.Log (TAG + " receivedManagementServerReceivedTariffPackets()");
			
			if (_SIGNALS.Instance.RECEIVED_TARIFF_PACKETS != null)
			{
				_SIGNALS.Instance.RECEIVED_TARIFF_PACKETS(tariffPackets);
			}
		}

		public void receivedManagementServerReceivedTariffOptions (SortedList tariffOptions)
		{
			RalvavioDebug.Log (TAG + " receivedManagementServerReceivedTariffOptions()");
			
			if (_SIGNALS.Instance.RECEIVED_TARIFF_OPTIONS != null)
			{
				_SIGNALS.Instance.RECEIVED_TARIFF_OPTIONS(tariffOptions);
			}
		}

		public void receivedManagementServerReceivedCurrentTariffPacket (SortedList curTariffPacket)
		{
			RalvavioDebug.Log (TAG + " receivedManagementServerReceivedCurrentTariffPacket()");
			
			if (_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_PACKET != null)
			{
				_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_PACKET(curTariffPacket);
			}
		}

		public void receivedManagementServerReceivedCurrentTariffOptions (SortedList curTariffOptions)
		{
			RalvavioDebug.Log (TAG + " receivedManagementServerReceivedCurrentTariffOptions()");
			
			if (_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_OPTIONS != null)
			{
				_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_OPTIONS(curTariffOptions);
			}
		}

		public void receivedManagementServerReceivedRecordShowSignal (bool retValue, String retMessage, String recshowid, String showid)
		{
			if (_SIGNALS.Instance.RECEIVED_RECORD_SHOW_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_RECORD_SHOW_SIGNAL(retValue, retMessage, recshowid, showid);
			}
		}
		
		public void receivedManagementServerReceivedStopRecordingSignal (bool success, String recshowid, String enddate, String message)
		{
			if (_SIGNALS.Instance.RECEIVED_STOP_RECORDING_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_STOP_RECORDING_SIGNAL(success, recshowid, enddate, message);
			}
		}
		
		public void receivedManagementServerReceivedDeleteRecordingSignal (bool success, String recshowid, String message)
		{
			if (_SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL(success, recshowid, message);
			}
		}
		
		public void receivedManagementServerReceivedPrepareDownloadSignal (bool success, String recshowid, String message, SortedList dlServerData)
		{
			if (_SIGNALS.Instance.RECEIVED_PREPARE_DOWNLOAD_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_PREPARE_DOWNLOAD_SIGNAL(success, recshowid, message, dlServerData);
			}
		}
		
		public void receivedManagementServerReceivedShowDataList (bool next)
		{
			if (_SIGNALS.Instance.RECEIVED_SHOW_DATA_LIST != null)
			{
				_SIGNALS.Instance.RECEIVED_SHOW_DATA_LIST(next);
			}
		}
		
		public void receivedManagementServerReceivedGetShowDataSignal (string channelid, string startdate, string enddate, 
			string title, string subtitle, string content, string customernumber, string errordescription,
			string leadtime, string trailtime, string showid, string recshowid)
		{
			if (_SIGNALS.Instance.RECEIVED_GET_SHOW_DATA_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_GET_SHOW_DATA_SIGNAL(channelid, startdate, enddate, 
			  		title, subtitle, content, customernumber, errordescription,
			  		leadtime, trailtime, showid, recshowid);
			}
		}
		
		public void receivedManagementServerReceivedGetDeviceDataSignal (string hostId, SortedList deviceList)
		{
			if (_SIGNALS.Instance.RECEIVED_GET_DEVICE_DATA_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_GET_DEVICE_DATA_SIGNAL(hostId, deviceList);
			}
		}
		
		public void receivedManagementServerReceivedGetDeviceCommandsSignal (SortedList deviceCommands)
		{
			if (_SIGNALS.Instance.RECEIVED_GET_DEVICE_COMMANDS_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_GET_DEVICE_COMMANDS_SIGNAL(deviceCommands);
			}
		}
		
		public void receivedManagementServerReceivedNewDeviceCommandSignal (string hostId, string recshowid)
		{
			if (_SIGNALS.Instance.RECEIVED_NEW_DEVICE_COMMAND_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_NEW_DEVICE_COMMAND_SIGNAL(hostId, recshowid);
			}
		}
		
		public void receivedManagementServerReceivedDeleteDeviceSignal (string hostId, bool success)
		{
			if (_SIGNALS.Instance.RECEIVED_DELETE_DEVICE_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_DELETE_DEVICE_SIGNAL(hostId, success);
			}
		}
		
		/// <summary>
		/// On success the new credentials are taken from the reply, so later requests use them. The
		/// map must then contain both the "Loginname" and "Passwort" keys, because a missing key
		/// yields null and ToString would throw. The reply is forwarded whether or not it
		/// succeeded.
		/// </summary>
		public void receivedManagementServerNewRegistrationUserDataReceived (bool success, SortedList outputDataMap)
		{
			if (success)
			{
				this.Loginname = outputDataMap["Loginname"].ToString();
				this.Password = outputDataMap["Passwort"].ToString();
			}
			
			if (_SIGNALS.Instance.NEW_REGISTRATION_USER_DATA_RECEIVED != null)
			{
				_SIGNALS.Instance.NEW_REGISTRATION_USER_DATA_RECEIVED(success, outputDataMap);
			}
		}
		
		public void receivedManagementServerNewRegistrationPaymentDataReceived (bool success, SortedList outputDataMap)
		{
			if (_SIGNALS.Instance.NEW_REGISTRATION_PAYMENT_DATA_RECEIVED != null)
			{
				_SIGNALS.Instance.NEW_REGISTRATION_PAYMENT_DATA_RECEIVED(success, outputDataMap);
			}
		}
		
		public void receivedManagementServerReceivedResetUserPassword (bool success)
		{
			if (_SIGNALS.Instance.RECEIVED_RESET_USER_PASSWORD != null)
			{
				_SIGNALS.Instance.RECEIVED_RESET_USER_PASSWORD(success);
			}
		}
		
		public void receivedManagementServerReceivedSaveStatistics (String maxTimeStamp)
		{
			if (_SIGNALS.Instance.RECEIVED_SAVE_STATISTICS != null)
			{
				_SIGNALS.Instance.RECEIVED_SAVE_STATISTICS(maxTimeStamp);
			}
		}
		
		public void receivedManagementServerReceivedTariffPacketSavedAckSignal (bool success, SortedList tariffPacket)
		{
			if (_SIGNALS.Instance.RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL(success, tariffPacket);
			}
		}
		
		public void receivedManagementServerReceivedTariffOptionsSavedAckSignal (bool success, SortedList tariffOptions)
		{
			if (_SIGNALS.Instance.RECEIVED_TARIFF_OPTIONS_SAVED_ACK_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_TARIFF_OPTIONS_SAVED_ACK_SIGNAL(success, tariffOptions);
			}
		}
		
		public void receivedManagementServerReceivedChannelPackages (SortedList channelPackages)
		{
			if (_SIGNALS.Instance.RECEIVED_CHANNEL_PACKAGES != null)
			{
				_SIGNALS.Instance.RECEIVED_CHANNEL_PACKAGES(channelPackages);
			}
		}
		
		/// <summary>
		/// Stores the credentials from registration. If a server is already online and the session
		/// is not authenticated, authentication is sent now; otherwise isOnlineSlot sends it after
		/// the next successful ping. When the user is not registered, the credentials are wiped and
		/// listeners are told they are not authenticated, with a null lastUpdate.
		/// </summary>
		public void isRegisteredSlot (bool isRegistered, String Loginname, String Password)
		{
			RalvavioDebug.Log (TAG + " isRegisteredSlot()");
			
			if (isRegistered) 
			{
				this.Loginname = Loginname;
				this.Password = Password;
				
				if (statusIsOnline && !statusIsAuthenticated) 
				{
					activeMsServer.sendAuthentication (Loginname, Password, false);
				}
				
			} 
			else 
			{
				this.Loginname = String.Empty;
				this.Password = String.Empty;
				
				if (_SIGNALS.Instance.IS_AUTHENTICATED != null) 
				{
					_SIGNALS.Instance.IS_AUTHENTICATED (false, null);
				}
			}
		}
		
		private void sendRegistrationUserData (SortedList registrationData)
		{
			activeMsServer.sendRegistrationUserDataUpdate(registrationData, Loginname, Password);
		}
		
		private void sendRegistrationPaymentData (SortedList registrationData)
		{
			RalvavioDebug.Log (TAG + " sendRegistrationPaymentData()");
			activeMsServer.sendRegistrationPaymentDataUpdate(registrationData, Loginname, Password);
		}
		
		private void sendLocationCheck ()
		{
			activeMsServer.sendLocationCheck();
		}
		
		private void sendLocationUpdate (String objectid)
		{
			activeMsServer.sendLocationUpdate(objectid);
		}
		
		private void sendEpgCheck (String minIndex)
		{
			activeMsServer.sendEpgUpdate(minIndex);
		}
		
		/// <summary>
		/// Pattern shared by the send methods down to sendSaveStatistics. While a check runs, the
		/// request is stored with its method name and argument. performPendingRequests later calls
		/// the same method by that name. Otherwise the request goes straight to activeMsServer.
		/// </summary>
		private void sendRegistrationDataUpdate ()
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				
				// The stored name has to match a branch in performPendingRequests exactly;
				// otherwise the queued entry is removed without being sent.
				pendingRequest.setFunction("sendRegistrationDataUpdate");
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendRegistrationDataUpdate();
			}
		}
		
		private void sendCurrentTariffOptions (SortedList currentTariffOptions)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				
				pendingRequest.setFunction("sendCurrentTariffOptions");
				pendingRequest.setSortedListParameter(currentTariffOptions);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				// Sends the stored credentials, so a request made before registration carries
				// empty strings.
				activeMsServer.sendCurrentTariffOptions(currentTariffOptions, this.Loginname, this.Password);
			}
		}

		private void sendCurrentTariffPacket (SortedList currentTariffPacket)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				
				pendingRequest.setFunction("sendCurrentTariffPacket");
				pendingRequest.setSortedListParameter(currentTariffPacket);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendCurrentTariffPacket(currentTariffPacket, this.Loginname, this.Password);
			}
		}
		
		private void sendGetShowData ()
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendGetShowData");
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendTGetShowData(Loginname, Password);
			}
		}

		/// <summary>
		/// Acts only while a server is online, and uses the credentials passed in rather than the
		/// stored ones, always with false as the last argument. When offline the attempt is dropped
		/// and nothing is reported.
		/// </summary>
		private void sendTryLogin (String Loginname, String Password, Boolean forceConnect)
		{
			if (statusIsOnline)
			{
				activeMsServer.sendAuthentication(Loginname, Password, false);
			}
		}

		private void sendRecordShow (SortedList show)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				
				pendingRequest.setFunction("sendRecordShow");
				pendingRequest.setSortedListParameter(show);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendRecordShow(show, this.Loginname, this.Password);
			}
		}
		
		private void sendPrepareDownload (String recshowid)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendPrepareDownload");
				pendingRequest.setStringParamter(recshowid);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendPrepareDownload(Loginname, Password, recshowid);
			}
		}
		
		private void sendDeleteRecording (String recshowid)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendDeleteRecording");
				pendingRequest.setStringParamter(recshowid);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendDeleteRecording(Loginname, Password, recshowid);
			}
		}
		
		private void sendStopRecording (String recshowid)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendStopRecording");
				pendingRequest.setStringParamter(recshowid);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendStopRecording(Loginname, Password, recshowid);
			}
		}
		
		private void sendGetDeviceData (SortedList hostData)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendGetDeviceData");
				pendingRequest.setSortedListParameter(hostData);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendGetDeviceData(Loginname, Password, hostData);
			}
		}
		
		private void sendGetDeviceCommands (string hostId)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendGetDeviceCommands");
				pendingRequest.setStringParamter(hostId);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendGetDeviceCommands(Loginname, Password, hostId);
			}
		}
		
		private void sendNewDeviceCommand (SortedList hostAndShow)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendNewDeviceCommand");
				pendingRequest.setSortedListParameter(hostAndShow);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendNewDeviceCommand(Loginname, Password, hostAndShow);
			}
		}
		
		private void sendDeleteDevice (string hostId)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendDeleteDevice");
				pendingRequest.setStringParamter(hostId);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendDeleteDevice(Loginname, Password, hostId);
			}
		}
		
		/// <summary>
		/// The address is the only argument; no stored credentials are sent with this request.
		/// </summary>
		private void sendResetUserPassword (String Emailadresse)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendResetUserPassword");
				pendingRequest.setStringParamter(Emailadresse);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendResetUserPassword(Emailadresse);
			}		
		}
	
		/// <summary>
		/// Statistics are sent without credentials and are queued like the other requests while a
		/// check runs.
		/// </summary>
		private void sendSaveStatistics (SortedList statistics)
		{
			if (checkIsOnlineIsRunning)
			{
				PendingRequest pendingRequest = new PendingRequest();
				pendingRequest.setFunction("sendSaveStatistics");
				pendingRequest.setSortedListParameter(statistics);
				this.pendingRequests.Add(this.pendingRequestKey++, pendingRequest);
			}
			else
			{
				activeMsServer.sendSaveStatistics(statistics);
			}		
		}
	
		
		/// <summary>
		/// Handles IS_ONLINE. It iterates over a copy of the queued values because each entry is
		/// removed from pendingRequests before it is handled. The int keys make the order match the
		/// order of queueing. With onlineStatus true each request is re-sent by name; with false
		/// each is dropped, and only stop and delete recording report a failure to their listeners.
		/// </summary>
		private void performPendingRequests (bool onlineStatus, DateTime now, String version)
		{
			RalvavioDebug.Log (TAG + " performPendingRequests()");
			
			if (onlineStatus)
			{
				foreach (PendingRequest pendingRequest in new ArrayList(this.pendingRequests.Values))
				{
					RalvavioDebug.Log (TAG + " performPendingRequest: " + pendingRequest.getFunction());
					
					// Each entry is removed before it is handled, so after either branch none of
					// the requests in the copy remains queued.
					this.pendingRequests.RemoveAt(this.pendingRequests.IndexOfValue(pendingRequest));
					
					String function = pendingRequest.getFunction();
					
					if (function == "sendRegistrationDataUpdate")
					{
						sendRegistrationDataUpdate();
					}
					else if (function == "sendCurrentTariffOptions")
					{
						sendCurrentTariffOptions(pendingRequest.getSortedListParameter());
					}
					else if (function == "sendCurrentTariffPacket")
					{
						sendCurrentTariffPacket(pendingRequest.getSortedListParameter());
					}
					
					else if (function == "sendRecordShow")
					{
						sendRecordShow(pendingRequest.getSortedListParameter());
					}
					else if (function == "sendGetShowData")
					{
						sendGetShowData();
					}
					else if (function == "sendStopRecording")
					{
						sendStopRecording(pendingRequest.getStringParameter());
					}
					else if (function == "sendDeleteRecording")
					{
						sendDeleteRecording(pendingRequest.getStringParameter());
					}
					else if (function == "sendPrepareDownload")
					{
						sendPrepareDownload(pendingRequest.getStringParameter());
					}
					else if (function == "sendGetDeviceData")
					{
						sendGetDeviceData(pendingRequest.getSortedListParameter());
					}
					else if (function == "sendGetDeviceCommands")
					{
						sendGetDeviceCommands(pendingRequest.getStringParameter());
					}
					else if (function == "sendNewDeviceCommand")
					{
						sendNewDeviceCommand(pendingRequest.getSortedListParameter());
					}
					else if (function == "sendDeleteDevice")
					{
						sendDeleteDevice(pendingRequest.getStringParameter());
					}
					else if (function == "sendResetUserPassword")
					{
						sendResetUserPassword(pendingRequest.getStringParameter());
					}
					else if (function == "sendSaveStatistics")
					{
						sendSaveStatistics(pendingRequest.getSortedListParameter());
					}
				}
			}
			else
			{
				// Reached when checkIsOnline found no candidate server and raised IS_ONLINE with
				// false.
				foreach (PendingRequest pendingRequest in new ArrayList(this.pendingRequests.Values))
				{
					RalvavioDebug.Log (TAG + " performPendingRequest: " + pendingRequest.getFunction());
					
					this.pendingRequests.RemoveAt(this.pendingRequests.IndexOfValue(pendingRequest));
					
					String function = pendingRequest.getFunction();
					
					if (function == "sendRegistrationDataUpdate")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendCurrentTariffOptions")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendCurrentTariffPacket")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendRecordShow")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendGetShowData")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendStopRecording")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
						
						// The failure reply carries the queued recording id and an empty end date,
						// so listeners can match it to their request.
						if (_SIGNALS.Instance.RECEIVED_STOP_RECORDING_SIGNAL != null) 
						{
							_SIGNALS.Instance.RECEIVED_STOP_RECORDING_SIGNAL(false, pendingRequest.getStringParameter(), String.Empty, "Error sendStopRecording() failed, no management server found");
						}
					}
					else if (function == "sendDeleteRecording")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
						
						if (_SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL != null)
						{
							_SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL(false, pendingRequest.getStringParameter(), "Error: sendDeleteRecording() failed, no management server found");
						}
					}
					else if (function == "sendPrepareDownload")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendGetDeviceData")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendGetDeviceCommands")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendNewDeviceCommand")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendDeleteDevice")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendResetUserPassword")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
					else if (function == "sendSaveStatistics")
					{
						RalvavioDebug.Log (TAG + " SEND SIGNAL TO INDICATE THAT THE OPERATION HAS FAILED!!");
					}
				}
			}
		}
		
		/// <summary>
		/// Builds the candidates for one round. It clears the list first so that nothing carries
		/// over between rounds, then adds each server whose last check is old enough, measured
		/// against local time plus timerOffsetInSec.
		/// </summary>
		private void createCheckList ()
		{
			RalvavioDebug.Log (TAG + " createCheckList() ");
			
			this.checkList.Clear ();
 			
			foreach (ManagementServer item in this.MsServers) 
			{
				// determine of a server is to be checked, we use
				// the interCheckInterval variable to step checks:
				// - the next check will be triggered when the elapsed
				//   time since the last check is higher than interCheckInterval

				DateTime now = System.DateTime.Now.AddSeconds(this.timerOffsetInSec);
				
				// The one-second slack means that with a threshold of 3600 a server last checked
				// 3599 seconds ago qualifies and one checked 3598 seconds ago does not.
				if ((now.Subtract(item.getLastCheck()).TotalSeconds) >= (this.interCheckInterval - 1))
				{
					checkList.Add (item);
				}
			}
		}
		
		/// <summary>
		/// Elapsed handler for onlineCheckTimer. System.Timers.Timer raises Elapsed on a
		/// thread-pool thread, so the check runs off the thread that armed the timer.
		/// </summary>
		public void checkIsOnline (System.Object source, ElapsedEventArgs e) 
		{
			checkIsOnline ();
		}
		
		/// <summary>
		/// Starts one check round. It stops the timer, marks the check as running, builds the
		/// candidate list and pings one random candidate, whose reply comes back through
		/// isOnlineSlot. When no server qualifies, it reports offline and tries again after 60
		/// seconds.
		/// </summary>
		public void checkIsOnline ()
		{
			RalvavioDebug.Log (TAG + " checkIsOnline() " + System.DateTime.Now);
			
			// while we are checking, the timer is disabled
			this.onlineCheckTimer.Stop ();
			
			// The flag stays set until isOnlineSlot runs. The no-candidate branch below does not
			// clear it, so requests keep being queued until a later ping gets a reply.
			checkIsOnlineIsRunning = true;
			
			// we iterate over known servers and check if their last check was
			// before 'interCheckInterval' seconds - these servers are put into 'checkList', the ArrayList
			
			createCheckList();
			
			RalvavioDebug.Log (TAG + " checkIsOnline() returned from createchecklist");
			RalvavioDebug.Log (TAG + " checkIsOnline() "  + checkList.Count);

			if (checkList.Count > 0)
			{
				// we get a random item in the list
				RalvavioDebug.Log (TAG + " checkIsOnline() sendPingTest");
				// Random.Next(n) returns a value from 0 to n-1; for three candidates that is 0, 1
				// or 2.
				int pos = generator.Next(checkList.Count);
				
				// and send a ping request
				
				RalvavioDebug.Log (TAG + " checkIsOnline() sendPingTest in " + pos);
				// From here on every outgoing request that is not queued goes to this server,
				// whether or not its ping succeeds.
				activeMsServer = (ManagementServer) checkList[pos];
				
				RalvavioDebug.Log (TAG + " checkIsOnline() sendPingTest removeat");
				checkList.RemoveAt(pos);
				
				RalvavioDebug.Log (TAG + " checkIsOnline() sendPingTest call sendping");
				// The timer stays stopped until the reply reaches isOnlineSlot.
				activeMsServer.sendPingTest();

				RalvavioDebug.Log (TAG + " checkIsOnline() sendPingTest done");
			} 
			else
			{
				// no management server was found with the last check before 'interCheckInterval',
				// we signal that no management server is online.
				
				if (_SIGNALS.Instance.IS_ONLINE != null) 
				{
					// Raising IS_ONLINE with false also runs performPendingRequests, which drops
					// the queued requests.
					_SIGNALS.Instance.IS_ONLINE(false, System.DateTime.Now, String.Empty);
				}
				
				if (_SIGNALS.Instance.IS_AUTHENTICATED != null) 
				{
					// Listeners are also told that authentication is lost, with a null lastUpdate,
					// just as isRegisteredSlot does for an unregistered user.
					_SIGNALS.Instance.IS_AUTHENTICATED(false, null);
				}
				
				this.statusIsOnline = false;
				// 60 seconds gives an interval of 60000 ms, and the next round also uses 60 as the
				// age threshold in createCheckList.
				this.interCheckInterval = offlineInterCheckInterval;
				
				this.onlineCheckTimer.Interval = this.interCheckInterval * 1000;
			
				RalvavioDebug.Log(TAG + " schedule next checkIsOnline() " + interCheckInterval);
				this.onlineCheckTimer.Start ();
			}
		}
	}
}
