/*
 * Shows the current local time in a DateTime format string stored under "format" in the property
 * dictionary. The text refreshes from Update while the module is visible and alpha is above zero.
 * A scene-based Init defaults the format to HH:mm:ss; XML Init uses HH:mm unless the text tag has
 * a format attribute. GenerateXmlNode writes the module back with type 2D-clock, keeps the format
 * as an attribute and empties the text body.
 */
using System;
using System.Xml;

public class Module2DClock : Module2DText
{
	public Module2DClock()
	{
		
	}

	public override void Init(IScene scene)
	{
		base.Init(scene);
		// Dictionary.Add throws if "format" already exists, so this path must not follow an
		// earlier one that added it.
		this._PropertyDictionary.Add("format", "HH:mm:ss");
		this.SetupModule();
	}

	public override void Init(XMLNode node)
	{
		base.Init(node);
		this.InitializeClockFormat(node);
	}

	private void InitializeClockFormat(XMLNode node)
	{
		string format = "HH:mm";
		if (XMLPropertyManager.getInstance.hasTag(node, "text"))
		{
			XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(node, "text");
			if (attributes.HasAttribute("format"))
			{
				format = attributes.GetString("format");
			}
		}
		this._PropertyDictionary.Add("format", format);
		this.SetClockText();
	}

	private void SetClockText()
	{
		string format = (string)this._PropertyDictionary["format"];
		// Example: format "HH:mm" at 14:05:09 shows "14:05".
		this.SetText(DateTime.Now.ToString(format));
	}

	private void Update()
	{
		// Skips formatting while hidden or fully transparent.
		if (this.IsVisible() && this.GetAlpha() > 0f)
		{
			this.SetClockText();
		}
	}

	protected override void SetupModule()
	{
		base.SetupModule();
		this.SetClockText();
	}

	public override XmlNode GenerateXmlNode(XmlDocument document)
	{
		// Expects base.GenerateXmlNode to have filled _ModuleXmlNode, which the steps below edit
		// in place.
		base.GenerateXmlNode(document);
		this.ModifyModuleNode();
		this.ModifyTextNode(document);
		return this._ModuleXmlNode;
	}

	private void ModifyModuleNode()
	{
		XmlAttribute moduleTypeAttributte = this._ModuleXmlNode.Attributes["type"];
		moduleTypeAttributte.InnerText = "2D-clock";
	}

	private void ModifyTextNode(XmlDocument document)
	{
		XmlNode textNode = this.FindTextNode();
		if (textNode != null)
		{
			if (this._PropertyDictionary.ContainsKey("format"))
			{
				string format = (string)this._PropertyDictionary["format"];
				XmlAttribute textAttributteFormat = document.CreateAttribute("format");
				textAttributteFormat.InnerText = format;
				textNode.Attributes.Append(textAttributteFormat);
			}
			// The body is emptied because the time is regenerated from the format on load.
			textNode.InnerText = null;
		}
	}

	/// <summary>
	/// Returns the first child named "text", or null, in which case ModifyTextNode leaves the node
	/// unchanged.
	/// </summary>
	private XmlNode FindTextNode()
	{
		XmlNode textNode = null;
		XmlNodeList moduleChildNodes = this._ModuleXmlNode.ChildNodes;
		foreach (XmlNode childNode in moduleChildNodes)
		{
			if (childNode.Name == "text")
			{
				textNode = childNode;
				break;
			}
		}
		return textNode;
	}
}
