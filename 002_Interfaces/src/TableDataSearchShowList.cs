/*
 * Exposes the EPG search results as table rows with a title, an info text built by the EPG backend
 * and the row index. UpdateData copies the results into an array and clears SearchResultsDirty.
 * GetCount reads the live result count, so the row accessors check indexes against the copied
 * array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TableDataSearchShowList: ITableDataInterface
{
    private ZenlaraEPG.ShowInfo[] _shows;

    public TableDataSearchShowList()
    {
    }

    public void Initialize(Module module = null)
    {
    }

    public void UpdateData()
    {
        List<ZenlaraEPG.ShowInfo> searchResults = ZenlaraBackend.getInstance.EPG.GetSearchResults();
        _shows = new ZenlaraEPG.ShowInfo[searchResults.Count];

        // The array is sized from the same list, so the copy fills it exactly.
        searchResults.ToArray().CopyTo(_shows, 0);
        ZenlaraBackend.getInstance.EPG.SearchResultsDirty = false;
    }

    public bool IsDirty()
    {
        return ZenlaraBackend.getInstance.EPG.SearchResultsDirty;
    }

    public string GetText(string fieldId, int listIndex)
    {
        string ret = string.Empty;

        // Rows past the copied array give an empty string.
        if (listIndex >= _shows.Length) //buggy race condition
        {
            return ret;
        }

        ZenlaraEPG.ShowInfo show = _shows[listIndex];

        switch (fieldId)
        {
            case "listIndex":
                ret = listIndex.ToString();
                break;
            case "title":
                ret = show.title;
                break;
            case "info":
                ret = ZenlaraBackend.getInstance.EPG.GetShowInfoText( show );
                break;
        }
        return ret;
    }

    public int GetInt(string fieldId, int listIndex = 0)
    {
        int ret = 0;

        // GetInt supplies no fields and returns 0 for every id and index.
        if (listIndex >= _shows.Length)
        {
            return ret;
        }

        return ret;
    }

    public Texture2D GetImage(string fieldId, int listIndex)
    {
        return null;
    }

    public int GetCount()
    {
        return ZenlaraBackend.getInstance.EPG.GetSearchResults().Count;
    }
}
