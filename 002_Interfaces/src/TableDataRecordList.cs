/*
 * Presents the recorder's recordings as table rows with a title, a channel-and-time line, download
 * speed with duration, download or recording progress as a percentage, and a thumbnail. UpdateData
 * refreshes the recorder's textures, copies the recording dictionary's values into an array and
 * clears RecordingsDirty, and the accessors then read rows from that array. The constructor leaves
 * the array unset, so UpdateData has to run before any accessor. GetCount asks the backend
 * directly rather than the array, which is why each accessor first checks the index against the
 * array length.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

public class TableDataRecordList : ITableDataInterface
{
    /// <summary>
    /// Rows follow the dictionary's value order, and row indices refer to positions in this array.
    /// </summary>
    private ZenlaraRecorder.ShowInfo[] _recordings;

    public TableDataRecordList()
    {
    }

    public void Initialize( Module module = null )
    {
    }

    public void UpdateData()
    {
        ZenlaraBackend.getInstance.Recorder.UpdateTextures();

        var recordings = ZenlaraBackend.getInstance.Recorder.GetRecordings();
        _recordings = new ZenlaraRecorder.ShowInfo[recordings.Count];
        recordings.Values.CopyTo(_recordings, 0);

        ZenlaraBackend.getInstance.Recorder.RecordingsDirty = false;
    }

    public bool IsDirty()
    {
        return ZenlaraBackend.getInstance.Recorder.RecordingsDirty;
    }

    public string GetText( string fieldId, int listIndex )
    {
        string ret = string.Empty;

        // An index beyond the copied array yields an empty string instead of throwing.
        if (listIndex >= _recordings.Length) //buggy race condition
        {
            return ret;
        }

        ZenlaraRecorder.ShowInfo rec = _recordings[listIndex];
        DateTime startTime = rec.startdate;
        DateTime endTime = rec.enddate;
        int channelID = rec.channelid;
        string channelName = ZenlaraBackend.getInstance.Channels.GetChannelDisplayName(channelID);

        switch (fieldId)
        {
            case "title":
                ret = rec.title;
                break;
            case "time":
                // The German culture fixes the layout, giving text such as "channelName |
                // dd.MM.yyyy | 20:15 - 21:45".
                CultureInfo ci = CultureInfo.CreateSpecificCulture("de-DE");
                string date = startTime.ToString("dd.MM.yyyy", ci);
                string beginTime = startTime.ToString("HH:mm", ci);
                string stopTime = endTime.ToString("HH:mm", ci);
                ret = channelName + " | " + date + " | " + beginTime + " - " + stopTime;
                break;
            case "duration":
                // The speed is shown only while a speed is present, the download is below 100 and
                // the status is Started or Running.
                if (rec.speed != string.Empty && rec.position != 100)
                {
                    if (rec.dlStatus == (int)ZenlaraRecorder.DownloadStatus.Started || rec.dlStatus == (int)ZenlaraRecorder.DownloadStatus.Running)
                    {
                        // The speed string is parsed as an integer and divided by 1000, so "2500"
                        // shows as "2.50 MBit/s | " in front of the duration.
                        float mbit = Convert.ToInt32(rec.speed) / 1000.0f;
                        string mbitString = string.Format("{0:F2} MBit/s", mbit);
                        ret = mbitString + " | ";
                    }

                }

                // The duration is the rounded number of minutes between start and end, so 20:15 to
                // 21:45 gives "90 Min".
                int duration = Mathf.RoundToInt((float)endTime.Subtract(startTime).TotalMinutes);
                ret += duration + " Min";
                break;
            case "listIndex":
                ret = listIndex.ToString();
                break;
            default:
                break;
        }

        return ret;
    }

    public int GetInt( string fieldId, int listIndex = 0 )
    {
        int ret = 0;

        if (listIndex >= _recordings.Length) //buggy race condition
        {
            return ret;
        }

        ZenlaraRecorder.ShowInfo rec = _recordings[listIndex];

        switch (fieldId)
        {
            case "dlposition":
                ret = rec.position;
                // A finished download reports 100 whatever position holds.
                if (rec.dlStatus == (int) ZenlaraRecorder.DownloadStatus.Finished)
                { 
                    ret = 100;
                }
                break;
            case "recposition":
                {
                    int duration = (int) (rec.enddate - rec.startdate).TotalSeconds;
                    TimeSpan serverTimeOffset = ZenlaraBackend.getInstance.User.ServerTimeOffset;
                    // Elapsed seconds since the start are measured on server time by adding
                    // ServerTimeOffset to local time, then clamped to the range 0 to duration.
                    float currentTime = (float) (DateTime.Now + serverTimeOffset - rec.startdate).TotalSeconds;

                    if (currentTime > duration)
                    {
                        currentTime = duration;
                    }
                    else if (currentTime < 0)
                    {
                        currentTime = 0;
                    }

                    float pos;
                    // A zero-length recording takes this branch, which avoids dividing by zero.
                    if (duration == 0)
                    {
                        pos = 100;
                    }
                    else
                    {
                        // For a 3600-second recording 900 seconds in, pos is 0.25 and the result
                        // is 25.
                        pos = currentTime / duration;
                    }

                    // A recording not present on the server reports 0 progress regardless of time.
                    if (rec.existsOnServer == 0)
                    {
                        pos = 0;
                    }

                    ret = (int) (pos * 100);
                    break;
                }
        }

        return ret;
    }

    public Texture2D GetImage( string fieldId, int listIndex )
    {
        Texture2D tex = null;

        if (listIndex >= _recordings.Length) //buggy race condition
        {
            return tex;
        }

        switch (fieldId)
        {
            case "image":
                // Only "image" returns a texture, and other ids give null.
                tex = _recordings[listIndex].texture;
                break;
        }

        return tex;
    }

    public int GetCount()
    {
        return ZenlaraBackend.getInstance.Recorder.GetNumberOfRecords();
    }
}
