using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A named GUI style from a scene's &lt;Styles&gt;&lt;Style name="" base=""&gt; node. The style starts as
/// a copy of the style named by "base" (a style defined before, or one of the skin), else as a new
/// style, and the child tags change it:
/// font (name under Resources/Fonts), fontsize (pixels, "n%" of the screen height or "n em" of the
/// config DefaultFontsize), fontstyle (Normal|Bold|Italic|BoldAndItalic), color ("r;g;b", text colour
/// of every state), alignment ("top|left" … "bottom|right" or "upper-left" … "lower-right"),
/// wordwrap (bool), overflow (bool; false clips), fixedwidth and fixedheight (pixels or "n%" of the
/// screen height), contentoffset (&lt;x&gt;, &lt;y&gt;), and per state (normal, hover, active, focused,
/// onnormal, onhover, onactive, onfocused) a child with color and background (texture under
/// Resources). Sizes in % are recomputed by OnScreenSizeChanged.
/// </summary>
public class Style
{
  private static readonly string[] StateTags = { "normal", "hover", "active", "focused", "onnormal", "onhover", "onactive", "onfocused" };

  private readonly XMLNode _node;

  public Style(XMLNode styleNode, IScene scene)
  {
    _node = styleNode;
    XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(styleNode);
    StyleName = attributes.GetString("name");

    GUIStyle baseStyle = null;
    if (attributes.HasAttribute("base"))
    {
      string baseName = attributes.GetString("base");
      baseStyle = StyleLibrary.Instance.GetGUIStyle(baseName);
      if (baseStyle == null)
      {
        throw new StyleException("Base style '" + baseName + "' of style '" + StyleName + "' not found. Line: " + styleNode.LineNumber);
      }
    }
    GUIStyle = baseStyle != null ? new GUIStyle(baseStyle) : new GUIStyle();
    GUIStyle.name = StyleName;

    ReadTags();
  }

  public string StyleName { get; private set; }

  public GUIStyle GUIStyle { get; private set; }

  /// <summary>Recomputes the sizes that are given in % of the screen height.</summary>
  public void OnScreenSizeChanged()
  {
    ReadSizes();
  }

  private void ReadTags()
  {
    XMLPropertyManager xml = XMLPropertyManager.getInstance;

    if (xml.hasTag(_node, "font"))
    {
      string fontName = xml.GetString(_node, "font");
      Font font = Resources.Load("Fonts/" + fontName) as Font;
      if (font == null)
      {
        Debug.LogWarning("Style " + StyleName + ": font 'Fonts/" + fontName + "' not found. Line: " + _node.LineNumber);
      }
      GUIStyle.font = font;
    }
    if (xml.hasTag(_node, "fontstyle"))
    {
      GUIStyle.fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), xml.GetString(_node, "fontstyle"), true);
    }
    if (xml.hasTag(_node, "color"))
    {
      Color color = xml.GetColor(_node, "color");
      foreach (GUIStyleState state in States())
      {
        state.textColor = color;
      }
    }
    if (xml.hasTag(_node, "alignment"))
    {
      GUIStyle.alignment = ParseAlignment(xml.GetString(_node, "alignment"));
    }
    if (xml.hasTag(_node, "wordwrap"))
    {
      GUIStyle.wordWrap = xml.GetBool(_node, "wordwrap");
    }
    if (xml.hasTag(_node, "overflow"))
    {
      GUIStyle.clipping = xml.GetBool(_node, "overflow") ? TextClipping.Overflow : TextClipping.Clip;
    }
    if (xml.hasTag(_node, "contentoffset"))
    {
      GUIStyle.contentOffset = xml.GetVector2(_node, "contentoffset");
    }

    GUIStyleState[] states = States();
    for (int i = 0; i < StateTags.Length; i++)
    {
      XMLNode stateNode = _node.GetNode(StateTags[i] + ">0");
      if (stateNode == null)
      {
        continue;
      }
      if (xml.hasTag(stateNode, "color"))
      {
        states[i].textColor = xml.GetColor(stateNode, "color");
      }
      if (xml.hasTag(stateNode, "background"))
      {
        string path = xml.GetString(stateNode, "background");
        Texture2D texture = Resources.Load<Texture2D>(path);
        if (texture == null)
        {
          Debug.LogWarning("Style " + StyleName + ": background '" + path + "' not found. Line: " + stateNode.LineNumber);
        }
        states[i].background = texture;
      }
    }

    ReadSizes();
  }

  private void ReadSizes()
  {
    XMLPropertyManager xml = XMLPropertyManager.getInstance;
    if (xml.hasTag(_node, "fontsize"))
    {
      GUIStyle.fontSize = Mathf.RoundToInt(ParseSize(xml.GetString(_node, "fontsize"), true));
    }
    if (xml.hasTag(_node, "fixedwidth"))
    {
      GUIStyle.fixedWidth = ParseSize(xml.GetString(_node, "fixedwidth"), false);
    }
    if (xml.hasTag(_node, "fixedheight"))
    {
      GUIStyle.fixedHeight = ParseSize(xml.GetString(_node, "fixedheight"), false);
    }
  }

  private GUIStyleState[] States()
  {
    return new GUIStyleState[] { GUIStyle.normal, GUIStyle.hover, GUIStyle.active, GUIStyle.focused, GUIStyle.onNormal, GUIStyle.onHover, GUIStyle.onActive, GUIStyle.onFocused };
  }

  /// <summary>Pixels, "n%" of the screen height, or (font sizes only) "n em" of DefaultFontsize.</summary>
  private float ParseSize(string text, bool allowEm)
  {
    string value = text.Trim();
    float factor = 1f;
    if (value.EndsWith("%"))
    {
      value = value.Substring(0, value.Length - 1);
      factor = Screen.height / 100f;
    }
    else if (allowEm && value.EndsWith("em"))
    {
      value = value.Substring(0, value.Length - 2);
      factor = ConfigManager.Instance.HasProperty("DefaultFontsize") ? ConfigManager.Instance.GetFloat("DefaultFontsize") : 20f;
    }
    else if (value.EndsWith("px"))
    {
      value = value.Substring(0, value.Length - 2);
    }
    float number;
    if (!float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
    {
      throw new StyleException("Style " + StyleName + ": size '" + text + "' not in correct format. Line: " + _node.LineNumber);
    }
    return number * factor;
  }

  private static TextAnchor ParseAlignment(string text)
  {
    switch (text.Trim())
    {
      case "upper-center": return TextAnchor.UpperCenter;
      case "upper-right": return TextAnchor.UpperRight;
      case "middle-left": return TextAnchor.MiddleLeft;
      case "middle-center": return TextAnchor.MiddleCenter;
      case "middle-right": return TextAnchor.MiddleRight;
      case "lower-left": return TextAnchor.LowerLeft;
      case "lower-center": return TextAnchor.LowerCenter;
      case "lower-right": return TextAnchor.LowerRight;
      case "upper-left": return TextAnchor.UpperLeft;
    }
    int align = LayoutParams.GetAlignmentFromString(text);
    bool middle = (align & LayoutObject.ALIGN_MIDDLE) != 0;
    bool bottom = (align & LayoutObject.ALIGN_BOTTOM) != 0;
    int column = (align & LayoutObject.ALIGN_RIGHT) != 0 ? 2 : ((align & LayoutObject.ALIGN_CENTER) != 0 ? 1 : 0);
    int row = bottom ? 2 : (middle ? 1 : 0);
    return (TextAnchor)(row * 3 + column);
  }
}
