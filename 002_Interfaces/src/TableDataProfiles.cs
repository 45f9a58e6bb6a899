/*
 * Serves the user's profile channel list to a table, giving each entry's ChannelName as
 * "displayName" and a 1-based "position". The constructor loads the list at once. After that,
 * IsDirty reports the backend's ProfileDirty flag, and UpdateData reloads the list and clears that
 * flag, so each backend change triggers one refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableDataProfiles : ITableDataInterface
{
    private List<ZenlaraUser.ProfileEntry> _profileData;

    public TableDataProfiles()
    {
        _profileData = new List<ZenlaraUser.ProfileEntry>();
        this.UpdateData();
    }

    public void Initialize( Module module = null )
    {
    }
	
	public void UpdateData()
	{
        _profileData = ZenlaraBackend.getInstance.User.GetProfileChannelList();
        ZenlaraBackend.getInstance.User.ProfileDirty = false;
	}
	
	public bool IsDirty()
	{
        return ZenlaraBackend.getInstance.User.ProfileDirty;
    }
	
	public string GetText( string fieldId, int listIndex )
	{
        string ret = string.Empty;

        switch (fieldId)
        {
            case "displayName":
                ret = _profileData[listIndex].ChannelName;
                break;
            case "position":
                // Index 2 yields "3".
                ret = (++listIndex).ToString();
                break;
        }
		
		return ret;
	}
	
	public int GetInt( string fieldId, int listIndex )
	{
		return 0;
	}
	
	public Texture2D GetImage( string fieldId, int listIndex )
	{
		return null;
	}
	
	public int GetCount()
	{
        return _profileData.Count;
	}
}
