/*
 * Reads typed settings from an XML tree through one shared instance. Most readers take a parent
 * node and a tag, fetch the child with node.GetNode(tag+">0"), and parse its "_text" value. They
 * throw TagNotFoundException when the child is absent, and this project's FormatException or
 * WrongArraySizeException on bad text, quoting the parent's line number. The keyword readers map
 * fixed words to Unity or iTween values and fall back to a default for any other text.
 * GetOrDefault and GetAttributeOrDefault guard the readers with hasTag and HasAttribute, so an
 * absent tag or attribute yields the caller's default. GetAttributes passes a child node to
 * XMLPropertyAttributes for attribute reads.
 */
using UnityEngine;

internal class XMLPropertyManager {
	/// <summary>
	/// The constructor is private, so instances come only from getInstance.
	/// </summary>
	private XMLPropertyManager() {}
	
	//Singleton Pattern
	public static XMLPropertyManager getInstance {
		// Creates the instance on first access and returns that same one afterwards; the class
		// keeps no other state.
		get {
			if(m_instance==null) {
				m_instance=new XMLPropertyManager();
			}
			return m_instance;
		}
	}
	
	/// <summary>
	/// Returns the default when the tag or attribute is absent, but a present attribute with bad
	/// text still throws. Floating T comes back boxed as float and integer T as int, so a caller
	/// with T = double must unbox as float.
	/// </summary>
	public object GetAttributeOrDefault<T>(XMLNode node, string tag, string attribute, T defaultValue) {
		if(this.hasTag(node,tag)) {
			XMLPropertyAttributes att = GetAttributes(node, tag);
			if(att.HasAttribute(attribute)) {
				System.Type type = typeof(T);
				if(type == typeof(string))
					return att.GetString(attribute);
				if(type == typeof(bool))
					return att.GetBool(attribute);
				if(IsFloatingType(type))
					return att.GetFloat(attribute);
				if(IsIntegerType(type))
					return att.GetInt(attribute);
				if(type == typeof(Color))
					return att.GetColor(attribute);
				
				// Reached only when the tag and attribute exist but T has no branch, for example
				// Vector2; the default is returned after this log.
				Debug.LogError("There is no implementation for "+typeof(T).ToString()+" in GetAttributeOrDefault<T> in XMLPropertyManager. Using default value.");
			}
		}
		return defaultValue;
	}
	
	/// <summary>
	/// Only the tag's presence is checked, so malformed text throws from the reader. A present
	/// Vector2 or Vector3 tag that lacks a component child gives 0 for it, not the default.
	/// </summary>
	public object GetOrDefault<T>(XMLNode node, string tag, T defaultValue) {
		if(!this.hasTag(node,tag)) {
			return defaultValue;
		}
		
		System.Type type = typeof(T);
		if(type == typeof(bool))
			return GetBool(node,tag);
		if(type == typeof(string))
			return GetString(node,tag);
		if(IsFloatingType(type))
			return GetFloat(node,tag);
		if(IsIntegerType(type))
			return GetInt(node,tag);
		if(type == typeof(Vector2))
			return GetVector2(node,tag);
		if(type == typeof(Vector3))
			return GetVector3(node,tag);
		if(type == typeof(Color))
			return GetColor(node,tag);
		
		Debug.LogError("There is no implementation for "+typeof(T).ToString()+" in GetOrDefault<T> in XMLPropertyManager. Using default value.");
		return defaultValue;
	}
	
	#region type methods
	/// <summary>
	/// The signed and unsigned 16-, 32- and 64-bit types count as integers. Byte, SByte and Char do
	/// not, so they reach the error log.
	/// </summary>
	private static bool IsIntegerType(System.Type t) {
		switch(System.Type.GetTypeCode(t)) {
			case System.TypeCode.Int16:
			case System.TypeCode.UInt16:
			case System.TypeCode.Int32:
			case System.TypeCode.UInt32:
			case System.TypeCode.Int64:
			case System.TypeCode.UInt64:
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Decimal, Double and Single all go through GetFloat, so the result has float precision.
	/// </summary>
	private static bool IsFloatingType(System.Type t) {
		switch(System.Type.GetTypeCode(t)) {
			case System.TypeCode.Decimal:
			case System.TypeCode.Double:
			case System.TypeCode.Single:
				return true;
		}
		return false;
	}
	#endregion
	
	#region read methods
	//Methode zur Rueckgabe von Bools
	public bool GetBool(XMLNode node, string tag) {
		// The helper throws when the tag is absent, so node2 is non-null below.
		XMLNode node2 = node.GetNode(tag+">0");
		if(node2==null) {
			ThrowTagNotFoundException(" "+tag+". LineNumber: "+node.LineNumber);
		}
		
		string stringBool = node2.GetValue("_text");
		
		// The initializer only satisfies definite assignment, because the compiler cannot see that
		// ThrowFormatException never returns; this true is never returned.
		bool ret = true;
		
		try {
			ret = System.Convert.ToBoolean(stringBool);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+stringBool+"' is not a bool. "+e);
		}
		
		return ret;
	}
	
	//Methode zur Rueckgabe von Vector2 als String[]
	public string[] GetVector2AsString(XMLNode node, string tag) {
        // Returns the raw texts unparsed. A missing tag or child leaves "0" in its slot, so a tag
        // with only an x child gives {its text, "0"}.
        XMLNode vectorNode = node.GetNode(tag + ">0");
		string[] ret = new string[2] {"0","0"};
		//prüfen, ob wir diesen Tag überhaupt haben.
		if(vectorNode != null) {
			//prüfen, ob die x und y Tags vorhanden sind
            XMLNode vectorXNode = vectorNode.GetNode("x>0");
            XMLNode vectorYNode = vectorNode.GetNode("y>0");
			if(vectorXNode != null) {
				ret[0] = vectorXNode.GetValue("_text");
			}
			if(vectorYNode != null) {
				ret[1] = vectorYNode.GetValue("_text");
			}
		}
		return ret;
	}
	
	//Methode zur Rueckgabe von Vector2
	public Vector2 GetVector2(XMLNode node, string tag) {
		// Reads x and y child tags rather than a space-separated string, and has no % form. A
		// missing tag or child does not throw; it leaves that component 0.
		XMLNode vectorNode = node.GetNode(tag+">0");
		Vector2 ret = Vector2.zero;
		//prüfen, ob wir diesen Tag überhaupt haben.
		if(vectorNode != null) {
			//prüfen, ob die x und y Tags vorhanden sind
			XMLNode vectorXNode = vectorNode.GetNode("x>0");
			XMLNode vectorYNode = vectorNode.GetNode("y>0");
			if(vectorXNode != null) {
				string x = vectorXNode.GetValue("_text");
				try {
					ret.x = System.Convert.ToSingle(x, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.Exception e)
				{
					ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+x+"' is not valid parameter for X. "+e);
				}
			}
			if(vectorYNode != null) {
				string y = vectorYNode.GetValue("_text");
				try {
					ret.y = System.Convert.ToSingle(y, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.Exception e)
				{
					ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+y+"' is not valid parameter for Y. "+e);
				}
			}
		}
		return ret;
	}
	
	//Methode zur Rueckgabe von Vector3
	public Vector3 GetVector3(XMLNode node, string tag) {

		// Uses the same scheme with a z child, so children x=1 and z=2 give (1, 0, 2).
		XMLNode vectorNode = node.GetNode(tag+">0");
		Vector3 ret = Vector3.zero;
		//prüfen, ob wir diesen Tag überhaupt haben.
		if(vectorNode != null) {
			//prüfen, ob die x, y und z Tags vorhanden sind
			XMLNode vectorXNode = vectorNode.GetNode("x>0");
			XMLNode vectorYNode = vectorNode.GetNode("y>0");
			XMLNode vectorZNode = vectorNode.GetNode("z>0");
			if(vectorXNode != null) {
				string x = vectorXNode.GetValue("_text");
				try {
					ret.x = System.Convert.ToSingle(x, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.Exception e)
				{ 
					ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+x+"' is not valid parameter for X. "+e);
				}
			}
			else {
				ret.x = 0;
			}
			if(vectorYNode != null) {
				string y = vectorYNode.GetValue("_text");
				try {
					ret.y = System.Convert.ToSingle(y, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.Exception e)
				{
					ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+y+"' is not valid parameter for Y. "+e);
				}
			}
			else {
				ret.y = 0;
			}
			if(vectorZNode != null) {
				string z = vectorZNode.GetValue("_text");
				try {
					ret.z = System.Convert.ToSingle(z, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.Exception e)
				{
					ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+z+"' is not valid parameter for Z. "+e);
				}
			}
			else {
				ret.z = 0;
			}
		}

		return ret;
	}
	
	//Methode zur Rueckgabe von Vector3 als String
	public string[] GetVector3AsString(XMLNode node, string tag) {
		
		// Slots default to empty strings here, while GetVector2AsString defaults to "0".
		string[] ret = new string[3];
		ret[0] = string.Empty;
		ret[1] = string.Empty;
		ret[2] = string.Empty;
		
		XMLNode vectorNode = node.GetNode(tag+">0");
		if(vectorNode != null) {
			XMLNode vectorXNode = vectorNode.GetNode("x>0");
			XMLNode vectorYNode = vectorNode.GetNode("y>0");
			XMLNode vectorZNode = vectorNode.GetNode("z>0");
			if(vectorXNode != null) {
				ret[0] =  vectorXNode.GetValue("_text");
			}
			if(vectorYNode != null) {
				ret[1] =  vectorYNode.GetValue("_text");
			}
			if(vectorZNode != null) {
				ret[2] =  vectorZNode.GetValue("_text");
			}
		}
		
		return ret;
	}
	
	//Methode zur Rueckgabe von Strings
	public string GetString(XMLNode node, string tag) {
		// Throws on a missing tag, then applies the same backslash-r and backslash-n conversion as
		// XMLPropertyAttributes.GetString.
		XMLNode string_node = node.GetNode(tag+">0");
		if(string_node==null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		return string_node.GetValue("_text").Replace(@"\r","\r").Replace(@"\n","\n");
	}
	
	/// <summary>
	/// Reads the node's own text with no tag lookup and no escape conversion.
	/// </summary>
	public string GetString(XMLNode node) {
		return node.GetValue("_text");
	}
	
	//Methode zur Rueckgabe von float
	public float GetFloat(XMLNode node, string tag) {
		// Has no % form, unlike XMLPropertyAttributes.GetFloat. The invariant culture makes a dot
		// the decimal separator whatever the system locale.
		XMLNode float_node = node.GetNode(tag+">0");
		if(float_node==null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		string floatString = float_node.GetValue("_text");
		
		float ret = 0;
		
		try {
			ret = System.Convert.ToSingle(floatString, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+floatString+"' is not a float. "+e);
		}
		
		return ret;
	}
	
	//Methode zur Rueckgabe von Integer
	public int GetInt(XMLNode node, string tag) {
		// Parses with the current culture, so "42" gives 42, while "4.2" or an out-of-range value
		// is rethrown as FormatException.
		XMLNode integer_node = node.GetNode(tag+">0");
		if(integer_node==null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		string intString = integer_node.GetValue("_text");
		
		int ret = 0;
		
		try {
			ret = System.Convert.ToInt32(intString);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+intString+"' is not an integer. "+e);
		}
		
		return ret;
	}
	
	//Methode zur Rueckgabe von Color
	public Color GetColor(XMLNode node, string tag) {
		
		// Uses the same three-or-four ;-separated format as XMLPropertyAttributes.GetColor, with
		// alpha fixed at 1. The size error names only the tag.
		XMLNode color_node = node.GetNode(tag+">0");
		
		if(color_node==null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}

		string[] h = color_node.GetValue("_text").Split(';');
		if(h.Length<3||h.Length>4) {
			ThrowWrongArraySizeException(" "+tag+" ");
		}
		float r = 0;
		float g = 0;
		float b = 0;
		
		try {
			r = System.Convert.ToSingle(h[0], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+h[0]+"' is not color value for R. "+e);
		}
		
		try {
			g = System.Convert.ToSingle(h[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+h[1]+"' is not color value for G. "+e);
		}
		
		try {
			b = System.Convert.ToSingle(h[2], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.Exception e)
		{
			ThrowFormatException(tag+"' LineNumber: "+node.LineNumber+" Value: '"+h[2]+"' is not color value for B. "+e);
		}
		
		return new Color(r,g,b,1);
	}
	
	/// <summary>
	/// Throws on a missing tag, so optional attribute reads test hasTag first, as
	/// GetAttributeOrDefault does.
	/// </summary>
	public XMLPropertyAttributes GetAttributes(XMLNode node, string tag) {
		XMLNode n = node.GetNode(tag+">0");
		if(n == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		return new XMLPropertyAttributes(n);
	}
	
	
	/// <summary>
	/// Wraps the node itself, for attributes on the node rather than on a child.
	/// </summary>
	public XMLPropertyAttributes GetAttributes(XMLNode node) {
		return new XMLPropertyAttributes(node);
	}
		
	/// <summary>
	/// A presence test that does not throw, using the same path form as the readers.
	/// </summary>
	public bool hasTag(XMLNode node, string tag) {
		XMLNode unsureVar = node.GetNode(tag+">0");
		if( unsureVar != null ) {
			return true;
		}
		return false;
	}
	
	public CameraClearFlags GetCameraClearFlags(XMLNode node) {
		CameraClearFlags camClear;
		// Reads the fixed tag clearFlags; a missing tag throws inside GetString. Text matching
		// none of the four names, including a different letter case, yields Skybox.
		switch(GetString(node,"clearFlags")) {
			case "Skybox": camClear = CameraClearFlags.Skybox; break;
			case "SolidColor": camClear = CameraClearFlags.SolidColor; break;
			case "Depth": camClear = CameraClearFlags.Depth; break;
			case "Nothing": camClear = CameraClearFlags.Nothing; break;
			default: camClear = CameraClearFlags.Skybox; break;
		}
		return camClear;
	}
	
	public RenderingPath GetRenderingPath(XMLNode node) {
		RenderingPath renderPath;
		// Reads the fixed tag renderingPath; unmatched text yields UsePlayerSettings.
		switch(GetString(node,"renderingPath")) {
			case "UsePlayerSettings": renderPath = RenderingPath.UsePlayerSettings; break;
			case "VertexLit": renderPath = RenderingPath.VertexLit; break;
			case "Forward": renderPath = RenderingPath.Forward; break;
			case "DeferredLighting": renderPath = RenderingPath.DeferredLighting; break;
			default: renderPath = RenderingPath.UsePlayerSettings; break;
		}
		return renderPath;
	}
	
	public iTween.EaseType GetEaseType(XMLNode node, string tag) {
		// The text must equal an EaseType member name exactly, case included, so "EaseInQuad"
		// stays linear. The value is fetched again for each comparison.
		iTween.EaseType easeType = iTween.EaseType.linear;
		XMLNode animationStyle = node.GetNode(tag+">0");
		if(animationStyle == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		if(animationStyle.GetValue("_text") == "easeInQuad") {
			easeType = iTween.EaseType.easeInQuad;
		}
		else if(animationStyle.GetValue("_text") == "easeOutQuad") {
			easeType = iTween.EaseType.easeOutQuad;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutQuad") {
			easeType = iTween.EaseType.easeInOutQuad;
		}
		else if(animationStyle.GetValue("_text") == "easeInCubic") {
			easeType = iTween.EaseType.easeInCubic;
		}
		else if(animationStyle.GetValue("_text") == "easeOutCubic") {
			easeType = iTween.EaseType.easeOutCubic;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutCubic") {
			easeType = iTween.EaseType.easeInOutCubic;
		}
		else if(animationStyle.GetValue("_text") == "easeInQuart") {
			easeType = iTween.EaseType.easeInQuart;
		}
		else if(animationStyle.GetValue("_text") == "easeOutQuart") {
			easeType = iTween.EaseType.easeOutQuart;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutQuart") {
			easeType = iTween.EaseType.easeInOutQuart;
		}
		else if(animationStyle.GetValue("_text") == "easeInQuint") {
			easeType = iTween.EaseType.easeInQuint;
		}
		else if(animationStyle.GetValue("_text") == "easeOutQuint") {
			easeType = iTween.EaseType.easeOutQuint;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutQuint") {
			easeType = iTween.EaseType.easeInOutQuint;
		}
		else if(animationStyle.GetValue("_text") == "easeInSine") {
			easeType = iTween.EaseType.easeInSine;
		}
		else if(animationStyle.GetValue("_text") == "easeOutSine") {
			easeType = iTween.EaseType.easeOutSine;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutSine") {
			easeType = iTween.EaseType.easeInOutSine;
		}
		else if(animationStyle.GetValue("_text") == "easeInExpo") {
			easeType = iTween.EaseType.easeInExpo;
		}
		else if(animationStyle.GetValue("_text") == "easeOutExpo") {
			easeType = iTween.EaseType.easeOutExpo;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutExpo") {
			easeType = iTween.EaseType.easeInOutExpo;
		}
		else if(animationStyle.GetValue("_text") == "easeInCirc") {
			easeType = iTween.EaseType.easeInCirc;
		}
		else if(animationStyle.GetValue("_text") == "easeOutCirc") {
			easeType = iTween.EaseType.easeOutCirc;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutCirc") {
			easeType = iTween.EaseType.easeInOutCirc;
		}
		else if(animationStyle.GetValue("_text") == "linear") {
			easeType = iTween.EaseType.linear;
		}
		else if(animationStyle.GetValue("_text") == "spring") {
			easeType = iTween.EaseType.spring;
		}
		else if(animationStyle.GetValue("_text") == "easeInBounce") {
			easeType = iTween.EaseType.easeInBounce;
		}
		else if(animationStyle.GetValue("_text") == "easeOutBounce") {
			easeType = iTween.EaseType.easeOutBounce;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutBounce") {
			easeType = iTween.EaseType.easeInOutBounce;
		}
		else if(animationStyle.GetValue("_text") == "easeInBack") {
			easeType = iTween.EaseType.easeInBack;
		}
		else if(animationStyle.GetValue("_text") == "easeOutBack") {
			easeType = iTween.EaseType.easeOutBack;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutBack") {
			easeType = iTween.EaseType.easeInOutBack;
		}
		else if(animationStyle.GetValue("_text") == "easeInElastic") {
			easeType = iTween.EaseType.easeInElastic;
		}
		else if(animationStyle.GetValue("_text") == "easeOutElastic") {
			easeType = iTween.EaseType.easeOutElastic;
		}
		else if(animationStyle.GetValue("_text") == "easeInOutElastic") {
			easeType = iTween.EaseType.easeInOutElastic;
		}
	
		return easeType;
	}
		
	public TextAnchor GetUIAlignment(XMLNode node, string tag) {
		// "upper-left" and any unknown text both keep UpperLeft, which is why the first branch is
		// empty.
		TextAnchor alignment = TextAnchor.UpperLeft;
		XMLNode alignString = node.GetNode(tag+">0");
		if(alignString == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		string s = alignString.GetValue("_text");
		if(s == "upper-left") {
			;
		}
		else if(s == "middle-center") {
			alignment = TextAnchor.MiddleCenter;
		}
		else if(s == "upper-center") {
			alignment = TextAnchor.UpperCenter;
		}
		else if(s == "upper-right") {
			alignment = TextAnchor.UpperRight;
		}
		else if(s == "middle-left") {
			alignment = TextAnchor.MiddleLeft;
		}
		else if(s == "middle-right") {
			alignment = TextAnchor.MiddleRight;
		}
		else if(s == "lower-left") {
			alignment = TextAnchor.LowerLeft;
		}
		else if(s == "lower-center") {
			alignment = TextAnchor.LowerCenter;
		}
		else if(s == "lower-right") {
			alignment = TextAnchor.LowerRight;
		}
		return alignment;
		
	}
	
	public UnityEngine.AnisotropicFiltering GetAnisotropicFiltering(XMLNode node, string tag) {
		// "perTexture" gives Enable and "forcedOn" gives ForceEnable; any other text gives
		// Disable.
		UnityEngine.AnisotropicFiltering anFil = UnityEngine.AnisotropicFiltering.Disable;
		XMLNode anFilterString = node.GetNode(tag+">0");
		if(anFilterString == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		string s = anFilterString.GetValue("_text");
		if(s == "perTexture") {
			anFil = UnityEngine.AnisotropicFiltering.Enable;
		}
		else if(s == "forcedOn") {
			anFil = UnityEngine.AnisotropicFiltering.ForceEnable;
		}
		return anFil;
	}
	
	public UnityEngine.ShadowProjection GetShadowProjection(XMLNode node, string tag) {
		// Only "stableFit" changes the result; all other text gives CloseFit.
		UnityEngine.ShadowProjection shadProj = UnityEngine.ShadowProjection.CloseFit;
		XMLNode shadProjString = node.GetNode(tag+">0");
		if(shadProjString == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		string s = shadProjString.GetValue("_text");
		if(s == "stableFit") {
			shadProj = UnityEngine.ShadowProjection.StableFit;
		}
		return shadProj;
	}
	
	public UnityEngine.BlendWeights GetBlendWeights(XMLNode node, string tag) {
		// "twoBones" and "fourBones" select those weights; anything else gives OneBone.
		UnityEngine.BlendWeights blendWeight = UnityEngine.BlendWeights.OneBone;
		XMLNode blendWeightString = node.GetNode(tag+">0");
		if(blendWeightString == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		string s = blendWeightString.GetValue("_text");
		if(s == "twoBones") {
			blendWeight = UnityEngine.BlendWeights.TwoBones;
		}
		else if(s == "fourBones") {
			blendWeight = UnityEngine.BlendWeights.FourBones;
		}
		return blendWeight;
	}
	
	/// <summary>
	/// The five names map to 1 through 5, so "Good" gives 3. Matching is case-sensitive, and
	/// unknown text gives 0.
	/// </summary>
	public int GetQualityLevel(XMLNode node, string tag) {
		int qualLevel = 0;
		XMLNode qualLeveString = node.GetNode(tag+">0");
		if(qualLeveString == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		string s = qualLeveString.GetValue("_text");
		if(s == "Fast") {
			qualLevel = 1;
		}
		else if(s == "Simple") {
			qualLevel = 2;
		}
		else if(s == "Good") {
			qualLevel = 3;
		}
		else if(s == "Beautiful") {
			qualLevel = 4;
		}
		else if(s == "Fantastic") {
			qualLevel = 5;
		}
		
		return qualLevel;
	}
	
	public FogMode GetFogMode(XMLNode node, string tag) {
		
		XMLNode fogNode = node.GetNode(tag+">0");
		if(fogNode == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		// This default applies when the text is neither "Linear" nor "Exponential".
		FogMode fogMode = FogMode.ExponentialSquared;
		string s = fogNode.GetValue("_text");
		if(s == "Linear") {
			fogMode = FogMode.Linear;
		}
		else if(s == "Exponential") {
			fogMode = FogMode.Exponential;
		}
		
		return fogMode;
	}
	
	/// <summary>
	/// Follows the same rule as XMLPropertyAttributes.GetFontSize: "4%" at height 900 gives 36, and
	/// parse failures are not wrapped.
	/// </summary>
	public int GetFontSize(XMLNode node, string tag) {
		XMLNode fontSizeNode = node.GetNode(tag+">0");
		if(fontSizeNode == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		int ret = 0;
		string s = fontSizeNode.GetValue("_text");
		if(s.EndsWith("%")) {
			s = s.Replace("%",string.Empty);
			ret = System.Convert.ToInt32(Screen.height*System.Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture)/100f);
		}
		else {
			ret = System.Convert.ToInt32(s);
		}
		
		return ret;
	}
	
	public ScaleMode GetUIScaleMode(XMLNode node, string tag) {
		// Recognizes "ScaleAndCrop" and "ScaleToFit"; other text gives StretchToFill.
		ScaleMode scaleMode = ScaleMode.StretchToFill;
		XMLNode scaleModeNode = node.GetNode(tag+">0");
		if(scaleModeNode == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		
		string s = scaleModeNode.GetValue("_text");
		if(s == "ScaleAndCrop") {
			scaleMode = ScaleMode.ScaleAndCrop;
		}
		else if(s == "ScaleToFit") {
			scaleMode = ScaleMode.ScaleToFit;
		}
		return scaleMode;
	}
	
	public Vector2 GetUIOffset(XMLNode node, string tag) {
		// Offsets by one full screen on one axis: "outLeft" at width 1024 gives (-1024, 0), and
		// "outBottom" at height 768 gives (0, 768). Unknown text gives (0, 0).
		Vector2 offset = Vector2.zero;
		XMLNode offsetNode = node.GetNode(tag+">0");
		if(offsetNode == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		string s = offsetNode.GetValue("_text");
		if(s == "outLeft") {
			offset.x = -Screen.width;
		}
		else if(s == "outRight") {
			offset.x = Screen.width;
		}
		else if(s == "outBottom") {
			offset.y = Screen.height;
		}
		else if(s == "outTop") {
			offset.y = -Screen.height;
		}
		return offset;
	}
	
	#endregion
	
	/// <summary>
	/// The throwing counterpart of hasTag, returning the child node itself.
	/// </summary>
	public XMLNode GetNode (XMLNode node, string tag) {
		XMLNode retNode = node.GetNode(tag+">0");
		if(retNode == null) {
			ThrowTagNotFoundException(" "+tag+" . LineNumber: "+node.LineNumber);
		}
		return retNode;
	}
	
	/// <summary>
	/// The only method here that null-checks node. nodeNames is passed on as is, without the
	/// "&gt;0" suffix.
	/// </summary>
	public XMLNodeList GetNodeList(XMLNode node, string nodeNames) {
		if(node == null) {
			ThrowNodeNotDefinedException("GetNodelist on undefined Node!");
		}
		return node.GetNodeList(nodeNames);
	}

	/// <summary>
	/// Splits on single spaces and parses with the invariant culture. Parse errors surface as
	/// System.FormatException, not this project's class.
	/// </summary>
	private Vector2 ConvertToVector2(string vectorString, string tag, int lineNumber) {
		string[] vectorItems = vectorString.Split(' ');
		if(vectorItems.Length != 2) {
			ThrowWrongArraySizeException(" "+tag+". LineNumber: "+lineNumber);
		}
		
		return new Vector2(
			System.Convert.ToSingle(vectorItems[0], System.Globalization.CultureInfo.InvariantCulture),
			System.Convert.ToSingle(vectorItems[1], System.Globalization.CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// The three-part version of ConvertToVector2, with the same splitting and parsing.
	/// </summary>
	private Vector3 ConvertToVector3(string vectorString, string tag, int lineNumber) {
		string[] vectorItems = vectorString.Split(' ');
		if(vectorItems.Length != 3) {
			ThrowWrongArraySizeException(" "+tag+". LineNumber: "+lineNumber);
		}
		
		return new Vector3(
			System.Convert.ToSingle(vectorItems[0], System.Globalization.CultureInfo.InvariantCulture),
			System.Convert.ToSingle(vectorItems[1], System.Globalization.CultureInfo.InvariantCulture),
			System.Convert.ToSingle(vectorItems[2], System.Globalization.CultureInfo.InvariantCulture));
	}
	
	
	//Needed Fuer Exception Overpass
	
	private void ThrowTagNotFoundException(string fehlermeldung = " ") { 
		// Each helper puts its fixed text before the caller's detail, so " speed . LineNumber: 7"
		// becomes "Tag not found  speed . LineNumber: 7".
		throw new TagNotFoundException("Tag not found "+fehlermeldung);
	}
	
	private void ThrowWrongArraySizeException(string fehlermeldung = " ") { 
		throw new WrongArraySizeException("Wrong array size "+fehlermeldung);
	}
	
	private void ThrowNodeNotDefinedException(string fehlermeldung = " ") { 
		throw new NodeNotDefinedException("Node not defined "+fehlermeldung);
	}
	
	private void ThrowFormatException(string fehlermeldung = " ") { 
		throw new FormatException("Property: '"+fehlermeldung);
	}
	
	/// <summary>
	/// getInstance fills this on first use, and it is never cleared.
	/// </summary>
	private static XMLPropertyManager m_instance=null;
	
}
