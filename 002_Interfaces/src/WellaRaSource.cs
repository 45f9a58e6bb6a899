/*
 * Keeps the backend's list of selectable video sources, keyed by the text form of each source id.
 * It also holds a dirty flag that starts true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cradle;

public class WellaRaSource
{
    private Dictionary<string, SourceInfo> _source;
    private bool _sourceDirty = true;

    public WellaRaSource()
    {
        // The field has no initializer, so this check always passes and each instance gets its own
        // empty dictionary.
        if (_source == null)
        {
            _source = new Dictionary<string, SourceInfo>();   
        }
    }

    /// <summary>
    /// Returns the live dictionary, so changes made by callers affect this object.
    /// </summary>
    public Dictionary<string, SourceInfo> GetSource()
    {
        return _source;
    }

    public void Add(SourceInfo addInfo)
    {
        string sID = addInfo.sourceid.ToString();
        // A source whose id is already present is ignored and the first one is kept. For id 4 the
        // key is "4".
        if (!_source.ContainsKey(sID))
        {
            _source.Add(sID, addInfo);  
        }
            
    }
    public SourceInfo GetFromSourceName(String sourcename)
    {
        // A linear scan with exact, case-sensitive comparison. With duplicate names, the first one
        // in dictionary enumeration order wins.
        foreach (var source in _source.Values)
        {
            if (source.sourcename == sourcename)
            {
                return source;
            }
        }

        // Null signals no match, and SelectSource checks for it before sending.
        return null;
    }


    public bool SourceDirty
    {
        get
        {
            return _sourceDirty;
            
        }
        set
        {
            _sourceDirty = value;
            
        }
    }

    public int GetNumberOfRecords()
    {
        return _source.Count;
    }
    
  
    
  
    
    #region SourceInfo

   
    public class SourceInfo
    {
        public int sourceid;
        public string sourcename;
        /// <summary>
        /// Left null by the constructor.
        /// </summary>
        public Texture2D texture;
       
        public SourceInfo(int sourceid, string sourcename)
        {
            this.sourceid = sourceid;
            this.sourcename = sourcename;
            this.texture = null;
          
        }
    }
    

    #endregion



}
