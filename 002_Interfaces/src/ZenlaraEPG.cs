/*
 * Reads programme-guide rows from the backend's local database into ShowInfo values and formats
 * them for display. Every query first stamps epgDataModel.LockStamp with the current time. It then
 * sets CommandText on the single shared iDbCommand and runs ExecuteReader at once, so those two
 * steps must stay together. The range query returns shows that overlap a time window. The id
 * lookups return either a list or a cached single show. SearchShow filters titles to the user's
 * profile channels and keeps its key and results for GetSearchResults and GetSearchInfoText.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ZenlaraEPG
{
	/// <summary>
	/// One guide row; times come from the database as DateTime.
	/// </summary>
	public struct ShowInfo
	{
		public long showid;
		public int channelid;
		public System.DateTime startdate;
		public System.DateTime enddate;
		public string title;
		public string subtitle;
		public string content;
		public int lantarenid;
	}

	/// <summary>
	/// Single-show cache keyed by show id, filled by GetShowInfoFromShowId(long); nothing in this
	/// class removes entries.
	/// </summary>
	private Dictionary<long, ShowInfo> _showCache = null;

	// constructor
	public ZenlaraEPG()
	{
		_showCache = new Dictionary<long, ShowInfo>();
	}

	/// <summary>
	/// Starts true, and SearchShow sets it true again; nothing here sets it false, so callers reset
	/// it through the setter.
	/// </summary>
	private bool _searchResultsDirty = true;

	public bool SearchResultsDirty
	{
		get
		{
			return _searchResultsDirty;
		}
		set
		{
			_searchResultsDirty = value;
		}
	}

	//----------------------------    EPG-Data  ------------------------------

	// receiving the list of shows inside a given timespan on a given channel
	public List<ShowInfo> GetShowInfo(int channelId, System.DateTime startDate, System.DateTime endDate)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp = System.DateTime.Now;
		
		List<ShowInfo> resultList = new List<ShowInfo>();
		// A fixed pattern with the invariant culture keeps the query text the same whatever the
		// device locale.
		string start = startDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		string end = endDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		
		// Crappy DateTime Filter
		// show start or end are within range
		// show starts before and ends after range
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT showid, channelid, startdate, enddate, title, subtitle, content, lantarenid FROM epgdata WHERE channelid = '" + channelId + "' AND ((startdate >='" + start + "' AND  startdate < '" + end + "') OR (enddate > '" + start + "' AND enddate <= '" + end + "') OR (startdate < '" + start + "' AND enddate > '" + end + "'))";
		
		// The reader is disposed when the loop ends.
		using (IDataReader reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
		while (reader.Read())
		{
			ZenlaraEPG.ShowInfo info = new ZenlaraEPG.ShowInfo();
			
			info.showid = reader.GetInt64(0);
			info.channelid = reader.GetInt16(1);
			info.startdate = reader.GetDateTime(2);
			info.enddate = reader.GetDateTime(3);
			info.title = reader.GetString(4);
			info.subtitle = reader.GetString(5);
			info.content = reader.GetString(6);
			// lantarenid is selected but never read, so it stays 0 in every result.
			resultList.Add(info);
		}
		return resultList;
	}
	
	// receiving a special show identified by its global unique id
	public List<ShowInfo> GetShowInfoFromShowId(long showID, System.DateTime startDate, System.DateTime endDate)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp = System.DateTime.Now;
		
		List<ShowInfo> resultList = new List<ShowInfo>();
		string start = startDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		string end = endDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT showid, channelid, startdate, enddate, title, subtitle, content, lantarenid FROM epgdata WHERE showid = '" + showID + "'";
		
		using (IDataReader reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
		while (reader.Read())
		{
			ZenlaraEPG.ShowInfo info = new ZenlaraEPG.ShowInfo();
			info.showid = reader.GetInt64(0);
			info.channelid = reader.GetInt16(1);
			info.startdate = reader.GetDateTime(2);
			info.enddate = reader.GetDateTime(3);
			info.title = reader.GetString(4);
			info.subtitle = reader.GetString(5);
			info.content = reader.GetString(6);
			resultList.Add(info);
		}
		return resultList;
	}
	
	public ShowInfo GetShowInfoFromShowId(long showId)
	{
		// A cache hit skips the database and leaves LockStamp unchanged.
		if (_showCache.ContainsKey(showId))
		{
			return _showCache[showId];
		}
		
		ZenlaraInterface.Instance.epgDataModel.LockStamp = System.DateTime.Now;

		ShowInfo show = new ShowInfo();

		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT showid, channelid, startdate, enddate, title, subtitle, content FROM epgdata WHERE showid = '" + showId + "'";
		
		using (IDataReader reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())

		while (reader.Read())
		{
			show.showid = reader.GetInt64(0);
			show.channelid = reader.GetInt32(1);
			show.startdate = reader.GetDateTime(2);
			show.enddate = reader.GetDateTime(3);
			show.title = reader.GetString(4);
			show.subtitle = reader.GetString(5);
			show.content = reader.GetString(6);
		}
		
		_showCache[showId] = show;
		return show;
	}
	
	//Search to show
	private string _searchKey;
	private List<ShowInfo> _searchResults;
	
	/// <summary>
	/// search for a show.
	/// </summary>
    /// <remarks>
	/// Use getSearchResults to receive the results!
    /// </remarks>
	/// <param name="searchKey">
	/// searchkey and filter-parameters
	/// </param>
	public void SearchShow(string searchKey)
	{
		ZenlaraInterface.Instance.epgDataModel.LockStamp = System.DateTime.Now;
		
		SearchResultsDirty = true;
		_searchKey 			= searchKey;
		_searchResults 		= new List<ShowInfo>();
		IDataReader reader;
		// Builds a clause of the form "AND channelid IN (a,b,c)", with no comma after the last
		// profile channel.
		string newSearch = "AND channelid IN (";

		List<ZenlaraUser.ProfileEntry> profileChannels = ZenlaraBackend.getInstance.User.GetProfileChannelList();

		foreach (ZenlaraUser.ProfileEntry entry in profileChannels)
		{
			newSearch = newSearch + entry.ChannelId;
			
			if (entry.Equals(profileChannels.Last()) == false)
			{
				newSearch = newSearch + ",";
			}
		}
		
		newSearch = newSearch + ")";
		
		// Doubling single quotes keeps a quote inside the LIKE literal; for example, it's becomes
		// it''s.
		string escapedSearchKey = (searchKey ?? "").Replace("'", "''");
		ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT showid, channelid, startdate, enddate, title, subtitle, content FROM epgdata WHERE title like '%" + escapedSearchKey + "%' " + newSearch;

		try
		{
			using (reader = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
			
			while (reader.Read())
			{
				ZenlaraEPG.ShowInfo info = new ZenlaraEPG.ShowInfo();
				info.showid = reader.GetInt32(0);
				info.channelid = reader.GetInt16(1);
				info.startdate = reader.GetDateTime(2);
				info.enddate = reader.GetDateTime(3);
				info.title = reader.GetString(4);
				info.subtitle = reader.GetString(5);
				info.content = reader.GetString(6);
				_searchResults.Add(info);
			}
		}
		
		catch (System.Exception e)
		{
			Debug.Log("ZenlaraEPG SearchShow Database-query failed with message: " + e.Message);
		}
	}
	
	//Result to search value > bekommt über die Search() den Ausdruck als Variable
	/// <summary>
	/// returns the search result.
	/// </summary>
	/// <returns>
	/// List of ShowInfo-structs with all necessary data.
	/// </returns>
	public List<ShowInfo> GetSearchResults()
	{
		return _searchResults;
	}
	

	/// <summary>
	/// formats a show-info for display
	/// </summary>
    // <remarks>
    /// Accesses also the channel list to retrieve the channel name.
    /// </remarks>
	public string GetShowInfoText(ShowInfo info)
	{
		// For example, channel "One", 20:15 to 21:45 gives "One | <day.month.year> | 20:15 - 21:45
		// (90 Minuten)". The channel part is dropped when no name is found.
		string text = "";
		
		string channelName = ZenlaraBackend.getInstance.Channels.GetLiveChannelDisplayNameById (info.channelid);
		if (!string.IsNullOrEmpty (channelName))
		{
			text += channelName;
			text += " | ";
		}
		
		text += info.startdate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
		text += " | ";
		text += info.startdate.ToString("HH:mm");
		text += " - ";
		text += info.enddate.ToString("HH:mm");
		text += " (";
		// The length is rounded to whole minutes; 89.6 minutes shows as 90.
		int minutes = Mathf.RoundToInt((float)info.enddate.Subtract(info.startdate).TotalMinutes);
		text += minutes;
		text += " Minuten";
		text += ")";
		return text;
	}

	
	/// <summary>
	/// formats a search info for display
	/// </summary>
	public string GetSearchInfoText()
	{
		// _searchResults is null until SearchShow has run, so this must be called after a search.
		return "Suche: „" + _searchKey + "“ (" + _searchResults.Count + " Treffer)";
	}

}
