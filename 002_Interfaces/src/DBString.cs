/*
 * Holds one localized string read from an XML element: its id attribute plus a map from each
 * child's lang attribute to that child's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;


public class DBString
{
  public DBString()
  {

  }

  public string id { get; set; }

  public Dictionary<string, string> Translator { get; set; }

  public void Init(XElement data)
  {
    id = data.Attribute("id").Value;

    var elements = from element in data.Elements() select element;

    Translator = new Dictionary<string, string>();
    foreach (XElement element in elements)
    {
      try
      {
        // A second child with the same lang makes Add throw, so the first text is kept and the
        // duplicate is only logged.
        Translator.Add(element.Attribute("lang").Value, element.Value);
      }
      catch (Exception e)
      {
        Debug.Log("There's already an entry for " + element.Attribute("lang").Value + ". Please remove duplicate entries." + e.Message);
      }
    }
  }

  public string getTranslation(String language)
  {
    // A missing language throws KeyNotFoundException, which StringDatabase.GetString catches.
    return Translator[language];
  }
}
