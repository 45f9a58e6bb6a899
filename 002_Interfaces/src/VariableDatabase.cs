using System;
using System.Collections.Generic;

public class VariableDatabase
{
    #region Singleton

    private VariableDatabase() { }

    /// <summary>
    /// Get the VariableDatabase Instance.
    /// </summary>
    public static VariableDatabase getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VariableDatabase();
                _instance.Init();
            }

            return _instance;
        }
    }

    #endregion

    //Variablen Instance
    private static VariableDatabase _instance = null;

    private Dictionary<string, object> _data;

    /// <summary>
    /// Init all variables for the Database.
    /// </summary>
    public void Init()
    {
        _data = new Dictionary<string, object>();
    }

    /// <summary>
    /// Gets a variable from the VariableDatabase.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="varName"></param>
    /// <returns></returns>
    public T GetValue<T>(string varName)
    {
        var result = default(T);

        try
        {
            // A missing name stores default(T) under it, which also publishes a change. For
            // reference types default(T) is null, which SetValue ignores. Failed conversions are
            // only logged and return default(T).
            var value = _data[varName];
            result = (T)Convert.ChangeType(value, typeof(T));

        }
        catch (Exception ex)
        {
            if(ex is KeyNotFoundException)
                SetValue(varName, result);
            else
                UnityEngine.Debug.Log(ex.Message);
        }


        return result;
    }

    /// <summary>
    /// Sets a variable in the VariableDatabase.
    /// </summary>
    /// <param name="varName"></param>
    /// <param name="value"></param>
    public void SetValue(string varName, object value)
    {
        // Null values are ignored, never stored or published.
        if(value == null)
            return;

        _data[varName] = value;
		// Publishes on every set, even when the value is unchanged; change filtering is left to
		// subscribers such as OnVariableChange.
		EventAggregator.Instance.Publish<VariableChangedMessage> (new VariableChangedMessage (varName, value, string.Empty));
    }
    public bool Exists(string varName)
    {
        return _data.ContainsKey(varName);
    }
}
