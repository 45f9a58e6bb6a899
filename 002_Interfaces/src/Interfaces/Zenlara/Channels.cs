/*
 * Exposes live-channel and show queries from the ZenlaraBackend singleton as callback-style
 * commands that write their answer to the variable database. Each command method sets the
 * error-handling parameters and stores the converted callback. It then reads its input (usually
 * channelIndex, sometimes channelId or showId), asks the backend, writes one result with
 * SetVariableInDatabase and calls the stored callback synchronously. Channel navigation counts
 * from index 1: the first channel is 1, and next and previous wrap around between 1 and the
 * channel count. VerifyZenlaraCommand checks only that the method name is one of those listed, not
 * the parameters.
 */
using System;
using System.Globalization;
using Fenlavia.PlayerTools.Services;

namespace Interfaces.Zenlara
{
	public class Channels : ZenlaraIF
	{
		public Channels() 
		{
			Init();
			this._ClassName = typeof(Channels).Name;
		}
		
		public void GetChannelURL(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			int channelIndex = this.GetIntegerFromParameter("channelIndex");
			
			string streamURL = ZenlaraBackend.getInstance.Channels.GetLiveChannelStreamURL(channelIndex);
			// The log goes to the Unity console only; the caller receives the URL through
			// SetVariableInDatabase.
			UnityEngine.Debug.Log("LiveChannelStreamURL of Channel " + channelIndex + " is " + streamURL);
			this.SetVariableInDatabase(streamURL);
			this._CallbackMethod();
		}

		public void GetChannelName(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
	
			int channelIndex = this.GetIntegerFromParameter("channelIndex");

			// The index is prefixed to the display name, so index 5 with display name News becomes
			// "5 News".
			string name = channelIndex.ToString() + " " + ZenlaraBackend.getInstance.Channels.GetLiveChannelDisplayName(channelIndex);
			this.SetVariableInDatabase(name);
			this._CallbackMethod();
		}

		public void GetFirstChannel(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			// Always 1, not 0, matching the wrap-around target used by GetNextChannel.
			this.SetVariableInDatabase(1);
			this._CallbackMethod();
		}

		public void GetNextChannel(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int currentChannelIndex = this.GetIntegerFromParameter("channelIndex");
			int channelCount = ZenlaraBackend.getInstance.Channels.GetLiveChannelCount();

			// Wraps to 1 once the end is reached. With 40 channels, index 40 or anything above
			// gives 1, and index 7 gives 8.
			if(currentChannelIndex >= channelCount)
			{
				currentChannelIndex = 1;
			}
			else
			{
				currentChannelIndex += 1;
			}

			this.SetVariableInDatabase(currentChannelIndex);
			this._CallbackMethod();
		}

		public void GetPreviousChannel(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int currentChannelIndex = this.GetIntegerFromParameter("channelIndex");
			int channelCount = ZenlaraBackend.getInstance.Channels.GetLiveChannelCount();

			// Wraps to the last channel from the start. With 40 channels, index 1, 0 or below
			// gives 40, and index 7 gives 6. With a channel count of 0, the result is 0.
			if(currentChannelIndex <= 1)
			{
				currentChannelIndex = channelCount;
			}
			else
			{
				currentChannelIndex -= 1;
			}

			this.SetVariableInDatabase(currentChannelIndex);
			this._CallbackMethod();
		}

		public void GetStartDate(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int channelIndex = this.GetIntegerFromParameter("channelIndex");

			System.DateTime startDate = ZenlaraBackend.getInstance.Channels.GetLiveChannelStartDate(channelIndex);
			// Invariant culture keeps the text independent of the device's regional settings; HH
			// is 24-hour time.
			string startDateString = startDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

			this.SetVariableInDatabase(startDateString);
			
			//Set a shortened begin time in the DB
			string shortenedStartDate = startDate.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);
			// Second output: the parameter shortenedStartDate holds a variable name, and the HH:mm
			// form (for example 14:05) is written directly to that variable.
			string shortenedStartDateVariableName = this.GetStringFromParameter("shortenedStartDate");
			VariableDatabase.getInstance.SetValue(shortenedStartDateVariableName, shortenedStartDate);

			this._CallbackMethod();
		}

		public void GetEndDate(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			int channelIndex = this.GetIntegerFromParameter("channelIndex");

			System.DateTime endDate = ZenlaraBackend.getInstance.Channels.GetLiveChannelEndDate(channelIndex);
			string endDateString = endDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

			this.SetVariableInDatabase(endDateString);

			//Set a shortened end time in the DB
			string shortenedEndDate = endDate.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);
			// Same pattern as GetStartDate: the parameter shortenedEndDate names the variable that
			// receives the HH:mm end time.
			string shortenedEndDateVariableName = this.GetStringFromParameter("shortenedEndDate");
			VariableDatabase.getInstance.SetValue(shortenedEndDateVariableName, shortenedEndDate);

			this._CallbackMethod();
		}

		public void GetShowId(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int channelIndex = this.GetIntegerFromParameter("channelIndex");
			// Show ids come back as long, while channel ids and indexes are int.
			long id = ZenlaraBackend.getInstance.Channels.GetLiveShowId(channelIndex);
			this.SetVariableInDatabase(id);
			
			this._CallbackMethod();
		}

		public void GetChannelId(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int index = this.GetIntegerFromParameter("channelIndex");
			int id = ZenlaraBackend.getInstance.Channels.GetLiveChannelId(index);
			this.SetVariableInDatabase(id);
			
			this._CallbackMethod();
		}

		public void GetChannelIndex(Object callback, Object errorHandlingParamters)
		{
			this.SetErrorHandlingParameters(errorHandlingParamters);
			this._CallbackMethod = this.ConvertCallback(callback);

			// The reverse of GetChannelId: takes a channelId and stores the backend's index for
			// it.
			int id = this.GetIntegerFromParameter("channelId");
			int index = ZenlaraBackend.getInstance.Channels.GetLiveChannelIndex(id);
			this.SetVariableInDatabase(index);

			this._CallbackMethod();
		}

		public void IsBookable(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int channelIndex = this.GetIntegerFromParameter("channelIndex");

			// The backend's IsBookable takes a channel id, so the index is converted with
			// GetLiveChannelId first.
			int channelId = ZenlaraBackend.getInstance.Channels.GetLiveChannelId(channelIndex);
			bool retValue = ZenlaraBackend.getInstance.Channels.IsBookable(channelId);

			this.SetVariableInDatabase(retValue);
			this._CallbackMethod();
		}

		public void GetFirstBasicChannel(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int channelIndex = 1; //Skip Zero Channel
			bool found = false;

			// Scans upward from index 1 for the first channel in the basic packet and stops after
			// 999. If none of 1..999 qualifies, channelIndex ends at 1000 and that value is
			// stored. Example: if 1 and 2 are not basic and 3 is, 3 is stored.
			while (channelIndex < 1000 && !found)
			{
				bool isInBasicPacket = ZenlaraBackend.getInstance.Channels.IsInBasicPacket(channelIndex);

				if (isInBasicPacket)
				{
					found = true;
					UnityEngine.Debug.LogWarning("Channel " + channelIndex + "is in basicPacket");
				}
				else
				{
					channelIndex++;
				}
			}

			this.SetVariableInDatabase(channelIndex);
			this._CallbackMethod();
		}

		public void IsShowLive(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int showId = this.GetIntegerFromParameter("showId");

			bool retValue = ZenlaraBackend.getInstance.Channels.IsShowLive(showId);

			this.SetVariableInDatabase(retValue);
			this._CallbackMethod();
		}

		public void IsWatchable(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			bool iswatchable = false;

			// Is it a watchable channel?
			int channelId = this.GetIntegerFromParameter("channelId");
			bool isBookable = ZenlaraBackend.getInstance.Channels.IsBookable(channelId);
			bool isLive = ZenlaraBackend.getInstance.Channels.IsLiveChannelWithID(channelId);
			bool isStreamable = ZenlaraBackend.getInstance.Channels.IsBoolStreamable(channelId);

			// Watchable when live, or when streamable and not bookable. Live always wins, while a
			// channel that is streamable, bookable and not live is not watchable.
			if (isLive || (isStreamable && !isBookable))
			{
				iswatchable = true;
			}

			this.SetVariableInDatabase(iswatchable);
			this._CallbackMethod();
		}

		public void IsRecordable(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			bool isRecordable = false;

			// Is it a recordable channel?
			int channelId = this.GetIntegerFromParameter("channelId");
			bool isBookable = ZenlaraBackend.getInstance.Channels.IsBookable(channelId);
			bool hasRecordableFlag = ZenlaraBackend.getInstance.Channels.IsBoolRecordable(channelId);

			// Needs the recordable flag and must not be bookable, so a bookable channel is never
			// recordable whatever its flag says.
			if (hasRecordableFlag && !isBookable)
			{
				isRecordable = true;
			}

			this.SetVariableInDatabase(isRecordable);
			this._CallbackMethod();

		}

		public void IsShowRecordable(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			//Vars
			int showId = this.GetIntegerFromParameter("showId");
			// Starts true, and each check below can only turn it false.
			bool isRecordable = true;

			//ZenlaraBackend Calls
			if (ZenlaraBackend.getInstance.Recorder.IsShowInRecordlist(showId)) { isRecordable = false;  }
			// Compared with local DateTime.Now using a strict less-than, so a show whose end date
			// equals the current moment still counts as recordable.
			if (ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(showId).enddate < System.DateTime.Now) { isRecordable = false; }

			//Save To Database
			this.SetVariableInDatabase(isRecordable);
			this._CallbackMethod();
		}

		/// <summary>
		/// Every listed name returns an empty string. Parameters are converted into
		/// _ParameterDictionary but not checked, and unknown names get HandleCommandNotKnown's
		/// message.
		/// </summary>
		public string VerifyZenlaraCommand(Object methodName, Object parameters)
		{
			string methodNameAsString = (string)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			string errorMessage = string.Empty;
			
			switch(methodNameAsString)
			{
			case "GetChannelURL":
			case "GetChannelName":
			case "GetFirstChannel":
			case "GetNextChannel":
			case "GetPreviousChannel":
			case "GetStartDate":
			case "GetEndDate":
			case "GetShowId":
			case "GetChannelId":
			case "IsShowLive":
			case "IsBookable":
			case "GetFirstBasicChannel":
			case "IsShowRecordable":
			case "IsWatchable":
			case "GetChannelIndex":
			case "IsRecordable":
				break;
			
			default:
				errorMessage = this.HandleCommandNotKnown(methodNameAsString);
				break;
			}
			
			return errorMessage;
		}
	}
}
