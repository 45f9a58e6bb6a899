/*
 * Exposes the Zenlara recorder as a set of named commands. VerifyZenlaraCommand first checks a
 * command's parameter dictionary. The matching public method then reads its parameters, acts
 * through ZenlaraBackend.getInstance.Recorder, writes its result with SetVariableInDatabase and
 * invokes the caller's callback. The lookups of title, content, info text, watchability,
 * downloadability and server presence answer at once from the record found by its index.
 * RecordShow, DownloadRecording, StopDownload and server-side DeleteRecording instead keep the
 * caller's callback in the shared _CallbackMethod field and pass the backend a completion method,
 * which reports retValue or DeleteSuccess and then calls that callback. Starting another such call
 * before the previous completion arrives replaces _CallbackMethod, so the earlier completion would
 * run the newer callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Interfaces.Zenlara {
	/// <summary>
	/// Command adapter for recordings. Most methods follow one pattern: resolve recordingIndex to a
	/// recshowid, leaving it empty when the index is invalid, then query or change the backend
	/// recorder and publish a single result value.
	/// </summary>
	public class Recorder : ZenlaraIF
	{
		/// <summary>
		/// Runs Init before setting _ClassName, so the class name is assigned after whatever Init
		/// prepares.
		/// </summary>
		public Recorder()
		{
			Init();
			_ClassName = typeof(Recorder).Name;
		}
		/// <summary>
		/// Schedules a recording on the server. Completion is asynchronous: the result and the
		/// caller's callback are delivered later by RecordShowCallbackMethod.
		/// </summary>
		public void RecordShow(object callback,object errorHandlingParameters)
		{
			// Offline short-circuit: the caller's callback is converted and run immediately, and
			// the error message and false are stored without contacting the backend.
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				ConvertCallback(callback)();
				SetStringFromParameter("errormessage","Player is not online. Check your connection.");
				SetVariableInDatabase(false);
				return;
			}
			// Set only on the online path, just before a request that needs the network.
			_NeedsInternetConnectivity = true;
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			//record
			string showId = GetIntegerFromParameter("showId").ToString();
			string channelId = GetStringFromParameter("channelId");
			string dateStartString = GetStringFromParameter("startdate");
			string dateEndString = GetStringFromParameter("enddate");
			string timeStartString = GetStringFromParameter("starttime");
			string timeEndString = GetStringFromParameter("endtime");
			string titleString = GetStringFromParameter("title");
			string subtitleString = GetStringFromParameter("subtitle");
			string contentString = GetStringFromParameter("content");
			string leadtimeString = GetStringFromParameter("leadtime");
			string trailtimeString = GetStringFromParameter("trailtime");
			string recShowIdString = GetStringFromParameter("recshowid");
			string hostIdString = GetStringFromParameter("hostId");
			//store variable
			int storeVariable = GetIntegerFromParameter("indexVariable");
			
			// Only the first space-separated token of each date string is kept, so any time part
			// already in startdate or enddate is discarded and replaced by starttime or endtime.
			string[] startDateParts = dateStartString.Split(' ');
			string[] endDateParts = dateEndString.Split(' ');
			
			
			// For example, a date part "D" with starttime "20:15" gives "D 20:15:00". If the date
			// contains no space, Split returns the whole string as element zero and the result is
			// the same.
			dateStartString = startDateParts[0]+ " " + timeStartString + ":00";
			dateEndString = endDateParts[0] + " " + timeEndString + ":00";
			
			// RecordShowCallbackMethod is passed as the completion, so nothing is stored here and
			// the callback kept in _CallbackMethod runs only after the backend answers.
			ZenlaraBackend.getInstance.Recorder.SendRecordShow(storeVariable
				,showId
				,channelId
				,dateStartString
				,dateEndString
				,titleString
				,subtitleString
				,contentString
				,leadtimeString
				,trailtimeString
				,recShowIdString
				,hostIdString,RecordShowCallbackMethod);   
		}
		/// <summary>
		/// Completion of RecordShow. It reads retValue and RetMessage from the backend recorder,
		/// which must already hold the outcome of the request that just finished.
		/// </summary>
		public void RecordShowCallbackMethod()
		{
			bool successRecord =  ZenlaraBackend.getInstance.Recorder.retValue;
			
			if(successRecord)
			{
				Debug.Log ("Record success!");
			}
			else {
				Debug.Log ("Record failed! ErrorMessage: "+ ZenlaraBackend.getInstance.Recorder.RetMessage);
			}
			// RetMessage is stored as the error message on success as well as on failure, so
			// callers get whatever text the backend returned in either case.
			SetStringFromParameter("errormessage",ZenlaraBackend.getInstance.Recorder.RetMessage);
			SetVariableInDatabase(successRecord);
			// Runs the callback saved by RecordShow; the callback fires only after the error
			// message and result have been written.
			_CallbackMethod();
		}
		
		/// <summary>
		/// Checks RecordShow input locally without any network call. VerifyZenlaraCommand accepts
		/// this command without checking its parameters, so missing keys surface only when this
		/// method reads them.
		/// </summary>
		public void ValidateRecordShow(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			string dateStartString = GetStringFromParameter("startdate");
			string dateEndString = GetStringFromParameter("enddate");
			
			string leadtimeString = GetStringFromParameter("leadtime");
			string trailtimeString = GetStringFromParameter("trailtime");
			
			// Starts optimistic. Each failing check sets it to false and overwrites message, so
			// when several checks fail the last failing check's text is the one reported.
			bool returnValue = true;
			string message = string.Empty;
			DateTime timeStart;
			
			// The exact format "HH:mm" with the invariant culture accepts "20:15" but rejects
			// "20:15:00", "8:15" and a full date string.
			if(!DateTime.TryParseExact(dateStartString, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStart))
			{
				returnValue = false;
				message = StringDatabase.getInstance.GetDatabaseString("$db.Validatestarttime");
			}           
			// The end value is parsed into the same variable as the start; only the success flag
			// of each parse is used.
			if(!DateTime.TryParseExact(dateEndString, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStart))
			{
				returnValue = false;
				message = StringDatabase.getInstance.GetDatabaseString("$db.Validatesendtime");
				Debug.Log ("value: "+dateEndString + " converts to: "+timeStart.ToString());
			}
			int parsedValue;
			// Lead and trail times must parse as 32-bit integers. For example, "5" and "-3" pass,
			// while "", "5.5" and values beyond the int range fail.
			if(!Int32.TryParse(leadtimeString,out parsedValue))
			{
				returnValue = false;
				message = StringDatabase.getInstance.GetDatabaseString("$db.Validateleadtime");
			}
			
			if(!Int32.TryParse(trailtimeString,out parsedValue))
			{
				returnValue = false;
				message = StringDatabase.getInstance.GetDatabaseString("$db.Validatetrailtime");
			}
			
			// Written on success too, where message is the empty string, which clears any earlier
			// error text.
			SetStringFromParameter("errormessage",message);
			SetVariableInDatabase(returnValue);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Asks the backend to prepare a download of the recording at recordingIndex. The result
		/// arrives later via PrepareDownloadCallbackMethod.
		/// </summary>
		public void DownloadRecording(object callback, object errorHandlingParameters)
		{
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				ConvertCallback(callback)();
				SetStringFromParameter("errormessage","Player is not online. Check your connection.");
				SetVariableInDatabase(false);
				return;
			}
			_NeedsInternetConnectivity = true;
			
			Debug.Log ("DownloadRecordingcallback = " + callback+ "errorHandlingParameters = "+errorHandlingParameters);
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			// An invalid index leaves recshowid empty, and the empty id is still sent to the
			// backend.
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			// The callback saved in _CallbackMethod is run by PrepareDownloadCallbackMethod, not
			// here.
			ZenlaraBackend.getInstance.Recorder.SendPrepareDownload(recshowid, PrepareDownloadCallbackMethod);

		}
		
		/// <summary>
		/// Same flow as DownloadRecording, but the request is sent through SendStopDownload and the
		/// result comes back in StopDownloadCallbackMethod.
		/// </summary>
		public void StopDownload(object callback, object errorHandlingParameters)
		{
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				ConvertCallback(callback)();
				SetStringFromParameter("errormessage","Player is not online. Check your connection.");
				SetVariableInDatabase(false);
				return;
			}
			_NeedsInternetConnectivity = true;
			
			Debug.Log ("StopDownloadcallback = " + callback+ "errorHandlingParameters = "+errorHandlingParameters);
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			ZenlaraBackend.getInstance.Recorder.SendStopDownload(recshowid, StopDownloadCallbackMethod);
			
		}
		
		/// <summary>
		/// Answers synchronously whether the backend reports the recording as present on the
		/// server, with no online check.
		/// </summary>
		public void ExistsOnServer(object callback, object errorHandlingParameters)
		{
			Debug.Log ("ExistsOnServercallback = " + callback+ "errorHandlingParameters = "+errorHandlingParameters);
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			bool isPresent = false;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			// The empty-id test comes first, so an invalid index yields false without querying
			// ExistsOnServer, and only a reported value of exactly 1 counts as present.
			if(recshowid != string.Empty && ZenlaraBackend.getInstance.Recorder.ExistsOnServer(recshowid) == 1)
			{
				isPresent = true;
			}
			
			SetVariableInDatabase (isPresent);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Triggers the backend's UpdateWrongDownloadStatus and then returns at once. No result
		/// value is written for the caller.
		/// </summary>
		public void CheckForWrongDownloadStatus(object callback, object errorHandlingParameters)
		{	
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			Debug.Log ("CheckForWrongDownloadStatuscallback = " + callback+ "errorHandlingParameters = "+errorHandlingParameters);
			
			ZenlaraBackend.getInstance.Recorder.UpdateWrongDownloadStatus();
			
			_CallbackMethod();
		}
		
		/// <summary>
		/// True when the download status is Running, Finished, Stopped or Started, that is, once a
		/// download has begun or completed.
		/// </summary>
		public void IsDownloadWatchable(object callback, object errorHandlingParameters)
		{
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			// Stays 0 when the index is invalid, so the result then depends only on whether 0 is
			// one of the four accepted statuses.
			int dlStatus = 0;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			if(recshowid != string.Empty)
			{
				dlStatus = ZenlaraBackend.getInstance.Recorder.GetRecordDownloadStatus(recshowid);
			}
			
			bool isWatchable;
			
			if(dlStatus == (int)ZenlaraRecorder.DownloadStatus.Running || dlStatus == (int)ZenlaraRecorder.DownloadStatus.Finished || dlStatus == (int)ZenlaraRecorder.DownloadStatus.Stopped || dlStatus == (int)ZenlaraRecorder.DownloadStatus.Started)
			{
				isWatchable = true;
			}
			else
			{
				isWatchable = false;
			}

			SetVariableInDatabase(isWatchable);
			_CallbackMethod();
		}
		
		/// <summary>
		/// True only when every condition holds: the index resolves to a recording, the server
		/// reports it present, its start time is not in the future, and its download status is None
		/// or Stopped.
		/// </summary>
		public void IsDownloadable(object callback, object errorHandlingParameters)
		{
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			// The record is looked up twice with the same index check, once for the id and once
			// for the start date; both lookups use the same recordingIndex.
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			// DateTime.MinValue is the fallback for an invalid index. Such a case already fails
			// the condition below, because recshowid stays empty.
			DateTime startDate = DateTime.MinValue;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				startDate = info.startdate;
				
			}
			
			
			int dlStatus = 0;
			bool downloadExists = false;
			
			// DateTime.Compare(startDate, Now) <= 0 means the recording's start is now or in the
			// past. For example, a recording starting in an hour fails even if the server lists
			// it.
			if(recshowid != string.Empty && ZenlaraBackend.getInstance.Recorder.ExistsOnServer(recshowid) == 1&& DateTime.Compare(startDate,System.DateTime.Now)<=0)
			{
				dlStatus = ZenlaraBackend.getInstance.Recorder.GetRecordDownloadStatus(recshowid);
				
				// None or Stopped means no download is in progress or finished, which is the state
				// in which a new download may begin.
				if(dlStatus == (int)ZenlaraRecorder.DownloadStatus.None || dlStatus == (int)ZenlaraRecorder.DownloadStatus.Stopped)
				{
					downloadExists = true;
				}
			}
			
			
			
			SetVariableInDatabase (downloadExists);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Mirrors IsDownloadable with the same three gates, but reports true only for the Running
		/// or Started statuses.
		/// </summary>
		public void IsDownloadingRightNow(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			DateTime startDate = DateTime.MinValue;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				startDate = info.startdate;
				
			}
			
			
			// This initial value is replaced whenever the gate below passes; when the gate fails,
			// the result is false regardless of it.
			int dlStatus = 3;
			bool downloadExists = false;
			
			if(recshowid != string.Empty && ZenlaraBackend.getInstance.Recorder.ExistsOnServer(recshowid) == 1 && DateTime.Compare(startDate,System.DateTime.Now)<=0)
			{
				dlStatus = ZenlaraBackend.getInstance.Recorder.GetRecordDownloadStatus(recshowid);
				
				if(dlStatus == (int)ZenlaraRecorder.DownloadStatus.Running || dlStatus == (int)ZenlaraRecorder.DownloadStatus.Started)
				{
					downloadExists = true;
				}
			}
			
			
			
			SetVariableInDatabase (downloadExists);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Bases the answer only on the start time, with no call to the server. An invalid index
		/// leaves startDate at DateTime.MinValue, which is never later than now, so that case
		/// reports true.
		/// </summary>
		public void IsOnServer(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			DateTime startDate = DateTime.MinValue;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				startDate = info.startdate;
				
			}
			bool isOnServer = false;
			
			if(DateTime.Compare(startDate,System.DateTime.Now)<=0)
			{
				isOnServer = true;
			}
			
			SetVariableInDatabase(isOnServer);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Returns GetStreamURL for the recording. The call is made even when the index is invalid,
		/// in which case it receives the empty id.
		/// </summary>
		public void GetRecordingStream(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string recshowid = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			string streamURL = ZenlaraBackend.getInstance.Recorder.GetStreamURL(recshowid);
			
			SetVariableInDatabase(streamURL);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Completion of StopDownload. It logs, stores retValue as the result and runs the callback
		/// saved by StopDownload.
		/// </summary>
		public void StopDownloadCallbackMethod()
		{
			if(ZenlaraBackend.getInstance.Recorder.retValue)
			{
				Debug.Log ("Download stoped success!");
			}
			else {
				Debug.Log ("Download stoped  failed!");
			}
			bool retVal = ZenlaraBackend.getInstance.Recorder.retValue;
			SetVariableInDatabase(retVal);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Completion of DownloadRecording. It logs, stores retValue as the result and runs the
		/// callback saved by DownloadRecording.
		/// </summary>
		public void PrepareDownloadCallbackMethod()
		{
			if(ZenlaraBackend.getInstance.Recorder.retValue)
			{
				Debug.Log ("Download start success!");
			}
			else {
				Debug.Log ("Download start  failed!");
			}
			bool retVal = ZenlaraBackend.getInstance.Recorder.retValue;
			SetVariableInDatabase(retVal);
			_CallbackMethod();
		}
		
		
		/// <summary>
		/// Synchronous lookup. It keeps the callback in a local variable rather than
		/// _CallbackMethod, so a pending asynchronous request's callback is left intact.
		/// </summary>
		public void GetRecordingTitle(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			CallbackMethod extCallback = ConvertCallback(callback);
			
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			// Stays empty when the index is invalid, so callers receive "" rather than an error.
			string title = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				title = info.title;
			}
			
		
			SetVariableInDatabase(title);
			extCallback();
		}
		
		/// <summary>
		/// Same pattern as GetRecordingTitle, returning the record's content field and leaving
		/// _CallbackMethod untouched.
		/// </summary>
		public void GetRecordingContent(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			CallbackMethod extCallback = ConvertCallback(callback);
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string content = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				content = info.content;
			}
			
			
			SetVariableInDatabase(content);
			extCallback();
		}
		
		/// <summary>
		/// Deletes a recording on the server, locally, or both, depending on the "type" parameter.
		/// </summary>
		public void DeleteRecording(object callback, object errorHandlingParameters)
		{
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				ConvertCallback(callback)();
				SetStringFromParameter("errormessage","Player is not online. Check your connection.");
				SetVariableInDatabase(false);
				return;
			}
			_NeedsInternetConnectivity = true;
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			// Recognised values are "server", "system" and "serverandsystem"; matching is exact
			// and case-sensitive. Any other value selects neither branch, yet still runs the
			// cleanup below and reports success.
			string type = GetStringFromParameter("type");
			string recshowid = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				recshowid = info.recshowid;
			}
			
			
			
			
			bool server= false;
			bool system = false;
			
			if(type == "server")
			{
				server = true;
			}
			else if(type == "system")
			{
				system = true;
			}
			else if(type == "serverandsystem")
			{
				server = true;
				system = true;
			}
			
			
			// Asynchronous: DeleteRecordingCallbackMethod later reports DeleteSuccess and invokes
			// the saved callback.
			if(server)
			{
				ZenlaraBackend.getInstance.Recorder.SendDeleteSignal(recshowid, DeleteRecordingCallbackMethod);
			}
			
			if(system)
			{
				// The local file path is taken from GetStreamURL. Afterwards the status is reset
				// and both the download status and the download position are written back to the
				// database.
				string deleteFilePath = ZenlaraBackend.getInstance.Recorder.GetStreamURL(recshowid);
				File.Delete(deleteFilePath);
				ZenlaraBackend.getInstance.Recorder.ResetRecordDownloadStatus(recshowid);
				ZenlaraBackend.getInstance.Recorder.UpdateDownloadStatusInDatabase(recshowid);
				ZenlaraBackend.getInstance.Recorder.UpdateDownloadPositionInDatabase(recshowid);
			}
			
			// The record is re-read after the deletes so the check below sees the status and
			// server flag as they stand after this call's changes.
			ZenlaraRecorder.ShowInfo updatedInfo = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
			Dictionary<string,ZenlaraRecorder.ShowInfo> recordings = ZenlaraBackend.getInstance.Recorder.GetRecordings();
			
			// The row and dictionary entry are dropped only when the recording has no download
			// status left (None) and the server flag is 0, meaning it is gone from both places.
			if(updatedInfo.dlStatus == (int)ZenlaraRecorder.DownloadStatus.None && updatedInfo.existsOnServer == 0)
			{
				// Single quotes in the id are doubled so the value can sit inside the quoted SQL
				// literal. For example, a'b becomes a''b.
				string escapedRecshowid = (recshowid ?? string.Empty).Replace("'", "''");
				ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "DELETE FROM recordings WHERE recshowid='"+escapedRecshowid + "'";
				// Removes the entry from the dictionary returned by GetRecordings before the SQL
				// statement runs, so a failed DELETE still leaves it removed from that dictionary.
				recordings.Remove(recshowid);
			
				try
				{
					// A database failure is logged and swallowed, so it is not reported to the
					// caller.
					ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteNonQuery();
				}
				catch(Exception e)
				{
					Debug.Log ("recordings UPDATE failed with message: "+e.Message);
				}
			}
			// When a server delete was sent, its completion method invokes the callback instead,
			// which keeps the callback from running twice.
			if(!server)
			{
				bool success = true;
				SetVariableInDatabase(success);
				_CallbackMethod();
			}
		}
		
		/// <summary>
		/// Completion of the server delete. It reports the backend's DeleteSuccess and runs the
		/// callback saved by DeleteRecording.
		/// </summary>
		public void DeleteRecordingCallbackMethod()
		{
			bool success = ZenlaraBackend.getInstance.Recorder.DeleteSuccess;
			SetVariableInDatabase(success);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Clears every recording through the backend and then runs the callback. No error-handling
		/// parameters are set and no result value is written.
		/// </summary>
		public void ClearAllRecordings(object callback, object errorHandlingParameters)
		{
			ZenlaraBackend.getInstance.Recorder.ClearAllRecordings();
			ConvertCallback(callback)();
		}
		
		/// <summary>
		/// Builds a one-line summary from the channel name, date, start and end times and the
		/// duration in whole minutes.
		/// </summary>
		public void GetRecordingInfoText(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			CallbackMethod extCallback = ConvertCallback(callback);
			int recordingIndex = GetIntegerFromParameter("recordingIndex");
			string infoString = string.Empty;
			if(ZenlaraBackend.getInstance.Recorder.IsIndexValid(recordingIndex))
			{
				ZenlaraRecorder.ShowInfo info = ZenlaraBackend.getInstance.Recorder.GetRecordByIndex(recordingIndex);
				// When the channel has no display name, the name and its " | " separator are left
				// out and the text starts with the date.
				string channelDisplayName = ZenlaraBackend.getInstance.Channels.GetLiveChannelDisplayNameById(info.channelid);
				infoString = string.Empty;
				if(!string.IsNullOrEmpty(channelDisplayName))
				{
					infoString += channelDisplayName;
					infoString += " | ";
				}
				
				// The date is formatted with the invariant culture, while the two times below use
				// the current culture.
				infoString += info.startdate.ToString("dd.MM.yyyy",CultureInfo.InvariantCulture);
				infoString += " | ";
				infoString += info.startdate.ToString("HH:mm");
				infoString += " - ";
				infoString += info.enddate.ToString("HH:mm");
				infoString += " (";
				// The cast truncates fractional minutes. For example, a start of 20:15 and an end
				// of 21:45 give "20:15 - 21:45 (90 Minuten)", and a span of 89.5 minutes shows as
				// 89.
				infoString += (int)(info.enddate-info.startdate).TotalMinutes;
				infoString += " Minuten";
				infoString += ")";
			}
			SetVariableInDatabase(infoString);
			extCallback();
		}
		
		/// <summary>
		/// Validation entry point. It returns an empty string when the command and its parameters
		/// are acceptable, and otherwise a readable error message.
		/// </summary>
		public string VerifyZenlaraCommand(object methodName,object parameters)
		{
			// A direct cast, so methodName must be a string or null. A non-string value throws
			// InvalidCastException.
			string commandName = (string)methodName;
			
			// Stores the converted parameters in the shared _ParameterDictionary that every
			// Verify_ helper below inspects.
			_ParameterDictionary = ConvertParameters(parameters);
			
			string errorMessage = string.Empty;
			
			switch(commandName)
			{
			case "RecordShow":
			{
				errorMessage = Verify_RecordShowCommand(commandName);
				break;
			}
			case "DownloadRecording":
			{
				errorMessage = Verify_DownloadRecordingCommand(commandName);
				break;
			}
			case "IsDownloadWatchable":
			{
				errorMessage = Verify_IsDownloadWatchableCommand(commandName);
				break;
			}
			case "IsDownloadable":
			{
				errorMessage = Verify_IsDownloadableCommand(commandName);
				break;
			}
			case "ExistsOnServer":
			{
				errorMessage = Verify_ExistsOnServerCommand(commandName);
				break;
			}
			case "GetRecordingStream":
			{
				errorMessage = Verify_GetRecordingStreamCommand(commandName);
				break;
			}
			case "GetRecordingTitle":
			{
				errorMessage = Verify_GetRecordingTitle(commandName);
				break;
			}
			case "DeleteRecording":
			{
				errorMessage = Verify_DeleteRecording(commandName);
				break;
			}
			case "GetRecordingInfoText":
			{
				errorMessage = Verify_GetRecordingInfoText(commandName);
				break;
			}
			// Checked with the info-text rules, which require the same two keys, recordingIndex
			// and returnValue.
			case "GetRecordingContent":
			{
				errorMessage = Verify_GetRecordingInfoText(commandName);
				break;
			}
			case "IsOnServer":
			{
				errorMessage = Verify_IsOnServer(commandName);
				break;
			}
			
			case "IsDownloadingRightNow":
			{
				errorMessage = Verify_IsDownloadingRightNowCommand(commandName);
				break;
			}
				case "StopDownload":
			{
				errorMessage = Verify_StopDownloadCommand(commandName);
				break;
			}
			case "CheckForWrongDownloadStatus":
			{
				errorMessage = Verify_CheckForWrongDownloadStatus(commandName);
				break;
			}
			// No checks here: the message stays empty and the command always passes validation.
			case "ValidateRecordShow":
			{
				break;
			}
			case "ClearAllRecordings":
			{
				errorMessage = Verify_ClearAllRecordings(commandName);
				break;
			}
			// Any name not listed above is rejected through HandleCommandNotKnown.
			default:
			{
				errorMessage = HandleCommandNotKnown(commandName);
				break;
			}
			}
			
			return errorMessage;
		}
		/// <summary>
		/// Requires exactly 16 parameters and then checks the required keys in a fixed order. The
		/// first missing key decides the message, so only one problem is reported at a time.
		/// </summary>
		private string Verify_RecordShowCommand(string commandName)
		{
			string errorString = string.Empty;
			
			// The count is checked before any key. For example, 15 entries fail here even if every
			// listed key is present, and 16 entries with an unknown extra key fail at the first
			// missing required key.
			if(_ParameterDictionary.Count != 16)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'showId', 'channelId', 'startdate', 'enddate', 'starttime', 'endtime', 'title', 'subtitle', 'content', 'leadtime', 'trailtime', 'recshowid', 'hostId', 'indexVariable', 'successRecord', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("showId"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'showId'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("channelId"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'channelId'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("startdate"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'startdate'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("enddate"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'enddate'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("starttime"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'starttime'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("endtime"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'endtime'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("title"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'title'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("subtitle"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'subtitle'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("content"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'content'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("leadtime"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'leadtime'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("trailtime"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'trailtime'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("recshowid"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recshowid'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("hostId"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'hostId'.";				
			}
				else if(!_ParameterDictionary.ContainsKey("indexVariable"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'indexVariable'.";				
			}
			
			else if(!_ParameterDictionary.ContainsKey("errormessage"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'errormessage'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// CheckForWrongDownloadStatus takes no parameters, so any entry in the dictionary makes it
		/// fail.
		/// </summary>
		private string Verify_CheckForWrongDownloadStatus(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 0)
			{
				errorString = "Command: " + commandName + " doesn't have values";
			}
			
			return errorString;
		}
		
		/// <summary>
		/// The two-parameter validators below share one shape: exactly two entries, which must be
		/// recordingIndex and returnValue. For example, {recordingIndex, other} fails at the
		/// returnValue check.
		/// </summary>
		private string Verify_StopDownloadCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule as StopDownload: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_DownloadRecordingCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
						
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_IsOnServer(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
						

			
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_IsDownloadWatchableCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_IsDownloadingRightNowCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_IsDownloadableCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_ExistsOnServerCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Despite the wording of its message, this check looks for recordingIndex and returnValue,
		/// not recShowId.
		/// </summary>
		private string Verify_GetRecordingStreamCommand(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recShowId', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue.
		/// </summary>
		private string Verify_GetRecordingTitle(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Needs three entries: recordingIndex, type and returnValue. The count is checked first,
		/// so a missing type with an extra unknown key fails at the type check.
		/// </summary>
		private string Verify_DeleteRecording(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 3)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("type"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'type'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Same two-key rule: exactly recordingIndex and returnValue. It is used for both
		/// GetRecordingInfoText and GetRecordingContent.
		/// </summary>
		private string Verify_GetRecordingInfoText(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
			/// <summary>
			/// Same checks as Verify_GetRecordingInfoText: exactly two entries, recordingIndex and
			/// returnValue.
			/// </summary>
			private string Verify_GetRecordingContent(string commandName)
		{
			string errorString = string.Empty;
			
			if(_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + commandName + " doesn't have the correct number of parameters. " +
					"Expected parameters is: 'recordingIndex', 'returnValue'.";
			}
			else if(!_ParameterDictionary.ContainsKey("recordingIndex"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'recordingIndex'.";				
			}
			else if(!_ParameterDictionary.ContainsKey("returnValue"))
			{
				errorString = "Command: " + commandName + " is missing the required parameter: 'returnValue'.";				
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Always returns the empty string, so ClearAllRecordings passes whatever parameters it is
		/// given.
		/// </summary>
		private string Verify_ClearAllRecordings(string commandName)
		{
			string errorString = string.Empty;
			
			return errorString;
		}
	}
}
