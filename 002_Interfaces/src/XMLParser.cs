using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

/// <summary>
/// Parses xml text into an XMLNode tree.
/// The returned document node holds the root element under its lower-cased name, as an XMLNodeList
/// of one element. Every element node holds "@attr" (attribute value), "childname" (XMLNodeList of
/// child elements in document order), "_text" (trimmed text, "" when empty) and LineNumber.
/// Element and attribute names are lower-cased like the paths in XMLNode.GetObject.
/// </summary>
public static class XMLParser
{
  /// <summary>Key of an element's text content</summary>
  public const string TextKey = "_text";

  /// <summary>
  /// Parse xml content
  /// </summary>
  /// <param name="content">xml text; a leading BOM and whitespace are allowed</param>
  /// <returns>document node</returns>
  /// <exception cref="XMLParserException">content is empty or not well-formed</exception>
  public static XMLNode Parse(string content)
  {
    string xml = (content ?? string.Empty).TrimStart('\uFEFF');
    if (xml.Trim().Length == 0)
    {
      throw new XMLParserException("Line 1: xml content is empty");
    }
    // XmlReader accepts an xml header only as the very first text; after leading whitespace it is
    // blanked out instead (keeping its line breaks), as it carries nothing needed for a string.
    xml = Regex.Replace(xml, @"^\s+<\?xml[^>]*\?>", m => Regex.Replace(m.Value, @"[^\r\n]", " "));

    XMLNode document = new XMLNode();
    XMLNodeList openNodes = new XMLNodeList();
    openNodes.Push(document);

    XmlTextReader reader = new XmlTextReader(new StringReader(xml))
    {
      DtdProcessing = DtdProcessing.Ignore,
      XmlResolver = null,
      Namespaces = false,
      WhitespaceHandling = WhitespaceHandling.None
    };
    try
    {
      while (reader.Read())
      {
        XMLNode current = (XMLNode)openNodes[openNodes.Count - 1];
        switch (reader.NodeType)
        {
          case XmlNodeType.Element:
            XMLNode node = new XMLNode();
            node.LineNumber = reader.LineNumber;
            node[TextKey] = string.Empty;
            string name = reader.Name.ToLower();
            bool isEmpty = reader.IsEmptyElement;
            while (reader.MoveToNextAttribute())
            {
              node["@" + reader.Name.ToLower()] = reader.Value;
            }
            XMLNodeList children = current[name] as XMLNodeList;
            if (children == null)
            {
              children = new XMLNodeList();
              current[name] = children;
            }
            children.Push(node);
            if (!isEmpty)
            {
              openNodes.Push(node);
            }
            break;

          case XmlNodeType.EndElement:
            current[TextKey] = ((string)current[TextKey]).Trim();
            openNodes.Pop();
            break;

          case XmlNodeType.Text:
          case XmlNodeType.CDATA:
          case XmlNodeType.SignificantWhitespace:
            current[TextKey] = (current[TextKey] as string) + reader.Value;
            break;

          case XmlNodeType.EntityReference:
            // An entity the (ignored) DTD would define, e.g. &nbsp;, is kept literally as in attributes.
            current[TextKey] = (current[TextKey] as string) + "&" + reader.Name + ";";
            break;
        }
      }
    }
    catch (XmlException e)
    {
      throw new XMLParserException("Line " + e.LineNumber + ": " + e.Message, e);
    }
    finally
    {
      reader.Close();
    }
    return document;
  }
}

/// <summary>
/// Thrown for xml content that cannot be parsed
/// </summary>
public class XMLParserException : Exception
{
  public XMLParserException(string message) : base(message) { }
  public XMLParserException(string message, Exception innerException) : base(message, innerException) { }
}
