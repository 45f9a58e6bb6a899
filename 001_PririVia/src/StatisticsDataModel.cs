/*
 * Records usage events as rows in a local "temp" table and hands them on as a batch when asked.
 * writeEntry stamps each event text with the current customer number and the local time, and
 * stores the text base64-encoded. sendStatisticData runs on EPG_DATA_READY: it reads older rows
 * back, decodes them and raises SEND_SAVE_STATISTICS. receivedSaveStatistics then deletes rows up
 * to the time stamp it is given. loadSettings must run first, because it supplies the LocalStorage
 * that every query uses, creates the table and loads logLevel and kundennummer. logLevel comes
 * from settings or registration data and decides, through makeConnections, which extra signals get
 * recorded.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Data;
using System.Net;

using Debugging;

namespace PririVia
{
	public class StatisticsDataModel
	{
		private static string TAG = "PririVia/StatisticsDataModel";
		
		/// <summary>
		/// Level 0 skips the load and save entries; levels 1 and 2 add signal subscriptions in
		/// makeConnections.
		/// </summary>
		private int logLevel;
		/// <summary>
		/// Customer number written into every stored row; "0" is the fallback when no number is
		/// known.
		/// </summary>
		private string kundennummer = "0";
		
		private LocalStorage localStorage;

		private bool _saveStatistics;
		
		/// <summary>
		/// Subscribes the always-on handlers at construction; the handlers that depend on logLevel
		/// are added later by makeConnections.
		/// </summary>
		public StatisticsDataModel()
		{
			RalvavioDebug.Log(TAG + ": StatisticsDataModel()");
			_SIGNALS.Instance.IS_REGISTERED += this.isRegisteredSlot;
			_SIGNALS.Instance.NEW_REGISTRATION_USER_DATA_RECEIVED += this.newRegistrationUserDataReceived;
			_SIGNALS.Instance.RECEIVED_SAVE_STATISTICS += this.receivedSaveStatistics;
			_SIGNALS.Instance.LOAD_SETTINGS += this.loadSettings;
			_SIGNALS.Instance.SAVE_SETTINGS += this.saveSettings;
			_SIGNALS.Instance.EPG_DATA_READY += this.sendStatisticData;
		}

		public bool SaveStatistics()
		{
			return _saveStatistics;
		}
		
		public void loadSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(TAG + ": loadSettings()");
			this.localStorage = localStorage;

			// An empty stored value starts logging at level 0; any other value must parse as a
			// 16-bit integer, or Convert throws.
			string result = localStorage.getSetting("StatisticsDataModel.logLevel");
			if (result == string.Empty)
			{
				logLevel = 0;
			}
			else
			{
				logLevel = Convert.ToInt16(result);
			}
			
			localStorage.iDbCommand.CommandText = "SELECT Kundennummer FROM registrationData";
			IDataReader resultSetRegistration = localStorage.iDbCommand.ExecuteReader();
						
			// If several registration rows exist, the last one read sets kundennummer; with none,
			// the previous value stays.
			while (resultSetRegistration.Read()) 
			{
				kundennummer = resultSetRegistration.GetString(0);
				RalvavioDebug.Log(TAG + " Kundennummer: " + resultSetRegistration.GetString(0));
			}
			resultSetRegistration.Close();

			// The temp table must exist before the writeEntry below and before any later insert or
			// select.
			if (!localStorage.tableExists("temp"))
			{
				localStorage.iDbCommand.CommandText = "CREATE TABLE temp (number VARCHAR(20), timeStamp DATETIME, message VARCHAR(255))";
				localStorage.iDbCommand.ExecuteNonQuery();				
			}			
				
			if (logLevel > 0)
			{
				writeEntry("loadSettings");
			}
		}

		public void makeConnections(int logLevel)
		{
			RalvavioDebug.Log(TAG + ": makeConnections()");

			// The thresholds are cumulative: level 2 runs both the level-2 and level-1 blocks and
			// subscribes five handlers, while levels 3 to 5 only add log lines.
			if(logLevel >= 5)
			{
				RalvavioDebug.Log(TAG + "logLevel >= 5");
			} 
			if(logLevel >= 4)
			{
				RalvavioDebug.Log(TAG + "logLevel >= 4");
			} 
			if(logLevel >= 3)
			{
				RalvavioDebug.Log(TAG + "logLevel >= 3");
			} 
			if(logLevel >= 2)
			{
				RalvavioDebug.Log(TAG + "logLevel >= 2");
				_SIGNALS.Instance.SEND_RECORD_SHOW += this.sendRecordShow;
				_SIGNALS.Instance.RECEIVED_RECORD_SHOW_SIGNAL += this.receivedRecordShowSignal;
				_SIGNALS.Instance.SEND_DELETE_RECORDING += this.sendDeleteRecording;
				_SIGNALS.Instance.RECEIVED_DELETE_RECORDING_SIGNAL += this.receivedDeleteRecordingSignal;
	
			} 
			if(logLevel >= 1)
			{
				RalvavioDebug.Log(TAG + "logLevel >= 1");
				_SIGNALS.Instance.HAS_LIVE_TV += this.hasLiveTv;
			}
			
		}
		
		public void isRegisteredSlot(bool isRegistered, string Loginname, string Password)
		{
			RalvavioDebug.Log(TAG + ": isRegisteredSlot()");		
			// Only logs; the host name goes to the console and is not stored.
			if(isRegistered)
			{	
				RalvavioDebug.Log(TAG + ": isRegistered");		
				string host_name = Dns.GetHostName();
			
				Console.WriteLine("Computer name: " + host_name);	
			}
			else
			{
				RalvavioDebug.Log(TAG + ": not isRegistered");		
				
			}
		}
		
		public void newRegistrationUserDataReceived(bool auth, SortedList registrationData)
		{
			// Data without auth is ignored entirely, including its logLevel and customer number.
			if (auth)
			{
			    if (registrationData.Contains("logLevel"))
			    {
    				string result = registrationData["logLevel"].ToString();			
    				// TryParse sets logLevel to 0 when the value is not an integer, so a bad value
    				// turns the extra subscriptions off.
    				bool converted = Int32.TryParse(result, out logLevel);
    				RalvavioDebug.Log(TAG + "newRegistrationUserDataReceived, logLevel:" + result);  				
			    }
			    
			    // Reset first so that an earlier number is not carried over when the new data has
			    // none.
			    kundennummer = "0";
			    if (registrationData.Contains("Kundennummer"))
				{
					kundennummer = registrationData["Kundennummer"].ToString();					
				}
			    
				// The entry below is written whatever the level turns out to be.
				makeConnections(logLevel);
				writeEntry("newRegistrationUserDataReceived: " + kundennummer);								
				
			}			
		}
		
		public void saveSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(TAG + ": saveSettings()");
			localStorage.setSetting("StatisticsDataModel.logLevel", logLevel.ToString());
			if(logLevel > 0)
			{
				writeEntry("saveSettings");
			}
		}
		
		public void playChannel(string channel)
		{	
			writeEntry("playChannel: " + channel);
				
		}
		
		public void updateRegistrationDataSignal(SortedList data)
		{
			kundennummer = "0";
		    if (data.Contains("Kundennummer"))
			{
				kundennummer = data["Kundennummer"].ToString();					
			}
			else
			{
				RalvavioDebug.Log (TAG + "0: StatisticsDataModel::updateRegistrationDataSignal");

			}
			writeEntry("updateRegistrationDataSignal: " + kundennummer);
				
		}
		
		public void hasLiveTv(bool liveTv)
		{			
			if(liveTv)
			{
				writeEntry("hasLiveTv: yes");		
			}
			else
			{
				writeEntry("hasLiveTv: no");					
			}
		}
		
		
		public void sendRecordShow(SortedList show)
		{
			string title = "unknown";
			if (show.Contains("title"))
			{
				title = show["title"].ToString();
			}
			writeEntry("sendRecordShow: " + title);
			
		}
		
		public void receivedRecordShowSignal(bool success, string message, string recShowId, string showId)
		{
			if (!success)
			{
				writeEntry("receivedRecordShowSignal: failed, " + recShowId + ", " + message);					
			} else
			{
				writeEntry("receivedRecordShowSignal: ok, " + recShowId + ", " + showId);	
			}
		}
		
		public void sendDeleteRecording(string recShowId)
		{
			writeEntry("sendDeleteRecording: " + recShowId);
		}
		
		public void receivedDeleteRecordingSignal(bool success, string recshowid, string message)
		{
			if (success)
			{
				writeEntry("receivedDeleteRecordingSignal: deleted, " + recshowid );					
			}
			else
			{
				writeEntry("receivedDeleteRecordingSignal: not deleted, " + recshowid + ", " + message);														
			}
		}
		
		public void playRecordedShow(string filename, float position)
		{
			writeEntry("playRecordedShow: " + filename);			
		}
		
		public void newTextpage(int page)
		{
			writeEntry("newTextpage: " + page.ToString());				
		}
		
		public void mainEpgDataReady()
		{
			writeEntry("mainEpgDataReady");				
		}
		
		public void changeLanguageSetting(string language)
		{
			writeEntry("changeLanguageSetting: " + language);				
		}
		
		public void newFavouriteName(string favourit)
		{
			writeEntry("newFavouriteName: " + favourit);				
		}
		
		public void sendStatisticData()
		{		
			RalvavioDebug.Log(TAG + ": sendStatisticData()");
			SortedList parent = new SortedList();
			SortedList entry = new SortedList();
			
			// Only rows stamped strictly before this moment are sent; the fixed-width, zero-padded
			// format makes text comparison follow time order, matching writeEntry.
			string stopData = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

			
			String hostId = Dns.GetHostName();
			string commandSelect = "SELECT number,timeStamp,message FROM temp WHERE timeStamp < '" + stopData + "' ORDER BY timeStamp";			
			localStorage.iDbCommand.CommandText = commandSelect;
			IDataReader resultSetSelect = localStorage.iDbCommand.ExecuteReader();
			
			int cnt = 0;
			while (resultSetSelect.Read()) 
			{
				cnt++;
				string number = resultSetSelect.GetString(0);
				DateTime timeStamp = resultSetSelect.GetDateTime(1);
					
				string dataTimeStamp = timeStamp.ToString("yyyy-MM-ddTHH:mm:ss");
				

				string message = resultSetSelect.GetString(2);
				
				entry = new SortedList();
				entry.Add ("Kundennummer", number);
				entry.Add ("hostId", hostId);
				entry.Add ("timeStamp", dataTimeStamp);
				
				// Reverses the base64 encoding applied in writeEntry to recover the original UTF-8
				// text.
				byte[] bytes = System.Convert.FromBase64String(message);
				string strDecoded = System.Text.Encoding.UTF8.GetString(bytes);
				
				entry.Add("message", strDecoded);
				
				// Keys sort as strings in the SortedList, so with ten or more rows statEntry10
				// comes before statEntry2.
				parent.Add("statEntry"+cnt, entry);

			}		 
			
			resultSetSelect.Close();
			RalvavioDebug.Log(TAG + ": SEND_SAVE_STATISTICS: " + parent.Count);
			// Nothing is raised when no rows matched or the signal has no subscribers.
			if ((parent.Count > 0) && (_SIGNALS.Instance.SEND_SAVE_STATISTICS != null))
			{
				_SIGNALS.Instance.SEND_SAVE_STATISTICS(parent);
			}
		}
		
		public void receivedSaveStatistics(string timeStamp)		
		{
			RalvavioDebug.Log(TAG + "StatisticsDataModel::receivedSaveStatistics" + timeStamp);
			
			// The delete uses <= where the send uses <, so a row exactly at the returned stamp is
			// removed too; the incoming stamp is quote-escaped.
			string commandDelete = "DELETE FROM temp WHERE timeStamp <= '" + escapeSql(timeStamp) + "'";			
			localStorage.iDbCommand.CommandText = commandDelete;
			localStorage.iDbCommand.ExecuteNonQuery();
		}
		
		public void writeEntry(string entry)
		{			
			RalvavioDebug.Log(TAG + ": writeEntry()");
			
			// Base64 output contains only letters, digits, '+', '/' and '=', so the message needs
			// no quote escaping, and any text, quotes and line breaks included, survives storage.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(entry);
            
			String strEncoded;
			try
			{
		        strEncoded = Convert.ToBase64String(bytes, 0, bytes.Length);
			}
			catch (ArgumentNullException) {
				Console.WriteLine("Binary data array is null.");
				return;
			}
			
			
			// Local time at second precision; two entries written in the same second share a time
			// stamp.
			DateTime time = DateTime.Now;
			string sqlDate = time.ToString("yyyy-MM-ddTHH:mm:ss");
		
		
			// Requires localStorage from loadSettings; before that, the command access throws on
			// null.
			string commandInsert = "INSERT INTO temp (number, timeStamp, message) VALUES('" + escapeSql(kundennummer) + "', '" + sqlDate + "', '" + strEncoded + "')";
			localStorage.iDbCommand.CommandText = commandInsert;
			localStorage.iDbCommand.ExecuteNonQuery();
		}
		
		private static string escapeSql(string value)
		{
			// Doubles each single quote so that the value fits inside a quoted SQL literal, e.g.
			// it's becomes it''s; null is returned unchanged.
			return value == null ? value : value.Replace("'", "''");
		}
		
	}
}
