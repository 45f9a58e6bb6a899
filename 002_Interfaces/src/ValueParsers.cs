/*
 * Parsers turn text into typed values (colors, durations, media, ints and floats), each returned
 * boxed as object. ColorParser first swaps a known color name for its hex digits, then tries hex
 * notation, then rgb() or rgba(). If none of these match, it logs an error and returns a default
 * Color. The duration and numeric parsers rely on Convert, so malformed text throws rather than
 * falling back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Globalization;

public abstract class ValueParser
{
	/// <summary>
	/// The argument is the text to parse, despite its name.
	/// </summary>
	public abstract object Parse (string name);
}

public class ColorParser : ValueParser
{
    /// <summary>
    /// Keys are lowercase names and lookup is case-sensitive. So "Red" misses the table and,
    /// matching neither pattern below, yields the default color. Values are six hex digits without
    /// '#'.
    /// </summary>
    Dictionary<string, string> dictionary = new Dictionary<string, string>() {
       {"aliceblue", "f0f8ff"},
       {"antiquewhite", "faebd7"},
       {"aqua", "00ffff"},
       {"aquamarine", "7fffd4"},
       {"azure", "f0ffff"},
       {"beige", "f5f5dc"},
       {"bisque", "ffe4c4"},
       {"black", "000000"},
       {"blanchedalmond", "ffebcd"},
       {"blue", "0000ff"},
       {"blueviolet", "8a2be2"},
       {"brown", "a52a2a"},
       {"burlywood", "deb887"},
       {"cadetblue", "5f9ea0"},
       {"chartreuse", "7fff00"},
       {"chocolate", "d2691e"},
       {"coral", "ff7f50"},
       {"cornflowerblue", "6495ed"},
       {"cornsilk", "fff8dc"},
       {"crimson", "dc143c"},
       {"cyan", "00ffff"},
       {"darkblue", "00008b"},
       {"darkcyan", "008b8b"},
       {"darkgoldenrod", "b8860b"},
       {"darkgray", "a9a9a9"},
       {"darkgreen", "006400"},
       {"darkkhaki", "bdb76b"},
       {"darkmagenta", "8b008b"},
       {"darkolivegreen", "556b2f"},
       {"darkorange", "ff8c00"},
       {"darkorchid", "9932cc"},
       {"darkred", "8b0000"},
       {"darksalmon", "e9967a"},
       {"darkseagreen", "8fbc8f"},
       {"darkslateblue", "483d8b"},
       {"darkslategray", "2f4f4f"},
       {"darkturquoise", "00ced1"},
       {"darkviolet", "9400d3"},
       {"deeppink", "ff1493"},
       {"deepskyblue", "00bfff"},
       {"dimgray", "696969"},
       {"dodgerblue", "1e90ff"},
       {"feldspar", "d19275"},
       {"firebrick", "b22222"},
       {"floralwhite", "fffaf0"},
       {"forestgreen", "228b22"},
       {"fuchsia", "ff00ff"},
       {"gainsboro", "dcdcdc"},
       {"ghostwhite", "f8f8ff"},
       {"gold", "ffd700"},
       {"goldenrod", "daa520"},
       {"gray", "808080"},
       {"green", "008000"},
       {"greenyellow", "adff2f"},
       {"honeydew", "f0fff0"},
       {"hotpink", "ff69b4"},
       {"indianred", "cd5c5c"},
       {"indigo", "4b0082"},
       {"ivory", "fffff0"},
       {"khaki", "f0e68c"},
       {"lavender", "e6e6fa"},
       {"lavenderblush", "fff0f5"},
       {"lawngreen", "7cfc00"},
       {"lemonchiffon", "fffacd"},
       {"lightblue", "add8e6"},
       {"lightcoral", "f08080"},
       {"lightcyan", "e0ffff"},
       {"lightgoldenrodyellow", "fafad2"},
       {"lightgrey", "d3d3d3"},
       {"lightgreen", "90ee90"},
       {"lightpink", "ffb6c1"},
       {"lightsalmon", "ffa07a"},
       {"lightseagreen", "20b2aa"},
       {"lightskyblue", "87cefa"},
       {"lightslateblue", "8470ff"},
       {"lightslategray", "778899"},
       {"lightsteelblue", "b0c4de"},
       {"lightyellow", "ffffe0"},
       {"lime", "00ff00"},
       {"limegreen", "32cd32"},
       {"linen", "faf0e6"},
       {"magenta", "ff00ff"},
       {"maroon", "800000"},
       {"mediumaquamarine", "66cdaa"},
       {"mediumblue", "0000cd"},
       {"mediumorchid", "ba55d3"},
       {"mediumpurple", "9370d8"},
       {"mediumseagreen", "3cb371"},
       {"mediumslateblue", "7b68ee"},
       {"mediumspringgreen", "00fa9a"},
       {"mediumturquoise", "48d1cc"},
       {"mediumvioletred", "c71585"},
       {"midnightblue", "191970"},
       {"mintcream", "f5fffa"},
       {"mistyrose", "ffe4e1"},
       {"moccasin", "ffe4b5"},
       {"navajowhite", "ffdead"},
       {"navy", "000080"},
       {"oldlace", "fdf5e6"},
       {"olive", "808000"},
       {"olivedrab", "6b8e23"},
       {"orange", "ffa500"},
       {"orangered", "ff4500"},
       {"orchid", "da70d6"},
       {"palegoldenrod", "eee8aa"},
       {"palegreen", "98fb98"},
       {"paleturquoise", "afeeee"},
       {"palevioletred", "d87093"},
       {"papayawhip", "ffefd5"},
       {"peachpuff", "ffdab9"},
       {"peru", "cd853f"},
       {"pink", "ffc0cb"},
       {"plum", "dda0dd"},
       {"powderblue", "b0e0e6"},
       {"purple", "800080"},
       {"red", "ff0000"},
       {"rosybrown", "bc8f8f"},
       {"royalblue", "4169e1"},
       {"saddlebrown", "8b4513"},
       {"salmon", "fa8072"},
       {"sandybrown", "f4a460"},
       {"seagreen", "2e8b57"},
       {"seashell", "fff5ee"},
       {"sienna", "a0522d"},
       {"silver", "c0c0c0"},
       {"skyblue", "87ceeb"},
       {"slateblue", "6a5acd"},
       {"slategray", "708090"},
       {"snow", "fffafa"},
       {"springgreen", "00ff7f"},
       {"steelblue", "4682b4"},
       {"tan", "d2b48c"},
       {"teal", "008080"},
       {"thistle", "d8bfd8"},
       {"tomato", "ff6347"},
       {"turquoise", "40e0d0"},
       {"violet", "ee82ee"},
       {"violetred", "d02090"},
       {"wheat", "f5deb3"},
       {"white", "ffffff"},
       {"whitesmoke", "f5f5f5"},
       {"yellow", "ffff00"},
       {"yellowgreen", "9acd32"}
	};

	public override object Parse (string valueAsString)
	{
		// A named color becomes its hex string and is then parsed by the hex branch below.
		if(dictionary.ContainsKey(valueAsString))
		{
			valueAsString = dictionary[valueAsString];
		}

        // try to parse hex
		Match match = Regex.Match(valueAsString, @"#?([0-9a-f]{6}|[0-9a-f]{3})$", RegexOptions.IgnoreCase);
		// The pattern takes an optional '#', then six or three hex digits, and is anchored only at
		// the end. Six digits are tried first, and match keeps the result for the steps below.
		if(Regex.IsMatch(valueAsString, @"#?([0-9a-f]{6}|[0-9a-f]{3})$", RegexOptions.IgnoreCase))
		{
			string sep = "#";
			// Trim strips '#' so only the hex digits reach Int32.Parse.
			string subString = match.Value.Trim(sep.ToCharArray());
			// Six digits give one byte per channel; for example, "ff8000" yields r 255, g 128, b
			// 0.
			int color = Int32.Parse(subString, NumberStyles.AllowHexSpecifier);
			int rChannel = color >> 16;
			int gChannel = color >> 8 & 255;
			int bChannel = color & 255;
			// Three-digit shorthand keeps one nibble per channel, and multiplying by 17 widens it
			// to a byte. For example, "f80" yields 255, 136, 0.
			if(subString.Length == 3)
			{
				rChannel = ((color >> 8) & 0x0f) * 17;
				gChannel = ((color >> 4) & 0x0f) * 17;
				bChannel = (color & 0x0f) * 17;
			}
			// Hex colors are always opaque.
			return new Color(rChannel/255f, gChannel/255f, bChannel/255f, 255/255f);
		}

        //try to parse rgb
		match = Regex.Match(valueAsString, @"rgba?\((\d{1,3}%?),\s*(\d{1,3}%?),\s*(\d{1,3}%?)(,\s*[01]?\.?\d*)?\)$", RegexOptions.IgnoreCase);
		// The pattern takes three channels of up to three digits, each optionally in percent, then
		// an optional comma and decimal alpha.
		if(Regex.IsMatch(valueAsString, @"rgba?\((\d{1,3}%?),\s*(\d{1,3}%?),\s*(\d{1,3}%?)(,\s*[01]?\.?\d*)?\)$", RegexOptions.IgnoreCase))
		{
			// Channels are divided by 255, or by 100 when given in percent, so rgb(255, 51, 0) gives 1, 0.2, 0.
			float r = ParseChannel(match.Groups [1].ToString());
			float g = ParseChannel(match.Groups [2].ToString());
			float b = ParseChannel(match.Groups [3].ToString());
			// Integer division gives 1, so rgb() without an alpha value is opaque.
			float a = 255/255;
            if (match.Groups[4].Success) {
                // Group 4 starts with the comma, which Substring drops. The alpha is used as given
                // on a 0 to 1 scale, so 0.5 stays 0.5.
                a = Convert.ToSingle(match.Groups[4].ToString().Substring(1).Trim());
            }
			return new Color(r, g, b, a);
		}

        Debug.LogError("Could not parse " + valueAsString + " as color. Return default color.");
		// A default Color has all four components at 0.
		return new Color();
	}

	/// <summary>
	/// For example, "50%" gives 0.5 and "51" gives 0.2.
	/// </summary>
	private static float ParseChannel(string channel)
	{
		if(channel.EndsWith("%"))
		{
			return Convert.ToSingle(channel.TrimEnd('%'))/100;
		}
		return Convert.ToSingle(channel)/255;
	}
}

public class DurationParser : ValueParser
{
	public override object Parse (string valueAsString)
	{
		float duration = 0;

        // "ms" is tested before "s" because every millisecond string also contains "s". For
        // example, "250ms" gives 0.25 seconds.
        if (valueAsString.Contains("ms")) {
            string strippedMs = valueAsString.Replace("ms", string.Empty);
            duration = Convert.ToSingle(strippedMs) / 1000;
        }
        else if (valueAsString.Contains("s")) {
            string strippedS = valueAsString.Replace("s", string.Empty);
            // For example, "2s" gives 2 seconds.
            duration = Convert.ToSingle(strippedS);
        }
        else {
            // A bare number is taken as seconds; for example, "2.5" gives 2.5.
            duration = Convert.ToSingle(valueAsString);
        }
		return new Duration(duration);
	}
}

public class MediaParser : ValueParser
{
	public override object Parse (string valueAsString)
	{
		// The raw text is handed to Media as its alias.
		return new Media(valueAsString);
	}
}

public class IntParser : ValueParser
{
	public override object Parse (string valueAsString)
	{
		// Throws FormatException for text such as "1.5" and OverflowException for values beyond
		// the int range.
		return Convert.ToInt32(valueAsString);
	}
}

public class FloatParser : ValueParser
{
	public override object Parse (string valueAsString)
	{
		// Convert.ToSingle reads the text with the current culture's number format.
		return Convert.ToSingle(valueAsString);
	}
}
