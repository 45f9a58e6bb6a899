/*
 * Adapts the backend's channel list to the table data interface, so a table can show each
 * channel's display name and its 1-based position. UpdateData takes the list from the backend and
 * clears the backend's ChannelsDirty flag, so a caller polling IsDirty refreshes once per change.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableDataChannels: ITableDataInterface
{
    private List<ZenlaraChannels.ChannelData> _channels;

    public TableDataChannels()
    {
        _channels = new List<ZenlaraChannels.ChannelData>();
        this.UpdateData();
    }

    public void Initialize( Module module = null )
    {
    }
	
	public void UpdateData()
	{
        _channels = ZenlaraBackend.getInstance.Channels.GetListDisplayNames();
        ZenlaraBackend.getInstance.Channels.ChannelsDirty = false;
	}
	
	public bool IsDirty()
	{
        return ZenlaraBackend.getInstance.Channels.ChannelsDirty;
	}
	
	public string GetText( string fieldId, int listIndex )
	{
        string ret = string.Empty;

        switch (fieldId)
        {
            case "displayName":
                ret = _channels[listIndex].DisplayName;
                break;
            case "position":
                // Pre-increment turns the 0-based row index into a 1-based position: index 0 gives
                // "1".
                ret = (++listIndex).ToString();
                break;
            default:
                break;
        }

        return ret;
	}
	
	public int GetInt( string fieldId, int listIndex = 0 )
	{
        return 0;
	}
	
	public Texture2D GetImage( string fieldId, int listIndex )
	{
        return null;
    }
	
	public int GetCount()
	{
        return _channels.Count;
    }
}
