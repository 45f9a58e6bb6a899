using System;
using System.Collections;

/// <summary>
/// XMLNode holds all xml objects, information
/// </summary>
public class XMLNode : System.Collections.Hashtable
{
  public int LineNumber;

  public XMLNode()
  {

  }

  /// <summary>
  /// Get a XML Child Node List
  /// </summary>
  /// <param name="path">Search path to NodeList</param>
  /// <returns>NodeList or null</returns>
  public XMLNodeList GetNodeList(string path)
  {
    path = path.ToLower();
    return GetObject(path) as XMLNodeList;
  }

  public XMLNode GetNode(string path)
  {
    path = path.ToLower();
    return GetObject(path) as XMLNode;
  }

  public string GetValue(string path)
  {
    path = path.ToLower();
    return GetObject(path) as string;
  }

  private object GetObject(string path)
  {
    XMLNode node = this;
    XMLNodeList nodeList = null;

    bool isNextChildNodeIndex = false;
    object obj = null;
    string[] splittedPath = path.Split( new char[] {'>'});

    for (int i = 0; i < splittedPath.Length; i++)
    {
      if (isNextChildNodeIndex)
      {
        obj = node = nodeList[int.Parse(splittedPath[i])] as XMLNode;
        isNextChildNodeIndex = false;
      }
      else
      {
        obj = node[splittedPath[i]];
        if (obj is XMLNodeList)
        {
          nodeList = obj as XMLNodeList;
          isNextChildNodeIndex = true;
        }
        else
        {
          return obj;
        }
      }
    }
    if (isNextChildNodeIndex)
    {
      return nodeList;
    }
    return node;
  }
}

/// <summary>
/// NodeList
/// </summary>
public class XMLNodeList : System.Collections.ArrayList
{
  public XMLNodeList()
  {
  }

  /// <summary>
  /// Get  the top NodeList element and removes 
  /// </summary>
  /// <returns>Top Element</returns>
  public XMLNode Pop()
  {
    if (Count - 1 < 0)
    {
      throw new XMLParserException("Could not parse xml file");
    }
    XMLNode result = (this[Count - 1] as XMLNode);
    RemoveAt(Count - 1);
    return result;
  }

  /// <summary>
  /// Adds a new NodeList element
  /// </summary>
  /// <param name="node">Node Element</param>
  public void Push(XMLNode node)
  {
    Add(node);
  }
}
