using UnityEngine;

/// <summary>
/// this class is used to decrease the waittime by caching the waitforendofframe object
/// </summary>
public class HighPerformance
{
    /// <summary>
    /// activates or decreases the high performance
    /// </summary>
    public static bool active
    {
        get
        {
            bool returnValue = false;

            // A missing "highperformance" entry is written as "false" on first read, so this
            // getter changes the database. Only the exact string "true" enables it.
            if(!VariableDatabase.getInstance.Exists("highperformance"))
            {
                VariableDatabase.getInstance.SetValue("highperformance", "false");
            }

            if (VariableDatabase.getInstance.GetValue<string>("highperformance") == "true")
            {
                returnValue = true;
            }

            return returnValue;
        }
    }

    public static WaitForEndOfFrame _waitForEndOfFrame = null;
        public static WaitForEndOfFrame WaitForEndOfFrame
        {
            get
            {
                // One WaitForEndOfFrame is created lazily and shared, so callers avoid a new
                // allocation each frame. It carries no state, which makes the reuse harmless.
                if(_waitForEndOfFrame == null)
                {
                    _waitForEndOfFrame = new WaitForEndOfFrame();
                }

            return _waitForEndOfFrame;
        }
    }
}
