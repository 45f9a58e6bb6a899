using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Linq;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Globalization;

/// <summary>
/// This singleton class is used to load the dataset.xml file
/// an parse all listed properties
/// </summary>
public class ConfigManager
{
    private readonly Dictionary<string, string> _properties;

    /// <summary>
    /// The constructor is public, so separate instances can exist besides Instance. The lazy init
    /// is not thread-safe.
    /// </summary>
    private static ConfigManager _instance;

    /// <summary>
    /// Singleton constructor
    /// </summary>
    public ConfigManager()
    {
        _properties = new Dictionary<string, string>();
    }

    /// <summary>
    /// Singleton pattern
    /// </summary>
    public static ConfigManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConfigManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// loads all config properties from the given xml content
    /// </summary>
    /// <param name="fileContent">the xml content of the configuration</param>
    public void LoadConfig(string fileContent)
    {
       
        XMLNode xml = XMLParser.Parse(fileContent);

        // If there is no configuration>0>config list, loading is a no-op. Repeated names keep the
        // last value, and keys left from earlier loads are not cleared.
        XMLNodeList attributes = xml.GetNodeList("configuration>0>config"); if (attributes == null)
            return;

        foreach (XMLNode attribute in attributes)
        {
            string key = attribute.GetValue("@name");
            string value = attribute.GetValue("_text");

            _properties[key] = value;
        }
    }

    /// <summary>
    /// returns if a property exists
    /// </summary>
    /// <param name="key">the name of the property</param>
    /// <returns>true if the property exists</returns>
    public bool HasProperty(string key)
    {
        return this._properties.ContainsKey(key);
    }

    /// <summary>
    /// returns a string property or an empty string if not exists
    /// </summary>
    /// <param name="key">parameter of property</param>
    /// <returns>string value of property</returns>
    public string GetString(string key)
    {
        if (_properties.ContainsKey(key))
        {
            return _properties[key];
        }
        return string.Empty;
    }

    public string GetExternalPath()
    {
        if (_properties.ContainsKey("externalPath"))
        {
            string result = _properties["externalPath"];
            // Link paths and absolute drive-letter paths such as "C:/..." are returned unchanged.
            // Only relative paths are rebased per platform.
            if (!PathGenerator.Instance.IsPathLink(result))
            {
                Regex rx = new Regex("^[a-zA-Z]{1}:/.*");
                if (!rx.IsMatch(result))
                {                    
                    // On mobile, any "StreamingAssets/" or full streaming-assets prefix is removed
                    // first, so an already-prefixed value is not doubled. The trailing '/' is also
                    // stripped. For example, "StreamingAssets/data/" becomes streamingAssetsPath +
                    // "/data".
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // Trim the relative path
                        if (result.Contains(@"StreamingAssets/"))
                        {
                            result = result.Replace(@"StreamingAssets/", string.Empty);
                        }
                        if (result.Contains(Application.streamingAssetsPath))
                        {
                            result = result.Replace(Application.streamingAssetsPath, string.Empty);
                        }
                        if (result.EndsWith("/"))
                        {
                            result = result.TrimEnd('/');
                        }
                        
                        result = Application.streamingAssetsPath + "/" + result;
                    }
                    else if (Application.platform == RuntimePlatform.OSXEditor)
                    {
                        if (!result.Contains(Application.dataPath))
                        {
                            result = Application.dataPath + "/" + result;
                        }
                    }
                    // Standalone Mac players expect a path relative to ./Resources/Data/
                    else if (Application.platform == RuntimePlatform.OSXPlayer)
                    {
                        if (!result.Contains(Application.dataPath))
                        {
                            result = Application.dataPath + "/Resources/Data/" + result;
                        }
                    }
                    else
                    {
                        // Other platforms always prepend dataPath without checking whether it is
                        // already present, so an already-rebased path would get it twice.
                        result = Application.dataPath + "/" + result;
                    }
                }
            }
            return result;
        }
        return string.Empty;
    }

    public void SetExternalPath(string externalPath)
    {
        if (this._properties.ContainsKey("externalPath"))
        {
            this._properties["externalPath"] = externalPath;
        }
        else
        {
            this._properties.Add("externalPath", externalPath);
        }
    }

    /// <summary>
    /// SetString only overwrites existing keys, and AddString only inserts missing ones. Neither
    /// replaces the other.
    /// </summary>
    public void SetString(string key, string stringValue)
    {
        if (_properties.ContainsKey(key))
        {
            _properties[key] = stringValue;
        }
    }

    public void AddString(string key, string stringValue)
    {
        if (!_properties.ContainsKey(key))
        {
            _properties[key] = stringValue;
        }
    }

    /// <summary>
    /// returns a bool property or false if not exists
    /// </summary>
    /// <param name="key">name of the property</param>
    /// <returns>value of the property as bool</returns>
    public bool GetBool(string key)
    {
        if (_properties.ContainsKey(key))
        {
            string valString = _properties[key];
            // Convert.ToBoolean accepts only "True" or "False", case-insensitively, and throws on
            // anything else such as "1". A null value gives false.
            return Convert.ToBoolean(valString);
        }
        return false;
    }

    /// <summary>
    /// returns a int property or 0 if not exists
    /// </summary>
    /// <param name="key">name of the property</param>
    /// <returns>value of the property as int</returns>
    public int GetInt(string key)
    {
        if (_properties.ContainsKey(key))
        {
            string valString = _properties[key];
            // Malformed text throws FormatException instead of returning the default. The float
            // form below parses with the invariant culture.
            return Convert.ToInt32(valString);
        }
        return 0;
    }

    /// <summary>
    /// returns a float property or 0.0f if not exists
    /// </summary>
    /// <param name="key">name of the property</param>
    /// <returns>value of the property as float</returns>
    public float GetFloat(string key)
    {
        if (_properties.ContainsKey(key))
        {
            string valString = _properties[key];
            return Convert.ToSingle(valString, CultureInfo.InvariantCulture);
        }
        return 0.0f;
    }

    /// <summary>
    /// returns a Vector2 property or new Vector2 if not exists
    /// </summary>
    /// <param name="key">name of the property</param>
    /// <returns>value of the property as vector2</returns>
    public Vector2 GetVector2(string key)
    {
        Vector2 result = Vector2.zero;
        if (_properties.ContainsKey(key))
        {
            string valString = _properties[key];
            // The two components are separated by one space. For example, "3 4" gives (3,4). Any
            // fields after the second are ignored, and fewer than two give zero.
            string[] splittedVal = valString.Split(' ');
            if (splittedVal.Length > 1)
            {
                result.x = Convert.ToSingle(splittedVal[0], CultureInfo.InvariantCulture);
                result.y = Convert.ToSingle(splittedVal[1], CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    public List<string> GetStringListBySeparator(string key, char separator = ';')
    {
        if (_properties.ContainsKey(key))
        {
            string contentString = _properties[key];
            // A missing key yields a new empty list, while a present empty string yields one empty
            // entry.
            List<string> SplittedParams = new List<string>(contentString.Split(separator));

            return SplittedParams;
        }

        List<string> ResultList = new List<string>();

        return ResultList;
    }

    public Matrix4x4 GetMatrixBySeperator(string key, char seperator = ';')
    {

        Matrix4x4 MviewProj = new Matrix4x4();

        if (_properties.ContainsKey(key))
        {
            string[] splittedParams = _properties[key].Split(seperator);
            // Values fill the matrix column by column: fields 0-3 are column 0, and so on. 16
            // values fill the full 4x4. 9 fill the upper 3x3 with the rest zero, and 4 fill the
            // upper 2x2. Any other count returns the all-zero matrix. In the 9 and 4 cases m33 is
            // 0, so the result is not a usable homogeneous transform.
            if (splittedParams.Length == 16)
            {
                // first column

                // Y rotation axis
                MviewProj.m00 = Convert.ToSingle(splittedParams[0], CultureInfo.InvariantCulture);
                MviewProj.m10 = Convert.ToSingle(splittedParams[1], CultureInfo.InvariantCulture);
                MviewProj.m20 = Convert.ToSingle(splittedParams[2], CultureInfo.InvariantCulture);
                MviewProj.m30 = Convert.ToSingle(splittedParams[3], CultureInfo.InvariantCulture);

                // second column

                // X rotation axis
                MviewProj.m01 = Convert.ToSingle(splittedParams[4], CultureInfo.InvariantCulture);
                MviewProj.m11 = Convert.ToSingle(splittedParams[5], CultureInfo.InvariantCulture);
                MviewProj.m21 = Convert.ToSingle(splittedParams[6], CultureInfo.InvariantCulture);
                MviewProj.m31 = Convert.ToSingle(splittedParams[7], CultureInfo.InvariantCulture);

                // third column

                // Z rotation axis
                MviewProj.m02 = Convert.ToSingle(splittedParams[8], CultureInfo.InvariantCulture);
                MviewProj.m12 = Convert.ToSingle(splittedParams[9], CultureInfo.InvariantCulture);
                MviewProj.m22 = Convert.ToSingle(splittedParams[10], CultureInfo.InvariantCulture);
                MviewProj.m32 = Convert.ToSingle(splittedParams[11], CultureInfo.InvariantCulture);

                // forth column

                // XYZ translation axis
                MviewProj.m03 = Convert.ToSingle(splittedParams[12], CultureInfo.InvariantCulture);
                MviewProj.m13 = Convert.ToSingle(splittedParams[13], CultureInfo.InvariantCulture);
                MviewProj.m23 = Convert.ToSingle(splittedParams[14], CultureInfo.InvariantCulture);
                MviewProj.m33 = Convert.ToSingle(splittedParams[15], CultureInfo.InvariantCulture);
            }
            if (splittedParams.Length == 9)
            {
                // first column

                //No Y Axis
                MviewProj.m00 = Convert.ToSingle(splittedParams[0], CultureInfo.InvariantCulture);
                MviewProj.m10 = Convert.ToSingle(splittedParams[1], CultureInfo.InvariantCulture);
                MviewProj.m20 = Convert.ToSingle(splittedParams[2], CultureInfo.InvariantCulture);
                MviewProj.m30 = 0f;

                // second column

                // X rotation axis
                MviewProj.m01 = Convert.ToSingle(splittedParams[3], CultureInfo.InvariantCulture);
                MviewProj.m11 = Convert.ToSingle(splittedParams[4], CultureInfo.InvariantCulture);
                MviewProj.m21 = Convert.ToSingle(splittedParams[5], CultureInfo.InvariantCulture);
                MviewProj.m31 = 0f;

                // third column

                // Translation only
                MviewProj.m02 = Convert.ToSingle(splittedParams[6], CultureInfo.InvariantCulture);
                MviewProj.m12 = Convert.ToSingle(splittedParams[7], CultureInfo.InvariantCulture);
                MviewProj.m22 = Convert.ToSingle(splittedParams[8], CultureInfo.InvariantCulture);
                MviewProj.m32 = 0f;

                // forth column

                // XY translation axis

                MviewProj.m03 = 0f;
                MviewProj.m13 = 0f;
                MviewProj.m23 = 0f;
                MviewProj.m33 = 0f;
            }

            if (splittedParams.Length == 4)
            {
                // first column

                //No Y Axis
                MviewProj.m00 = Convert.ToSingle(splittedParams[0], CultureInfo.InvariantCulture);
                MviewProj.m10 = Convert.ToSingle(splittedParams[1], CultureInfo.InvariantCulture);
                MviewProj.m20 = 0f;
                MviewProj.m30 = 0f;

                // second column

                // X rotation axis
                MviewProj.m01 = Convert.ToSingle(splittedParams[2], CultureInfo.InvariantCulture);
                MviewProj.m11 = Convert.ToSingle(splittedParams[3], CultureInfo.InvariantCulture);
                MviewProj.m21 = 0f;
                MviewProj.m31 = 0f;

                // forth column

                // XY translation axis

                MviewProj.m02 = 0f;
                MviewProj.m12 = 0f;
                MviewProj.m22 = 0f;
                MviewProj.m32 = 0f;

                MviewProj.m03 = 0f;
                MviewProj.m13 = 0f;
                MviewProj.m23 = 0f;
                MviewProj.m33 = 0f;
            }
        }

        return MviewProj;
    }
}
