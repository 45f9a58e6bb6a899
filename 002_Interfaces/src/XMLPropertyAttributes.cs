/*
 * Reads typed values from the attributes of one XML node. Each getter looks up the key "@"+name on
 * the node given to the constructor, parses the text, and throws with the node's line number when
 * the text is bad. A trailing % on floats, Vector2 components and font sizes makes the number a
 * share of the current screen width or height. XMLPropertyManager.GetAttributes creates these
 * objects for a child tag. Callers can test for a key with HasAttribute before reading it.
 */
using UnityEngine;
using System;

public class XMLPropertyAttributes {
	//Attribute
	XMLNode m_thisNode;
	
	public XMLPropertyAttributes(XMLNode node) {
		m_thisNode = node;
	}
	
	/// <summary>
	/// This is the only getter that checks for a missing attribute itself. Convert.ToBoolean
	/// accepts "true" or "false" in any letter case with surrounding spaces, so "True" parses but
	/// "1" or "yes" does not.
	/// </summary>
	public bool GetBool(string attribute) {
		
		string s = m_thisNode.GetValue("@"+attribute);
		if(s == null) {
			throw new TagNotFoundException("Attribute not found "+attribute+". in Line: "+m_thisNode.LineNumber);
		}
		
		bool ret = true;
		
		try {
			ret = Convert.ToBoolean(s);
		}
		catch (Exception e)
		{
			// This is the global-namespace FormatException from XMLPropertyExceptions.cs, not
			// System.FormatException. Types in the file's own namespace take precedence over names
			// imported by using System.
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+s+"' is not a bool. "+e);
		}
		
		return ret;
	}
	
	//Methode zur Rueckgabe von float
	public float GetFloat(string attribute) {
		
		// A missing attribute makes s null, the case HasAttribute tests for. EndsWith then throws
		// inside the try, and the caller gets FormatException.
		string s = m_thisNode.GetValue("@"+attribute);
		float ret = 0;
		try {
			if(s.EndsWith("%")) {
				s = s.Replace("%",string.Empty);
				ret = Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
				// The percentage is taken of Screen.width, so "50%" on an 800-pixel-wide screen
				// gives 400.
				ret = ret/100f*Screen.width;
			}
			else {
				ret = Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+s+"' is not a float. "+e);
		}
		
		return ret;
	}
		
	public int GetInt(string attribute)
	{
		string s = m_thisNode.GetValue("@"+attribute);
		
		int ret = 0;
		
		try {
			// This uses the current culture and has no % form. "12" gives 12, while "12.5" or an
			// out-of-range value is rethrown.
			ret = Convert.ToInt32(s);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+s+"' is not an integer. "+e);
		}
		
		return ret;
	}
		
	public Color GetColor(string attribute) {
		
		string s = m_thisNode.GetValue("@"+attribute);
		// Expects three or four ;-separated numbers. A fourth value passes the size check but is
		// not read, and alpha is always 1. For example, "1;0.5;0" gives Color(1, 0.5, 0, 1).
		string[] h = s.Split(';');
		
		if(h.Length < 3 || h.Length > 4) {
			throw new WrongArraySizeException("Wrong array size "+attribute+". in Line: "+m_thisNode.LineNumber);
		}
		
		float r = 0;
		float g = 0;
		float b = 0;
		
		try {
			r = Convert.ToSingle(h[0], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[0]+"' is not color value for R. "+e);
		}
		
		try {
			g = Convert.ToSingle(h[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[1]+"' is not color value for G. "+e);
		}
		
		try {
			b = Convert.ToSingle(h[2], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[2]+"' is not color value for B. "+e);
		}
		
		return new Color(r,g,b,1);
	}
	
	public string GetString(string attribute) {
	
		string s = m_thisNode.GetValue("@"+attribute);
		// Turns the literal two-character sequences backslash-r and backslash-n into real
		// carriage-return and line-feed characters.
		s = s.Replace(@"\r","\r");
		s = s.Replace(@"\n","\n");
		
		return s;
	}
		
	public Vector2 GetVector2(string attribute) {
		
		string s = m_thisNode.GetValue("@"+attribute);
		// Splits on single spaces, so a doubled space adds an empty item and fails the size check.
		// With %, x scales by Screen.width and y by Screen.height, so "10% 25%" on 800x600 gives
		// (80, 150).
		string[] h = s.Split(' ');
		
		if(h.Length != 2) {
			throw new WrongArraySizeException("Wrong array size "+attribute+". in Line: "+m_thisNode.LineNumber);
		}
		
		Vector2 v = Vector2.zero;
		
		try {
			if(h[0].EndsWith("%")) {
				h[0] = h[0].Replace("%",string.Empty);
				v.x = Convert.ToSingle(h[0], System.Globalization.CultureInfo.InvariantCulture);
				v.x = (v.x/100f)*Screen.width;
			}
			else {
				v.x = Convert.ToSingle(h[0], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[0]+"' is not valid parameter for x. "+e);
		}
		
		try {
			if(h[1].EndsWith("%")) {
				h[1] = h[1].Replace("%",string.Empty);
				v.y = Convert.ToSingle(h[1], System.Globalization.CultureInfo.InvariantCulture);
				v.y = (v.y/100f)*Screen.height;
			}
			else {
				v.y = Convert.ToSingle(h[1], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[1]+"' is not valid parameter for Y. "+e);
		}
		
		return v;
	}
	
	public Vector3 GetVector3(string attribute) {
		
		string s = m_thisNode.GetValue("@"+attribute);
		string[] h = s.Split(' ');
		
		if(h.Length != 3) {
			throw new WrongArraySizeException("Wrong array size "+attribute+". in Line: "+m_thisNode.LineNumber);
		}
		
		Vector3 v = Vector3.zero;
		
		try {
			v.x = Convert.ToSingle(h[0], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[0]+"' is not valid parameter for X. "+e);
		}
		
		try {
			v.y = Convert.ToSingle(h[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[1]+"' is not valid parameter for Y. "+e);
		}
		
		try {
			v.z = Convert.ToSingle(h[2], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			throw new FormatException(attribute+"' LineNumber: "+m_thisNode.LineNumber+" Value: '"+h[2]+"' is not valid parameter for Z. "+e);
		}
		
		return v;
	}
	
	public int GetFontSize(string attribute) {
		int ret = 0;
		string s = m_thisNode.GetValue("@"+attribute);
		
		// The percentage is of Screen.height, rounded to the nearest int, so "5%" at height 600
		// gives 30. Parse errors here are not wrapped.
		if(s.EndsWith("%")) {
			s = s.Replace("%",string.Empty);
			ret = Convert.ToInt32(Screen.height*Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture)/100f);
		}
		else {
			ret = Convert.ToInt32(s);
		}
		
		return ret;
	}
		
	public StereoTypeEnum GetStereoType(string attribute) {
		attribute = this.GetString(attribute);
		// The text passes through GetString first. Enum.Parse then matches a member name
		// case-sensitively and throws ArgumentException for an unknown name.
		return (StereoTypeEnum)Enum.Parse(typeof(StereoTypeEnum),attribute);
	}
	
	public bool HasAttribute(string attribute) {
		string s = m_thisNode.GetValue("@"+attribute);
		
		if(s == null) {
			return false;
		}
		
		return true;
	}
		
	public int GetLineNumber() {
		return m_thisNode.LineNumber;
	}
}
