/*
 * These tests pin down how XMLParser.Parse builds an XMLNode tree and how path strings read it. A
 * path alternates element names and zero-based indexes separated by ">", and ends in an element
 * list, an "@" attribute or "_text". The tests check name case, text trimming and entity decoding,
 * skipped markup such as comments, and one-based line numbers. Malformed input must throw an
 * XMLParserException whose message names the line.
 */
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// Contract of XMLParser.Parse as used through XMLNode paths by the scene, config and factory loaders.
  /// </summary>
  public class XMLParserTests
  {
    [Fact]
    public void Paths_ReachLowerCasedElementsAndAttributesInDocumentOrder()
    {
      // The attribute written as Level = '2' has spaces and single quotes, yet "@level" reads it.
      XMLNode doc = XMLParser.Parse(
        "<Scene Level = '2' playback=\"1\"><Modules>" +
        "<Module type=\"Text\" Name=\"first\"/><Module type='Image'></Module>" +
        "</Modules></Scene>");

      Assert.Single(doc.GetNodeList("Scene"));
      Assert.Equal("2", doc.GetValue("Scene>0>@level"));
      // "Scene" and "scene" both reach the same element, so path lookups ignore the case of names.
      Assert.Equal("1", doc.GetValue("scene>0>@playback"));
      XMLNodeList modules = doc.GetNodeList("Scene>0>Modules>0>Module");
      Assert.Equal(2, modules.Count);
      Assert.Equal("first", ((XMLNode)modules[0]).GetValue("@name"));
      Assert.Equal("Image", doc.GetValue("scene>0>modules>0>module>1>@type"));
      // An element with separate open and close tags but no content gives an empty string for
      // _text.
      Assert.Equal("", doc.GetValue("scene>0>modules>0>module>1>_text"));
    }

    [Fact]
    public void Text_IsTrimmedConcatenatedAndEntityDecoded()
    {
      XMLNode doc = XMLParser.Parse(
        "<configuration>\n" +
        "  <config name=\"a&amp;b\">  x &lt;y&gt; &quot;&apos; &#65;&#x42;  </config>\n" +
        "  <config name=\"cdata\"><![CDATA[ <raw> ]]></config>\n" +
        "  <config name=\"mixed\"> one <br/> two </config>\n" +
        "  <config name=\"blank\">   </config>\n" +
        "  <config name=\"dtd\">1&nbsp;2</config>\n" +
        "</configuration>");

      XMLNodeList configs = doc.GetNodeList("configuration>0>config");
      Assert.Equal("a&b", ((XMLNode)configs[0]).GetValue("@name"));
      // Only the outer whitespace is trimmed, and the five predefined entities plus decimal and
      // hex character references (&#65; and &#x42;, giving A and B) are decoded.
      Assert.Equal("x <y> \"' AB", ((XMLNode)configs[0]).GetValue("_text"));
      Assert.Equal("<raw>", ((XMLNode)configs[1]).GetValue("_text"));
      // The text pieces " one " and " two " around the child element are joined and then trimmed,
      // which leaves two spaces in the middle.
      Assert.Equal("one  two", ((XMLNode)configs[2]).GetValue("_text"));
      Assert.Equal("", ((XMLNode)configs[3]).GetValue("_text"));
      // &nbsp; is not a predefined XML entity, so it stays as written.
      Assert.Equal("1&nbsp;2", ((XMLNode)configs[4]).GetValue("_text"));
    }

    [Fact]
    public void EscapedInlineSubScene_IsDecodedAndCanBeReparsed()
    {
      XMLNode doc = XMLParser.Parse(
        "<Scene><SubScenes><SubScene type=\"scene\">\n" +
        "  &lt;Scene level=\"3\"&gt;&lt;Modules/&gt;&lt;/Scene&gt;\n" +
        "</SubScene></SubScenes></Scene>");

      string inline = doc.GetValue("Scene>0>SubScenes>0>SubScene>0>_text");
      // EndsWith is used because the trimmed text begins with the decoded "<Scene".
      Assert.EndsWith("</Scene>", inline);
      Assert.Equal("3", XMLParser.Parse(inline).GetValue("Scene>0>@level"));
    }

    [Fact]
    public void HeaderCommentsAndDoctype_AreSkipped_PrefixesKept_AndLineNumbersAreOneBased()
    {
      XMLNode doc = XMLParser.Parse(
        "\uFEFF\n<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
        "<!DOCTYPE Scene>\n" +
        "<!-- <Scene/> -->\n" +
        "<Scene xsi:noNamespaceSchemaLocation='scene.xsd'>\n" +
        "  <!-- <Modules/> -->\n" +
        "  <Modules/>\n" +
        "  <Commands\n    x=\"1\">\n" +
        "    <?pi data?>\n" +
        "  </Commands>\n" +
        "</Scene>");

      // The BOM, declaration, DOCTYPE and comments add no root keys, and the commented-out Scene
      // is ignored.
      Assert.Single(doc.Keys);
      Assert.Equal("scene.xsd", doc.GetValue("Scene>0>@xsi:noNamespaceSchemaLocation"));
      Assert.Equal(5, doc.GetNode("Scene>0").LineNumber);
      Assert.Single(doc.GetNodeList("Scene>0>Modules"));
      Assert.Equal(7, doc.GetNode("Scene>0>Modules>0").LineNumber);
      Assert.Equal(8, doc.GetNode("Scene>0>Commands>0").LineNumber);
      Assert.Equal("", doc.GetValue("Scene>0>Commands>0>_text"));
    }

    [Theory]
    [InlineData("<a>\n<b></a>", 2)]          // mismatched tag
    [InlineData("<a>\n<b/>\n", 3)]           // unclosed root
    [InlineData("", 1)]                      // empty input
    [InlineData("<a/>\ntext", 2)]            // text outside the root
    [InlineData("<a/>\n<b/>", 2)]            // second root element
    [InlineData("<a>\n<b x=\"1/></a>", 2)]   // unterminated attribute
    [InlineData("<a>\n<!-- </a>", 2)]        // unterminated comment
    public void MalformedInput_ThrowsXMLParserExceptionWithLine(string xml, int line)
    {
      XMLParserException e = Assert.Throws<XMLParserException>(() => XMLParser.Parse(xml));
      Assert.Contains("Line " + line, e.Message);
    }
  }
}
