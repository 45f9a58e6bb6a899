/*
 * Exposes EPG lookups as commands that a caller first checks by name with VerifyZenlaraCommand and
 * then invokes. VerifyZenlaraCommand stores the converted parameters in _ParameterDictionary. The
 * command methods convert only their callback and error-handling arguments, then read named values
 * through the GetXFromParameter helpers. Most of them query the ZenlaraBackend singleton's EPG,
 * Channels or User object, write one result with SetVariableInDatabase and then invoke the
 * callback. Results travel through the variable database rather than return values, and the
 * callback runs after the value has been written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Interfaces.Zenlara;
using Mono.Data.SqliteClient;

namespace Interfaces.Zenlara
{
	public class EPG : ZenlaraIF
	{
		/// <summary>
		/// Runs the inherited Init and then records the type name "EPG" in _ClassName.
		/// </summary>
		public EPG ()
		{
			Init();
			_ClassName = typeof(EPG).Name;
		}

		/// <summary>
		/// Stores the full info text of the show given by the showId parameter. When the lookup
		/// returns a showid of 0, which the methods here treat as no show found, it stores an empty
		/// string.
		/// </summary>
		public void GetShowInfo(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			string showinfostring;
			if(showInfo.showid == 0)
			{
				showinfostring = string.Empty;
			}
			else
			{
				showinfostring = ZenlaraBackend.getInstance.EPG.GetShowInfoText(showInfo);
			}
			SetVariableInDatabase(showinfostring);
			_CallbackMethod();
		}

		/// <summary>
		/// Works like GetShowInfo but stores only the title, again an empty string for a showid of
		/// 0.
		/// </summary>
		public void GetShowTitle(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			string showtitle;
			if(showInfo.showid == 0)
			{
				showtitle = string.Empty;
			}
			else
			{
				showtitle = showInfo.title;
			}
			SetVariableInDatabase(showtitle);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the subtitle field exactly as the lookup returns it; no showid test is made here.
		/// </summary>
		public void GetShowSubtitle(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
            long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			string showsubtitle = showInfo.subtitle;
			
            SetVariableInDatabase(showsubtitle);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Same as GetShowSubtitle, for the content field.
		/// </summary>
		public void GetShowContent(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			string showcontent = showInfo.content;
			
            SetVariableInDatabase(showcontent);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Writes two variables: the full start time goes to the command's own result variable, and
		/// the HH:mm form goes to the variable named by the shortenedStartDate parameter. For a
		/// start of 20:15:30 the short form is "20:15".
		/// </summary>
		public void GetShowStartDate(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			DateTime dt = showInfo.startdate;
			// InvariantCulture keeps the format independent of the device's regional settings.
			string startdate = dt.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture);
			
            SetVariableInDatabase(startdate);

			string shortenedStartDate = dt.ToString("HH:mm",CultureInfo.InvariantCulture);
			string shortenedStartDateVariableName = GetStringFromParameter("shortenedStartDate");
			VariableDatabase.getInstance.SetValue(shortenedStartDateVariableName, shortenedStartDate);
			
			_CallbackMethod();
		}

		/// <summary>
		/// Mirrors GetShowStartDate for the end time; the short form goes to the variable named by
		/// the shortenedEndDate parameter.
		/// </summary>
		public void GetShowEndDate(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			ZenlaraEPG.ShowInfo showInfo = new ZenlaraEPG.ShowInfo();
			
			showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			DateTime dt = showInfo.enddate;
			string enddate = dt.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture);
			
            SetVariableInDatabase(enddate);

			string shortenedEndDate = dt.ToString("HH:mm",CultureInfo.InvariantCulture);
			string shortenedEndDateVariableName = GetStringFromParameter("shortenedEndDate");
			VariableDatabase.getInstance.SetValue(shortenedEndDateVariableName, shortenedEndDate);

			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the channel id of the show given by showId. When the lookup gives a showid of 0,
		/// it falls back to the channel at channelIndex in the user's channel list, so both
		/// parameters are read on every call.
		/// </summary>
		public void GetContainingChannel(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long id = GetLongFromParameter("showId");
			int channelIndex = GetIntegerFromParameter("channelIndex");
			int channelId = ZenlaraBackend.getInstance.User.GetChannelId(channelIndex);
			
			ZenlaraEPG.ShowInfo showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(id);
			if(showInfo.showid != 0)
				channelId = showInfo.channelid;
			
			SetVariableInDatabase(channelId);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Delegates to Channels, which resolves channelIndex through the active profile's list and
		/// returns the title of the show airing now, or a fixed message when none is found.
		/// </summary>
		public void GetCurrentShowTitleOnChannel(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			string label = ZenlaraBackend.getInstance.Channels.GetLiveChannelShowTitle(channelIndex);
			
			SetVariableInDatabase(label);
			_CallbackMethod();
		}

		/// <summary>
		/// Stores the info text of the show airing now on the channel at channelIndex. Passing
		/// DateTime.Now as both bounds asks for shows covering this instant, and only the first is
		/// used. With no show it stores the channel's cached display name instead, which is empty
		/// for an unknown id such as -1.
		/// </summary>
		public void GetCurrentShowInfo(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			string info = string.Empty;

			int channelId = ZenlaraBackend.getInstance.Channels.GetLiveChannelId(channelIndex);
			List<ZenlaraEPG.ShowInfo> showInfoList = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
			if(showInfoList.Count > 0)
			{
				info = ZenlaraBackend.getInstance.EPG.GetShowInfoText(showInfoList[0]);
			}
			else
			{
				info = ZenlaraBackend.getInstance.Channels.GetChannelDisplayName(channelId);
			}

			SetVariableInDatabase(info);
			_CallbackMethod();
		}

		/// <summary>
		/// Works like GetCurrentShowInfo but is keyed by show id, read as an integer and widened to
		/// long. If no show covers the current instant, an empty string is stored.
		/// </summary>
		public void GetCurrentShowInfoFromShowID(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			long showId = GetIntegerFromParameter("showId");
			string info = string.Empty;
			
			List<ZenlaraEPG.ShowInfo> showInfoList = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(showId, DateTime.Now, DateTime.Now);
			if(showInfoList.Count > 0)
			{
				info = ZenlaraBackend.getInstance.EPG.GetShowInfoText(showInfoList[0]);
			}

			SetVariableInDatabase(info);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the subtitle of the show airing now on the indexed channel, or an empty string
		/// when none is found.
		/// </summary>
		public void GetCurrentShowSubtitleOnChannel(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			string label = ZenlaraBackend.getInstance.Channels.GetLiveChannelShowSubtitle(channelIndex);
			
			SetVariableInDatabase(label);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the content text of the show airing now on the indexed channel, or an empty
		/// string when none is found.
		/// </summary>
		public void GetCurrentShowContent(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			string label = ZenlaraBackend.getInstance.Channels.GetLiveChannelShowContent(channelIndex);
			
			SetVariableInDatabase(label);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the title and subtitle joined by " | ", or an empty string when no show is
		/// airing.
		/// </summary>
		public void GetCurrentShowNameOnChannel(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			string label = ZenlaraBackend.getInstance.Channels.GetLiveChannelShowName(channelIndex);
			
			SetVariableInDatabase(label);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the fraction of the current show already elapsed. For example, a show from 20:00
		/// to 21:00 at 20:15 gives 900 / 3600 = 0.25.
		/// </summary>
		public void SetProgressbarFromShowInfo(object callback, object errorHandlingParameters)
		{
			// It uses whatever parameter dictionary was last converted.
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int channelIndex = GetIntegerFromParameter("channelIndex");
			int channelId = ZenlaraBackend.getInstance.Channels.GetLiveChannelId(channelIndex);
			
			List<ZenlaraEPG.ShowInfo> showInfoList = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
			// With no current show, or a show whose end is not after its start, the callback still
			// runs but no value is written.
			if(showInfoList.Count == 0)
			{
				_CallbackMethod();
				return;
			}
			
			double duration = showInfoList[0].enddate.Subtract (showInfoList[0].startdate).TotalSeconds;
			double running = DateTime.Now.Subtract(showInfoList[0].startdate).TotalSeconds;
			if(duration <= 0)
			{
				_CallbackMethod();
				return;
			}
			
			// Math.Max and Math.Min clamp before the cast, so a clock before the start gives 0 and
			// a clock past the end gives 1.
			float show_progress = (float) Math.Min (Math.Max(running/duration, 0f), 1f);
			SetVariableInDatabase(show_progress);
			_CallbackMethod();
		}

		/// <summary>
		/// Starts a backend search for the searchKey parameter and writes no variable.
		/// GetSearchShowId and GetSearchInfoText read search data from the backend afterwards.
		/// </summary>
		public void SearchShow(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
            string searchKey = GetStringFromParameter("searchKey");
			
			ZenlaraBackend.getInstance.EPG.SearchShow(searchKey);
			_CallbackMethod();
		}

		/// <summary>
		/// Stores the showid at position showIndex in the backend's search results. It stores -1
		/// when the index is negative or not below the result count; with three results, index 3
		/// gives -1.
		/// </summary>
		public void GetSearchShowId(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			int showIndex = GetIntegerFromParameter("showIndex");
			
			List<ZenlaraEPG.ShowInfo> list = ZenlaraBackend.getInstance.EPG.GetSearchResults();
			long showid = -1;
			
			if(showIndex >= 0 && showIndex < list.Count)
			{
				showid = list[showIndex].showid;
			}
			UnityEngine.Debug.Log("EPG GetShowID for index: " + showIndex + " = " + showid);

			SetVariableInDatabase(showid);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Stores the backend's search info text as returned.
		/// </summary>
		public void GetSearchInfoText(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			string info = ZenlaraBackend.getInstance.EPG.GetSearchInfoText();

			SetVariableInDatabase(info);
			_CallbackMethod();
		}

		/// <summary>
		/// Stores elapsed seconds divided by total seconds for the show given by the lowercase
		/// showid parameter (the other methods use showId). Only the lower bound is applied, so 90
		/// minutes into a 60-minute show gives 1.5.
		/// </summary>
		public void GetLivePlayPosition(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			string stringShowId = GetStringFromParameter("showid");
			// Convert.ToInt64 throws on a non-numeric string and returns 0 for null.
			long showId = Convert.ToInt64(stringShowId);

			ZenlaraEPG.ShowInfo showInfo = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId (showId);
			DateTime now = DateTime.Now;
			float timeDelta = (float) now.Subtract(showInfo.startdate).TotalSeconds;
			float timeComplete = (float) showInfo.enddate.Subtract(showInfo.startdate).TotalSeconds;
			float value = timeDelta / timeComplete;
			value = UnityEngine.Mathf.Max (0, value);

			SetVariableInDatabase (value);
			_CallbackMethod ();
		}

		/// <summary>
		/// Stores true once the HH:mm time in the endtime parameter has passed, and false
		/// otherwise.
		/// </summary>
		public void IsShowFinished(object callback, object errorHandlingParamters)
		{
			SetErrorHandlingParameters (errorHandlingParamters);
			_CallbackMethod = ConvertCallback (callback);
			string stringEndTime = GetStringFromParameter ("endtime");

			DateTime endTime;
			// On a failed parse only a warning is logged; endTime then holds DateTime.MinValue,
			// whose date is not today, so the result is true.
			if (!DateTime.TryParseExact (stringEndTime, "HH:mm", CultureInfo.InvariantCulture, new DateTimeStyles (), out endTime))
			{
				UnityEngine.Debug.LogWarning("EPG couldn't parse exact");
			}
			// A parsed "HH:mm" value gets today's date. One minute of grace is added, so "20:15"
			// counts as finished only after 20:16. An end time more than twelve hours past is one
			// after midnight, so it is taken on the next day.
			endTime = endTime.Add (new TimeSpan (0, 1, 0));
			// Example: at 23:00, an endtime of "01:30" becomes 01:31 today, which is 21.5 hours
			// back. It therefore moves to tomorrow, and the show is not finished.
			if (endTime.Date == DateTime.Today && DateTime.Now.Subtract (endTime).TotalHours > 12)
			{
				endTime = endTime.AddDays (1);
			}

			// Equal times count as not finished.
			if (DateTime.Compare (DateTime.Now, endTime) <= 0)
			{
				SetVariableInDatabase (false);
			}
			else
			{
				SetVariableInDatabase (true);
			}

			_CallbackMethod ();
		}
		
		/// <summary>
		/// Returns an empty string for every command name listed here and HandleCommandNotKnown's
		/// result for any other name, so a new command method must also be added to this list. The
		/// parameters it converts stay in _ParameterDictionary, where the command methods read
		/// them.
		/// </summary>
		public string VerifyZenlaraCommand(object methodName, object parameters)
		{
			string methodStr = (string) methodName;
			_ParameterDictionary = ConvertParameters(parameters);
			string result = string.Empty;
			
			switch (methodStr)
			{
			case "GetCurrentShowNameOnChannel":
			case "GetCurrentShowTitleOnChannel":
			case "GetCurrentShowSubtitleOnChannel": 
			case "GetCurrentShowInfo":
			case "GetCurrentShowContent":
			case "SetProgressbarFromShowInfo":
			case "GetShowInfo":
			case "GetShowTitle":
			case "GetShowSubtitle":
			case "GetShowContent":
			case "GetShowStartDate":
			case "GetShowEndDate":
			case "SearchShow":
			case "GetSearchShowId":
			case "GetSearchInfoText":
			case "GetContainingChannel":
			case "GetLivePlayPosition":
			case "GetCurrentShowInfoFromShowID":
			case "IsShowFinished":
				{
					break;
				}
			default:
				{
					result = HandleCommandNotKnown(methodStr);
					break;
				}
			}
			
			return result;
		}
	}
}
