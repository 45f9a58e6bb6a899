/*
 * Singleton lookup of localized strings. The first access to getInstance creates the instance and
 * starts Init as a coroutine, which loads the XML, stores each string element as a DBString by id
 * and then sets the static initialized flag. GetDatabaseString translates identifiers that carry
 * the "$db." prefix and returns anything else unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using System.Collections;


public class StringDatabase
{
  private const string s_dbPrefix = "$db.";
  public static bool initialized = false;
  private static StringDatabase _instance;

  private static string m_DatabaseIdentifier = "string.xml";

  private Dictionary<string, DBString> m_StringDB = new Dictionary<string, DBString>();
  private string m_sLanguage = "English";

  private StringDatabase()
  {

  }

  public static StringDatabase getInstance
  {
    get
    {
      if (_instance == null)
      {
        _instance = new StringDatabase();
        // Init runs asynchronously, so lookups made before it finishes find no entries and return
        // the identifier as given.
        Coroutiner.Instance.StartNonMonoCoroutine(_instance.Init("string.xml"));
      }
      return _instance;
    }
  }

  public IEnumerator Init(String pathToDB)
  {
    // Used to set standard language //
    switch (Application.systemLanguage)
    {
      // Any other system language keeps the English default.
      case SystemLanguage.German:
        m_sLanguage = "Deutsch";
        break;
    }

    string sourceFileName = Application.streamingAssetsPath + "/" + pathToDB;
    string dbPath = Application.persistentDataPath + "/" + m_DatabaseIdentifier;
    sourceFileName = PathGenerator.Instance.GetPathComplete(sourceFileName);

    XDocument xml = null;
    // Only paths with a URL scheme are fetched through WWW, so a plain file path or a failed
    // request leaves xml null.
    if (sourceFileName.Contains("://"))
    {
      WWW www = new WWW(sourceFileName);
      yield return www;

      if (string.IsNullOrEmpty(www.error) == true)
      {
        xml = XDocument.Parse(www.text);
      }
    }

    if (xml == null)
    {
      // initialized is set even when nothing loaded, so it marks completion, not success.
      initialized = true;
      yield break;
    }

    var strings = from b in xml.Descendants("string") select (b);

    foreach (XElement element in strings)
    {
      DBString s = new DBString();
      s.Init(element);
      // Indexer assignment lets a later string with the same id replace an earlier one.
      m_StringDB[s.id] = s;
    }

    initialized = true;
  }



  public void setLanguage(string lang)
  {
    m_sLanguage = lang;
  }

  public string getCurrentLanguage()
  {
    return m_sLanguage;
  }

  public string GetDatabaseString(string identifier)
  {
    if (!string.IsNullOrEmpty(identifier) && identifier.StartsWith(s_dbPrefix))
    {
      // For "$db.title", idWithoutPrefix is "title".
      string idWithoutPrefix = identifier.Substring(s_dbPrefix.Length);

      if (StringDatabase.getInstance.HasString(idWithoutPrefix))
      {
        return StringDatabase.getInstance.GetString(idWithoutPrefix);
      }
    }

    return identifier;
  }

  private bool HasString(string id)
  {
    if (m_StringDB.ContainsKey(id))
    {
      return true;
    }
    return false;
  }

  private string GetString(string id)
  {
    DBString s = null;
    s = m_StringDB[id];
    try
    {
      return s.getTranslation(m_sLanguage);
    }
    catch (Exception e)
    {
      Debug.Log("There is no entry for " + id + " in " + m_sLanguage + ". " + e.Message);
      // If the current language has no text, the Deutsch text is used, and this call throws too if
      // that is missing.
      return s.getTranslation("Deutsch");
    }
  }
}
