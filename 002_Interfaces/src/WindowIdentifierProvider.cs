/*
 * Gives each window name a stable integer ID for GUI windows, creating a new one the first time a
 * name is seen.
 */
using UnityEngine;

using System.Collections.Generic;

public static class WindowIdentifierProvider
{
    #region members
    private static Dictionary<string, int> _windowIDDictionary = new Dictionary<string, int>();
    private static int _windowIDCounter = 0;
    #endregion

    #region functions
    public static int RequestWindowID(string windowName)
    {
        int windowID = 0;
        if (_windowIDDictionary.ContainsKey(windowName))
        {
            windowID = _windowIDDictionary[windowName];
        }
        else
        {
            // IDs start at 1 and grow by one per new name; a repeated name gets its stored ID
            // back.
            _windowIDCounter++;
            _windowIDDictionary.Add(windowName, _windowIDCounter);
            windowID = _windowIDCounter;
        }

        return windowID;
    }
    #endregion
}
