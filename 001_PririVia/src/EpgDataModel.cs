/*
 * Buffers programme-guide shows as they arrive, then writes each buffered batch into the SQLite
 * table epgdata on a background thread. The data model subscribes to app-wide signals:
 * LOAD_SETTINGS and SAVE_SETTINGS restore and persist its settings, IS_ONLINE starts a timer that
 * asks for new guide data, and HAS_NEW_EPG_SHOW delivers shows one at a time, with null as the end
 * marker. After each end marker, a writer thread takes the buffer, deletes old and overlapping
 * rows, inserts the shows in one transaction, and reports progress through EPG_DATABASE_ENTRIES
 * and completion through EPG_DATA_READY. The LockStamp setter can pause the writer for 500 ms at a
 * time.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Data;
using System.Threading;
using Mono.Data.SqliteClient;

namespace PririVia
{

public class EpgDataModel {
	private static string TAG = "PririVia/EpgDataModel";
	/// <summary>
	/// True between loadSettings and saveSettings. The writer loop stops inserting once this turns
	/// false.
	/// </summary>
	private bool isRunning = false;
	/// <summary>
	/// Set only after a writer thread has committed a batch. It stays false until the first batch
	/// is written.
	/// </summary>
	private bool _dataBaseReady=false;

	/// <summary>
	/// Static counter that is never reset. It gives each incoming show a unique, rising key, so the
	/// SortedList keeps shows in arrival order.
	/// </summary>
	public static int showCount = 0;

	private LocalStorage localStorage;

	private DateTime lastUpdateCheck;
	private System.Timers.ElapsedEventHandler checkIsOnlineEventHandler;
	private System.Timers.Timer startTestTimer;
	private DateTime currentServerTime;
	private string favouritename;
	private TimeSpan timerOffset;
	
	public Thread epgThread;

	/// <summary>
	/// Written by LockStamp and cleared by the writer thread. It is volatile so the writer's wait
	/// loop sees the change.
	/// </summary>
	private volatile bool _databaseLocked = false;
	private DateTime _lockStamp;

	/// <summary>
	/// Maps showCount to one show's SortedList of columns. Guarded by pendingShowsLock, because the
	/// writer swaps it for a new list while shows keep arriving.
	/// </summary>
	SortedList pendingShows = new SortedList();
	private readonly object pendingShowsLock = new object();
	/// <summary>
	/// Lets only one writer thread run databaseTask at a time.
	/// </summary>
	private readonly object writeLock = new object();
	/// <summary>
	/// Length of a pause in milliseconds, measured from the last LockStamp value.
	/// </summary>
	private float _msLockInterval = 500f;
	
	public EpgDataModel() {
		Debugging.RalvavioDebug.Log(TAG + ": EpgDataModel()");
		_SIGNALS.Instance.LOAD_SETTINGS += loadSettings;
		_SIGNALS.Instance.SAVE_SETTINGS += saveSettings;
		_SIGNALS.Instance.IS_ONLINE += receivedIsOnline;
		_SIGNALS.Instance.HAS_NEW_EPG_SHOW += updateEpgData;
		_SIGNALS.Instance.NEW_FAVOURITE_NAME += updateFavouriteName;
		_lockStamp = DateTime.Now;
	}

	public bool DataBaseReady()
	{
		return _dataBaseReady;
	}
	
	/// <summary>
	/// Each assignment makes the writer wait until 500 ms have passed since this stamp before it
	/// handles its next show.
	/// </summary>
	public DateTime LockStamp
	{
		set
		{
			_lockStamp = value;
			_databaseLocked = true;
		}
	}
			
	/// <summary>
	/// Runs when LOAD_SETTINGS fires, so localStorage must be set here before any online signal or
	/// batch uses it.
	/// </summary>
	public void loadSettings(LocalStorage localStorage) {
		Debugging.RalvavioDebug.Log(TAG + ": loadSettings()");
		this.localStorage = localStorage;
		isRunning = true;
		

		string storedTimestamp = localStorage.getSetting("EpgDataModel.lastUpdateCheck");
		if (storedTimestamp != string.Empty) {
			System.Globalization.CultureInfo invCulture = System.Globalization.CultureInfo.InvariantCulture;
			string format = "yyyy-MM-dd HH:mm:ss";
			lastUpdateCheck = DateTime.ParseExact(storedTimestamp, format, invCulture);
			Debugging.RalvavioDebug.Log(TAG + "  lastUpdateCheck from storedTimeStamp: " + lastUpdateCheck.ToString());
		}
		else {
			// With no stored value, the last check defaults to one year before now.
			lastUpdateCheck = DateTime.Now.AddYears(-1);
		}

			favouritename = localStorage.getSetting("EpgDataModel.favouritename");
		if (favouritename == string.Empty) {
			favouritename = "Live-TV";
		}
			

		if (!localStorage.tableExists("epgdata")) {
			localStorage.iDbCommand.CommandText = "CREATE TABLE epgdata (showid INTEGER, channelid INTEGER, startdate DATETIME, enddate DATETIME, title VARCHAR(255), subtitle VARCHAR(1024), content VARCHAR(4096), lantarenid INTEGER)";
			localStorage.iDbCommand.ExecuteNonQuery();
		}
			// This object also listens to NEW_FAVOURITE_NAME (subscribed in the constructor), so
			// it receives its own broadcast along with the other listeners.
			if (_SIGNALS.Instance.NEW_FAVOURITE_NAME != null) {
				_SIGNALS.Instance.NEW_FAVOURITE_NAME(favouritename);
			}
	}
		
	public void saveSettings(LocalStorage localStorage) {
		Debugging.RalvavioDebug.Log(TAG + ": saveSettings()");
		isRunning = false;
		localStorage.setSetting("EpgDataModel.lastUpdateCheck", lastUpdateCheck.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
		localStorage.setSetting("EpgDataModel.favouritename", favouritename);
		Debugging.RalvavioDebug.Log(TAG + ": EpgDataModel::saveSettings EpgDataModel.lastUpdateCheck:" + lastUpdateCheck);
		
	}

	
	/// <summary>
	/// Runs on epgThread. It swaps the pending buffer under its lock, so updateEpgData can keep
	/// buffering while this batch is written.
	/// </summary>
	private void databaseTask()
	{
		lock (writeLock) {
		SortedList batch;
		lock (pendingShowsLock) {
			batch = this.pendingShows;
			this.pendingShows = new SortedList();
		}
		DateTime correctedServerTime = DateTime.Now.Add(timerOffset);
		// Shows that ended more than 48 hours before the corrected time count as expired. This
		// text uses a year-first layout, so comparing strings orders them by time.
		string startTime = correctedServerTime.AddHours(-48).ToString("yyyy-MM-ddTHH:mm");
		Debug.LogWarning(TAG + ": startTime = " + startTime);
		Debugging.RalvavioDebug.Log(TAG + ": startTime = " + startTime);
		//remove shows that have already been broadcasted
		var cmdDeleteOverlapping = (SqliteCommand)localStorage.DBConnection.CreateCommand();
		Debug.Log(TAG + 1);
		var cmdInsert = (SqliteCommand)localStorage.DBConnection.CreateCommand();
		Debug.Log(TAG + 2) ;
		var cmdDelete = (SqliteCommand)localStorage.DBConnection.CreateCommand();
		Debug.Log(TAG + 3) ;
				
		IDbDataParameter showIdParam = new SqliteParameter("@showid", DbType.Int32);
		IDbDataParameter channelIdParam = new SqliteParameter("@channelid", DbType.Int32);
		IDbDataParameter startDateParam = new SqliteParameter("@startdate", DbType.DateTime);
		IDbDataParameter endDateParam = new SqliteParameter("@enddate", DbType.DateTime);
		IDbDataParameter titleParam = new SqliteParameter("@title", DbType.String, 255);
		IDbDataParameter subtitleParam = new SqliteParameter("@subtitle", DbType.String, 1024);
		IDbDataParameter contentParam = new SqliteParameter("@content", DbType.String, 4096);
		IDbDataParameter lantarenIdParam = new SqliteParameter("@lantarenid", DbType.Int32);

		
		cmdDelete.CommandText = "DELETE FROM epgdata WHERE enddate<'" + startTime + "'";
		// Removes stored shows on the same channel whose start falls in [start, end) or whose end
		// falls in (start, end]. For a new show from 20:00 to 21:00, rows from 20:30 to 21:30 and
		// from 19:30 to 20:15 are deleted. A row from 19:00 to 22:00 is kept, because neither of
		// its bounds lies inside the new show.
		cmdDeleteOverlapping.CommandText = "DELETE FROM epgdata WHERE channelid=@channelid AND ((startdate >= (@startdate) AND startdate < (@enddate)) OR (enddate > (@startdate) AND enddate <= (@enddate)))";
		// channelIdParam, startDateParam and endDateParam are shared with cmdInsert, and
		// Parameters[0..2] below follow this Add order.
		cmdDeleteOverlapping.Parameters.Add(channelIdParam);
		cmdDeleteOverlapping.Parameters.Add(startDateParam);
		cmdDeleteOverlapping.Parameters.Add(endDateParam);
		cmdInsert.CommandText = "INSERT INTO epgdata(showid, channelid, startdate, enddate, title, subtitle, content, lantarenid) VALUES (@showid, @channelid, @startdate, @enddate, @title, @subtitle, @content, @lantarenid)";
		cmdInsert.Parameters.Add(showIdParam);
		cmdInsert.Parameters.Add(channelIdParam);
		cmdInsert.Parameters.Add(startDateParam);
		cmdInsert.Parameters.Add(endDateParam);
		cmdInsert.Parameters.Add(titleParam);
		cmdInsert.Parameters.Add(subtitleParam);
		cmdInsert.Parameters.Add(contentParam);
		cmdInsert.Parameters.Add(lantarenIdParam);

		
		int insertcount = 0;
		int receivecount = 0;
		IDbTransaction trans  = localStorage.DBConnection.BeginTransaction();
		Debug.Log(TAG + 4 );
		cmdDelete.ExecuteNonQuery();
		Debug.Log(TAG + 5);
		// Each element of batch is one show's column map, read by index in key order.
		for(int i = 0; i < batch.Count; i++) {
			if (isRunning) {
				if (_databaseLocked) {
					if (DateTime.Now.Subtract(_lockStamp).TotalMilliseconds >= _msLockInterval) {
							_databaseLocked = false;
					}
					else {
						// While the pause is still running, the loop spins on the same index
						// without moving on, until 500 ms have passed since _lockStamp.
						i--;
						continue;
					}
				}
				SortedList show = (SortedList)batch.GetByIndex(i);
				string channelId = show["channelid"].ToString();
				string startDate = show["startdate"].ToString();
				string endDate = show["enddate"].ToString();
				// Plain string comparison against startTime. Shows whose end text sorts at or
				// before it are skipped without being counted.
				if (endDate.CompareTo(startTime) > 0) {
					cmdDeleteOverlapping.Parameters[0].Value =  show["channelid"].ToString();
					cmdDeleteOverlapping.Parameters[1].Value =  show["startdate"].ToString();
					cmdDeleteOverlapping.Parameters[2].Value = show["enddate"].ToString();

					cmdDeleteOverlapping.Prepare();
					cmdDeleteOverlapping.ExecuteNonQuery();
						
					
					// All eight insert parameters are set again, including the three shared with
					// the overlap delete.
					cmdInsert.Parameters[0].Value = show["showid"].ToString();
					cmdInsert.Parameters[1].Value = show["channelid"].ToString();
					cmdInsert.Parameters[2].Value = show["startdate"].ToString();
					cmdInsert.Parameters[3].Value = show["enddate"].ToString();
					cmdInsert.Parameters[4].Value = show["title"].ToString();
					cmdInsert.Parameters[5].Value = show["subtitle"].ToString();
					cmdInsert.Parameters[6].Value = show["content"].ToString();
					cmdInsert.Parameters[7].Value = show["lantarenid"].ToString();
					cmdInsert.Prepare();
					cmdInsert.ExecuteNonQuery();
						
						insertcount++;
						receivecount++;
						
						// Progress is reported every 100 inserts. With 250 shows, it reports
						// 100*100/250 = 40 and then 80; the final 100 is sent after the commit.
						if (receivecount >= 100) {
							int percentage = 100 * insertcount / batch.Count;
							Debugging.RalvavioDebug.Log(TAG + ": percent inserted --->" + percentage);
							Debug.Log(TAG + ": percent inserted --->" + percentage);
							if(_SIGNALS.Instance.EPG_DATABASE_ENTRIES != null) {
								_SIGNALS.Instance.EPG_DATABASE_ENTRIES(percentage);
							}
							receivecount = 0;
						}
					
				}
			}
			else {
				break;
			}
		}
		
		// Reached both when the loop finishes and when it breaks because isRunning went false.
		// Rows inserted before the break are still committed.
		trans.Commit();
		Debug.Log(TAG + 8) ;
		if(_SIGNALS.Instance.EPG_DATABASE_ENTRIES != null) {
			_SIGNALS.Instance.EPG_DATABASE_ENTRIES(100);
		}
		Debug.Log(TAG + 9);
	    Debugging.RalvavioDebug.Log(TAG + ": all shows inserted ------->");
		Debug.Log(TAG + ": all shows inserted ------->");
		if (_SIGNALS.Instance.EPG_DATA_READY != null) {
			_SIGNALS.Instance.EPG_DATA_READY();
		}
		// The taken batch is emptied only after the commit; shows added while the thread runs
		// stay in the buffer for the next batch.
		batch.Clear();
		epgThread = null;
		_dataBaseReady = true;
		}
	}
	
	
	/// <summary>
	/// A non-null show is buffered under the next showCount key. Null marks the end of a delivery.
	/// </summary>
	public void updateEpgData(SortedList show) {
		Debug.Log(TAG + " updateEpgData");
		if (show != null) {
			showCount++;	
			lock (pendingShowsLock) {
				pendingShows.Add(showCount, show);
			}
		}
		else {
			//New thread for database
			Debug.Log(TAG + ": all shows received ------->" + Convert.ToString(pendingShows.Count));
			// Each end marker starts a new writer thread; writers run one at a time, each on the
			// shows buffered before it started.
			epgThread = new Thread(databaseTask);
			epgThread.Start();
		}
	}

	public void updateFavouriteName(string newFavouriteName) {
		favouritename = newFavouriteName;
	}
		
	/// <summary>
	/// Timer callback. While the channel data model is not ready, it returns and leaves the timer
	/// running, so the check repeats every second.
	/// </summary>
	void startEpgUpdate(object source, System.Timers.ElapsedEventArgs e) {

		if (!ZenlaraInterface.Instance.channelDataModel.DataBaseReady())
			return;

		((System.Timers.Timer)source).Stop();
		// timerOffset is the gap between now and the server time from the last online signal.
		// databaseTask adds it to the clock.
		timerOffset = DateTime.Now.Subtract(currentServerTime);
		DateTime correctedServerTime = DateTime.Now.Add(timerOffset);
		Debugging.RalvavioDebug.Log(TAG + ": update the EPG data");
		string cmdSelect="SELECT max(showid) FROM epgdata";
		localStorage.iDbCommand.CommandText = cmdSelect;
		// The highest stored showid is sent with SEND_EPG_CHECK, and it stays 0 if the reader
		// yields no row.
		IDataReader dr = localStorage.iDbCommand.ExecuteReader();
		//update only if new data available, check how much shows
		int showidcount = 0;
		while (dr.Read()) {
			showidcount = dr.GetInt32(0);
		}
		Debugging.RalvavioDebug.Log(TAG + ": initiating EPG update with SIGNAL sendEpgCheck(" + Convert.ToString(showidcount) + ")");
		if (_SIGNALS.Instance.SEND_EPG_CHECK != null) {
			_SIGNALS.Instance.SEND_EPG_CHECK(Convert.ToString(showidcount));
		}
		lastUpdateCheck = correctedServerTime;
	}
		
	/// <summary>
	/// Each online signal stops any earlier timer and starts a new one-second timer. Only the
	/// newest timer can trigger startEpgUpdate.
	/// </summary>
	public void receivedIsOnline(bool isOnline, System.DateTime serverTime, string version) {
		if (isOnline) {
			currentServerTime = serverTime;
			//startEpgUpdate in 1 second
			checkIsOnlineEventHandler = new System.Timers.ElapsedEventHandler(this.startEpgUpdate); 
			if (startTestTimer != null) {
				startTestTimer.Stop();
			}
			startTestTimer = new System.Timers.Timer();
			startTestTimer.Interval = 1000l;
			startTestTimer.Elapsed += checkIsOnlineEventHandler; 
			startTestTimer.Enabled = true;
			startTestTimer.Start();
		}
	}
}
}
