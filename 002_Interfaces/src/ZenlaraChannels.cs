/*
 * Answers channel questions from the local database through the one command object that Storage
 * exposes, replacing its CommandText before each query. At construction it loads every channels
 * row into a dictionary keyed by channel id, builds a copy sorted by display name and loads the
 * Live-TV favourite list. ReadChannelList, FilterDisplayNamesWithProfile and
 * RefreshLiveChannelsList refresh these later. Index-based methods map an index to a channel
 * through the position column of the active profile's favourite list, then ask the EPG for the
 * show covering the current instant. Most query methods first set the EPG data model's LockStamp
 * to the current time.
 */
using UnityEngine;
using PririVia;
using System.Collections.Generic;
using System.Data;
using System;
using New_ChannelControl;

public class ZenlaraChannels
{
    /// <summary>
    /// A value type, so entries read from the dictionary or the list are copies; changing one does
    /// not change the cache.
    /// </summary>
    public struct ChannelData
    {
        public ChannelData(int channelId, string displayName, string epgName, int streamingChannel, int recorderChannel, Texture2D logo, bool isHighDefinition, int packageId, string errorMessage)
        {
            ChannelId = channelId;
            DisplayName = displayName;
            EpgName = epgName;
            StreamingChannel = streamingChannel;
            RecorderChannel = recorderChannel;
            Logo = logo;
            IsHighDefinition = isHighDefinition;
            PackageId = packageId;
            ErrorMessage = errorMessage;
        }

        public int ChannelId;
        public string DisplayName;
        public string EpgName;
        public int StreamingChannel;
        public int RecorderChannel;
        public Texture2D Logo;
        public bool IsHighDefinition;
        public int PackageId;
        public string ErrorMessage;
    }

    /// <summary>
    /// Set to true at construction and whenever FilterDisplayNamesWithProfile rebuilds the list;
    /// only outside code clears it, through ChannelsDirty.
    /// </summary>
    private bool _channelsDirty = true;
    private Dictionary<int, ChannelData> _channelData;
    private List<ChannelData> _channelDataList;
    private List<int> _liveChannels;

    /// <summary>
    /// Order matters here: ReadChannelList must fill the dictionary before CreateDisplayNamesList
    /// copies it.
    /// </summary>
    public ZenlaraChannels()
    {
        _channelData = new Dictionary<int, ChannelData>();

        ReadChannelList();
        _channelDataList = CreateDisplayNamesList();
        _channelsDirty = true;
        _liveChannels = GetLiveChannels();
    }

    public List<int> LiveChannels
    {
        get { return _liveChannels; }
    }

    public bool ChannelsDirty
    {
        get { return _channelsDirty; }
        set { _channelsDirty = value; }
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, so a'b becomes a''b; null becomes
    /// an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Reads the fixed Live-TV favourite list rather than the active profile's list. Rows come in
    /// the order the reader returns them, since the query has no ORDER BY, and ids are read as
    /// 16-bit integers.
    /// </summary>
    private List<int> GetLiveChannels()
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        List<int> liveChannels = new List<int>();
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT channelid FROM favlists WHERE favlistname = 'Live-TV'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        while (reader1.Read())
        {
            Int16 channelId = reader1.GetInt16(0);
			liveChannels.Add(channelId);
        }
        return liveChannels;
    }
    public void RefreshLiveChannelsList()
    {
        _liveChannels = GetLiveChannels();
    }

    /// <summary>
    /// Counts the rows in the active profile's favourite list; the result stays 0 if the query
    /// returns no row.
    /// </summary>
    public int GetLiveChannelCount()
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        int channelCount = 0;
        string profile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB();
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT count(*) FROM favlists WHERE favlistname='" + EscapeSql(profile) + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int16 channelId = reader1.GetInt16(0);
            channelCount = channelId;
        }

        return channelCount;
    }



    /// <summary>
    /// Looks up the localmrl of the channel at index in the active profile's list. An unfilled
    /// index yields channel id -1, which matches no row, so the result is then empty.
    /// </summary>
    public string GetLiveChannelStreamURL(int index)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        string Url = string.Empty;

        int channelId = GetLiveChannelId(index);

        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT localmrl FROM localchannels WHERE channelid ='" + channelId + "'";

        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Url = reader1.GetString(0);
        }
        return Url;
    }

    /// <summary>
    /// Returns true when any localchannels row exists for the id; the stored value itself is not
    /// examined.
    /// </summary>
    public bool IsLiveChannelWithID (int channelid)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        bool isLiveChannel = false;

        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT localmrl FROM localchannels WHERE channelid ='" + channelid + "'";

        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            isLiveChannel = true;
        }
        return isLiveChannel;
    }

    /// <summary>
    /// Returns true only when the streamingchannel column is exactly 1; a missing row gives false.
    /// </summary>
    public bool IsBoolStreamable(int channelid)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        bool isStreamable = false;

        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT streamingchannel FROM channels WHERE channelid ='" + channelid + "'";

        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int32 streamingChannel = reader1.GetInt32(0);

            if(streamingChannel == 1)
               isStreamable = true;
        }
        return isStreamable;
    }

    /// <summary>
    /// Applies the same test as IsBoolStreamable to the recorderchannel column.
    /// </summary>
    public bool IsBoolRecordable(int channelid)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        bool isRecordable = false;

        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT recorderchannel FROM channels WHERE channelid ='" + channelid + "'";

        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int32 recorderChannel = reader1.GetInt32(0);

            if (recorderChannel == 1)
                isRecordable = true;
        }
        return isRecordable;
    }

    /// <summary>
    /// Returns the showid of the show airing now on the indexed channel, or 0 when none is found.
    /// This is the same no-show value that the EPG commands test for.
    /// </summary>
    public long GetLiveShowId(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        if(result.Count > 0)
            return result[0].showid;

        return 0;
    }

    /// <summary>
    /// Maps a position in the active profile's favourite list to a channel id, or -1 when no row
    /// has that position. For example, index 2 selects the row with position '2'.
    /// </summary>
    public int GetLiveChannelId(int index)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        string profile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB();
        int channelId = -1;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT channelid FROM favlists WHERE favlistname = '" + EscapeSql(profile) + "' AND position = '" + index + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int16 tempChannelId = reader1.GetInt16(0);
            channelId = tempChannelId;
        }


        return channelId;

    }
    /// <summary>
    /// Performs the same mapping against the position column of the epgdata table, without a
    /// profile filter, and returns -1 when no row matches.
    /// </summary>
    public int GetChannelIdFromEPG(int index)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        string profile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB();
        int channelId = -1;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT channelid FROM epgdata WHERE position = '" + index + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int16 tempChannelId = reader1.GetInt16(0);
            channelId = tempChannelId;
        }


        return channelId;

    }

    /// <summary>
    /// Does the reverse of GetLiveChannelId, returning the channel's position in the active
    /// profile's list, or 0 when the channel is not in it.
    /// </summary>
    public int GetLiveChannelIndex(int channelId)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        string profile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB();
        int index = 0;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT position FROM favlists WHERE favlistname='" + EscapeSql(profile) + "' AND channelid='" + channelId + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            Int16 tmpIndex = reader1.GetInt16(0);
            index = tmpIndex;
        }
        return index;
    }

    /// <summary>
    /// With no show airing, a fixed message text is returned instead of an empty string.
    /// </summary>
    public string GetLiveChannelShowTitle(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        if (result.Count > 0)
            return result[0].title;

        return "Programminformationen liegen nicht vor";
    }

    public string GetLiveChannelShowSubtitle(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        if (result.Count > 0)
            return result[0].subtitle;

        return string.Empty;
    }

    /// <summary>
    /// Joins the title and subtitle with " | ", so a title A with an empty subtitle gives "A | ".
    /// </summary>
    public string GetLiveChannelShowName(int index) //Title & Subtitle
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        if (result.Count > 0)
            return result[0].title + " | " + result[0].subtitle;

        return string.Empty;
    }

    public string GetLiveChannelShowContent(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        if (result.Count > 0)
            return result[0].content;
        
        return string.Empty;
    }

    /// <summary>
    /// Reads the name from the channels table rather than the cached dictionary, so changes made
    /// since the last ReadChannelList show up here.
    /// </summary>
    public string GetLiveChannelDisplayName(int index)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        int channelId = GetLiveChannelId(index);
        string displayName = string.Empty;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT displayname FROM channels WHERE channelid ='" + channelId + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            displayName = reader1.GetString(0);
        }

        return displayName;
    }

    /// <summary>
    /// Uses the cache loaded by ReadChannelList; unknown ids, including -1, give an empty string.
    /// </summary>
    public string GetChannelDisplayName(int channelid)
    {
        if(!_channelData.ContainsKey(channelid))
            return string.Empty;

        return _channelData[channelid].DisplayName;
    }

    /// <summary>
    /// Returns DateTime's default value, DateTime.MinValue, when no show is airing.
    /// </summary>
    public DateTime GetLiveChannelStartDate(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        DateTime date = new DateTime();
        if (result.Count > 0)
            date = result[0].startdate;
        
        return date;
    }

    /// <summary>
    /// Returns DateTime.MinValue when no show is airing.
    /// </summary>
    public DateTime GetLiveChannelEndDate(int index)
    {
        int channelId = GetLiveChannelId(index);
        List<ZenlaraEPG.ShowInfo> result = ZenlaraBackend.getInstance.EPG.GetShowInfo(channelId, DateTime.Now, DateTime.Now);
        DateTime date = new DateTime();
        if (result.Count > 0)
            date = result[0].enddate;
        
        return date;
    }
	
	/// <summary>
	/// Looks up a display name in the database by channel id; the result is empty when the id has
	/// no row.
	/// </summary>
	public string GetLiveChannelDisplayNameById(int channelid)
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        string displayName = string.Empty;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT displayname FROM channels WHERE channelid ='" + channelid + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            displayName = reader1.GetString(0);
        }
        
        return displayName;
    }
    
    /// <summary>
    /// Clears and refills the cache from the channels table, and Dictionary.Add throws on a
    /// repeated channelid. hdquality is read as text and only "1" counts as HD, and every logo is
    /// set to Unity's shared white texture. The sorted list is not rebuilt here.
    /// </summary>
    public void ReadChannelList()
    {
        ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
        _channelData.Clear();
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT channelid, displayname, epgname, streamingchannel, recorderchannel, hdquality, packageid, errormessage FROM channels";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        while (reader1.Read())
        {
            int channelId = reader1.GetInt32(0);
            string displayName = reader1.GetString(1);
            string epgName = reader1.GetString(2);
            int streamingChannel = reader1.GetInt32(3);
            int recorderChannel = reader1.GetInt32(4);
            bool isHighDefinition = reader1.GetString(5) == "1";
            int packageId = reader1.GetInt32(6);
            string errorMessage = reader1.GetString(7);
            _channelData.Add(channelId, new ChannelData(channelId, displayName, epgName, streamingChannel, recorderChannel, Texture2D.whiteTexture, isHighDefinition, packageId, errorMessage));
        }
    }

    /// <summary>
    /// Copies the cached values and sorts them by DisplayName with string.CompareTo, which compares
    /// using the current culture.
    /// </summary>
    private List<ChannelData> CreateDisplayNamesList()
    {
        List<ChannelData> displayNamesList;
        displayNamesList = new List<ChannelData>();
        foreach (ChannelData t in _channelData.Values)
        {
            displayNamesList.Add(t);
        }
        displayNamesList.Sort(delegate(ChannelData s1, ChannelData s2) { return s1.DisplayName.CompareTo(s2.DisplayName); });

        return displayNamesList;
    }

    public List<ChannelData> GetListDisplayNames()
    {
        return _channelDataList;
    }

    /// <summary>
    /// Rebuilds the sorted list, then, for each channel in the user's profile, removes the first
    /// entry whose display name equals the name stored in the database for that id. The list ends
    /// up holding channels outside the profile, with one entry removed per profile entry even when
    /// display names repeat.
    /// </summary>
    public void FilterDisplayNamesWithProfile()
    {
        _channelDataList = CreateDisplayNamesList();
        List<ZenlaraUser.ProfileEntry> profileChannelList = ZenlaraBackend.getInstance.User.GetProfileChannelList();
        for (int i = 0; i < profileChannelList.Count; i++)
        {
            string displayName = GetLiveChannelDisplayNameById(profileChannelList[i].ChannelId);
            for (int j = 0; j < _channelDataList.Count; j++)
            {
                if (_channelDataList[j].DisplayName == displayName)
                {
                    _channelDataList.RemoveAt(j);
                    break;
                }
            }
        }
        _channelsDirty = true;
    }

    /// <summary>
    /// Indexes the filtered, sorted list. An index at or past its end gives 0, and a negative index
    /// throws from the List indexer.
    /// </summary>
    public int GetChannelIdByIndex(int index)
    {
        if(index >= _channelDataList.Count)
            return 0;

        return _channelDataList[index].ChannelId;
    }

    /// <summary>
    /// Both bounds are inclusive, so a show that ends exactly now still counts as live.
    /// </summary>
    public bool IsShowLive(int showId)
    {
        bool live = false;
        ZenlaraEPG.ShowInfo show = ZenlaraBackend.getInstance.EPG.GetShowInfoFromShowId(showId);
        if (show.startdate <= DateTime.Now && show.enddate >= DateTime.Now)
        {
            live = true;
        }
        return live;
    }
    
    /// <summary>
    /// Reads packageid as a string, where "0" marks the basic package; a missing row gives false.
    /// </summary>
    public bool IsInBasicPacket(int channelID)
    {
        string channelPackage = string.Empty;
        bool isInPackage = false;
        ZenlaraBackend.getInstance.Storage.iDbCommand.CommandText = "SELECT packageid FROM channels WHERE channelid ='" + channelID + "'";
        using (IDataReader reader1 = ZenlaraBackend.getInstance.Storage.iDbCommand.ExecuteReader())
        if (reader1.Read())
        {
            channelPackage = reader1.GetString(0);
        }
        if (channelPackage == "0")
        {
            isInPackage = true;
        }
        return isInPackage;
    }
    
    /// <summary>
    /// Checks the first channelCount entries of each tariff's semicolon-separated package list for
    /// the channel's package id. A match in the booked tariff returns false at once, while a match
    /// in another tariff sets the result to true; a channel missing from the cache gives false.
    /// Example: with tariff 1 booked and package 5, tariff 0 "3;5" sets true, then tariff 1 "5"
    /// returns false.
    /// </summary>
    public bool IsBookable(int channelID)
    {
        int currentTariff = ZenlaraBackend.getInstance.User.bookedTariffId;
        bool isBookable = false;
        for (int i = 0; i < ZenlaraBackend.getInstance.User.GetNumberOfTarifs(); i++) {
            bool tariffExists;
            ZenlaraUser.TariffData tariff =ZenlaraBackend.getInstance.User.GetTarifInfos(i, out tariffExists);
            if(tariffExists && _channelData.ContainsKey(channelID))
            {
                string[] channelIDs = tariff.channelPackage.Split(';');
                for(int j = 0; j < tariff.channelCount; j++)
                {
                    int sendersID = _channelData[channelID].PackageId;
                    if(channelIDs[j] == sendersID.ToString() && currentTariff == i)
                        return false;
                    else if  (channelIDs[j] == sendersID.ToString() && currentTariff != i)
                    {
                        isBookable = true;   
                    }
                }
            }
        }
        return isBookable;
    }
}
