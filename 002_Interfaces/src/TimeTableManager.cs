using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Watchdog;
using Watchdog.Commands;

	/// <summary>
	/// Time table manager ensures that it switches programms/time periodically at the time limit
	/// which was defined by user.
	/// </summary>
	public class TimeTableManager : MonoBehaviour 
	{
		private static TimeTableManager _instance;
		private static List<TimeTableEntry> _timeTable;
		private int _timetablePointer;
		private float _interval;
		private static string _timetableFilname = "timetable.xml";
		private string _outboxDirectory;
		private delegate void LoadingFinishedDelegate();
		private bool _isActive;
		private LoadingFinishedDelegate _loadingFinished;
		private bool _timeTableUpdateActive;


		/// <summary>
		/// Initializes the time table manager.
		/// </summary>
		/// <returns>The init.</returns>
		public IEnumerator Init()
		{
			// Registers the singleton; GetInstance returns null until Init has run.
			_instance = this;
			_timeTable = new List<TimeTableEntry>();
			// Default check period of one second; SetInterval only takes effect on the next
			// StartPeriodicalCheck.
			_interval = 1.0f; //the time interval in sec the timetable is checked periodically
			_outboxDirectory = Guard.OutboxDirectory;
			_loadingFinished = null;
			//Load timetable xml
			yield return StartCoroutine(LoadTimeTable());
		}


		/// <summary>
		/// Sets the interval of time in sec at which timetable is checked periodically
		/// </summary>
		/// <returns>The interval.</returns>
		/// <param name="interval">Interval.</param>
		public void SetInterval(float interval)
		{
			_interval = interval;
		}
		

		/// <summary>
		/// Loads the time table from file.
		/// </summary>
		/// <returns>The time table.</returns>
		private IEnumerator LoadTimeTable(string newTimetableFilename = null)
		{
			//set _timeTableUpdateActive to true
			_timeTableUpdateActive = true;
			//clear time table that it's empty for every new load
			_timeTable.Clear();
			//create path and file name 
			string timetableFile = _outboxDirectory + "/" + _timetableFilname;
			//if a new file is defined
			if(newTimetableFilename != null) 
			{
				timetableFile = _outboxDirectory + "/" + newTimetableFilename;
			}
			//replace \ from the path with /
			timetableFile = timetableFile.Replace("\\", "/");
			//remove / from the end of the path name
			if(timetableFile.EndsWith("/")) 
			{
				timetableFile = timetableFile.TrimEnd(new char[] {'/'});
			}
			//add the file protocol if no protocol is given
			if(!timetableFile.StartsWith("file:///") && !timetableFile.StartsWith("http://")) 
			{
				timetableFile = "file:///" + timetableFile;
			}
			//load timetable
			WWW www = new WWW(timetableFile);
			yield return www;
			//new timetable downloaded
			if (newTimetableFilename != null && String.IsNullOrEmpty(www.error)) 
			{
				//new path
				string oldFile = _outboxDirectory + "/" + _timetableFilname;
				string newFile = _outboxDirectory + "/" + newTimetableFilename;
				//remove old timetable
				if(File.Exists(oldFile)) 
				{
					File.Delete(oldFile);
				}
				//move new timetable
				File.Move(newFile,oldFile);
			}
			//check for errors while loading
			if(!String.IsNullOrEmpty(www.error))
			{
				// On a load error the callback never runs, so the periodic check stays cancelled
				// after an update.
				_timeTableUpdateActive = false;
				Guard.GetInstance().InitialisationError(www.error);
				yield break;
			}
			//encode from bytearray to ASCII so "<Timetable" can be matched
			string timetableTxt = Encoder.ConvertByteArrayToString(www.bytes, "<Timetable");

			// Null means the bytes could not be turned into text containing "<Timetable".
			if(timetableTxt == null) 
			{
				_timeTableUpdateActive = false;
				string errorMessage = timetableFile + " could not be read. " +
									  "Please check your file for any errors(encoding/should contain \"<Timetable\")";
				Guard.GetInstance().InitialisationError(errorMessage);
				yield break;
			}
			//parse xml
			XMLNode node = XMLParser.Parse(timetableTxt);
			//create timetableEntrys by parsing xml file
			CreateProgramms(node);
			//set timetable pointer to initial scene in time table
			InitializeTimeTable();
			//Callback function which calls a function which was assigned to it
			if(_loadingFinished != null) 
			{
				_loadingFinished();
			}
			//set update to false
			_timeTableUpdateActive = false;
		}

		/// <summary>
		/// A file without a Programms/Programm path yields an empty timetable.
		/// </summary>
		private void CreateProgramms(XMLNode node) 
		{
			XMLNodeList programmNodeList = node.GetNodeList("Timetable>0>Programms>0>Programm");
			if(programmNodeList == null) 
			{
				return;
			}
			foreach(XMLNode programmNode in programmNodeList) 
			{
				try 
				{
					CreateProgramm(programmNode);
				} 
				catch(Exception) 
				{
					string message = "Couldn't parse programm. Please check: " + _timetableFilname;
					LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error,message);
				}
			}
		}

		private void CreateProgramm(XMLNode programmNode) 
		{
			string programmName = 	programmNode.GetValue("@name");
			string rootSceneName = 	programmNode.GetValue("@root_playlist");
			string endingLevel = 	programmNode.GetValue("@ending_level");
			
			XMLNode startDateNode = programmNode.GetNode("StartDate>0");
			string startDate = startDateNode.GetValue("_text");
			//parse startdate
			string[] date = startDate.Split(new char[] { ';' });
			int year = 		System.Convert.ToInt32(date[0]);
			int month = 	System.Convert.ToInt32(date[1]);
			int day = 		System.Convert.ToInt32(date[2]);

			XMLNode startTimeNode = programmNode.GetNode("StartTime>0");
			string startTime = startTimeNode.GetValue("_text");
			//parse start time
			string[] time = startTime.Split(new char[] { ';' });
			int hour = 	System.Convert.ToInt32(time[0]);
			int minute = System.Convert.ToInt32(time[1]);
			int second = System.Convert.ToInt32(time[2]);
			//do not add if there is something abnormal
			if(year == 0 || month == 0 || day == 0) 
			{
				string message = "Couldn't parse programm: " + programmName + " Please check: " + _timetableFilname;
				LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error,message);
			} 
			else 
			{
				//create date time object
				try 
				{
					// An out-of-range value, such as month 13 or hour 25, or a bad ending level
					// lands in the catch and skips the entry.
					DateTime programmStartDateTime = new DateTime(year, month, day, 
					                                              hour, minute, second);
					TimeTableEntry timeTableEntry = new TimeTableEntry(programmName, rootSceneName, programmStartDateTime, Convert.ToInt16(endingLevel));
					_timeTable.Add(timeTableEntry);
				} 
				catch( Exception) 
				{
					string message = "Couldn't parse programm: " + programmName +" Please check: " + _timetableFilname;
					LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error,message);
				}
			}
		
		}	

		/// <summary>
		/// Initializes the time table according to now.
		/// </summary>
		private void InitializeTimeTable() 
		{
			// Moves the pointer to the latest entry whose start time has passed; if none has
			// passed it stays at 0. Example: starts at 8:00, 12:00 and 18:00, now 13:00, gives
			// pointer 1.
			_timetablePointer = 0;
			DateTime actDateTime = DateTime.Now;
			for (int i = 0; i < _timeTable.Count; i++) 
			{
				//act date greater or equal to this timetable entry
				if(System.DateTime.Compare(actDateTime,_timeTable[i].GetStartTime()) >= 0) 
				{
					//check that we do not get out of bounds if we reach the last element of the timetable
					if((_timeTable.Count-1) == _timetablePointer) 
					{
						break;
					}
					//act date greater or equal to next timetable entry increment pointer
					if(System.DateTime.Compare(actDateTime,_timeTable[i+1].GetStartTime()) >= 0) 
					{
						_timetablePointer++;
					}
				} 
				else 
				{
					break;
				}
			}
		}

		/// <summary>
		/// At most one program switch happens per tick; the pointer moves one step after each
		/// switch.
		/// </summary>
		private void CheckTimeTablePeriodically() 
		{
			//only if timetable contains scenes
			if(_timeTable.Count > 0) 
			{
				//lock table until check has completed
				lock(_timeTable) 
				{
					// Scanning from the pointer, the first entry already due is switched to, so
					// the entry at the pointer is switched again if it is already due.
					for(int i = _timetablePointer; i < _timeTable.Count; i++) 
					{
						DateTime actDateTime = DateTime.Now;
						//compare act time with next timetable entry
						if(System.DateTime.Compare(actDateTime,_timeTable[i].GetStartTime()) >= 0) 
						{
							//time reached switch programm
							string message = "Time reached to switch the programm to: " + _timeTable[i].GetProgrammName();
							LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info,message);
							//call command
							CommandManager.GetInstance().SwitchProgram(_timeTable[i], false);
							//increment counter for next timetable entry
							_timetablePointer++;
							break;
						}	
					}
				}
			}
		}

		private void LoadingFinished() 
		{
			//log
			LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info,"Finished updateting timetable.");
			//remove all assignments from delegate
			_loadingFinished = null;
			//call start periodical check
			StartPeriodicalCheck();
		}

		/// <summary>
		/// Updates the time table.
		/// </summary>
		public void UpdateTimeTable(string timetable = null)
		{
			//if act updating timetable return
			if(_timeTableUpdateActive) 
			{
				return;
			} 
			//cancel the periodical check
			CancelPeriodicalCheck();
			//assign callback function
			_loadingFinished = LoadingFinished;
			//reload time table
			StartCoroutine(LoadTimeTable(timetable));			
		}


		/// <summary>
		/// Cancels the periodical check.
		/// </summary>
		public void CancelPeriodicalCheck() 
		{
			// The flag keeps InvokeRepeating from being scheduled twice and makes stopping
			// idempotent.
			if(_isActive) 
			{
				_isActive = false;
				CancelInvoke("CheckTimeTablePeriodically");
				LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Stopping time table check.");
			}
			else 
			{
				LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't stop timetable check. Timetable isn't active.");
			}

		}

		/// <summary>
		/// Starts the periodical check.
		/// </summary>
		public void StartPeriodicalCheck() 
		{
			if(!_isActive) 
			{
				_isActive = true;
				// The first check runs one interval after starting, not immediately.
				InvokeRepeating("CheckTimeTablePeriodically", _interval, _interval);
				LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting time table check.");
			}
			else 
			{
				LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't start timetable check. Timetable check is already active.");
			}
		}

		/// <summary>
		/// Sets the time table.
		/// </summary>
		/// <param name="newTimeTable">New time table.</param>
		public void SetTimeTable(List<TimeTableEntry> newTimeTable)
		{
			// The pointer is kept, so it may be out of range for the new list until ResetTimetable
			// runs.
			lock(_timeTable) 
			{
				_timeTable = newTimeTable;
			}
		}

		/// <summary>
		/// Gets the time table.
		/// </summary>
		/// <returns>The time table.</returns>
		public List<TimeTableEntry> GetTimeTable()
		{
			// Returns a copy, so callers can change it without affecting the live table.
			List<TimeTableEntry> ttEntryList = new List<TimeTableEntry>();
			//lock the list to ensure nobody's modifying it.
			lock(_timeTable)
			{
				ttEntryList.AddRange(_timeTable);
			}
			return ttEntryList;
		}

		/// <summary>
		/// Gets the instance of time table manager singleton.
		/// </summary>
		/// <returns>The singleton instance.</returns>
		public static TimeTableManager GetInstance()
		{
			return _instance;
		}

		public void ResetTimetable() {
			InitializeTimeTable();
		}
	}
