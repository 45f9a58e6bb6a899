/*
 * A trigger for a named UI button: the name is kept in the property dictionary under "Value",
 * CheckTrigger fires on a matching name, and GenerateXmlNode adds type and value attributes to the
 * base Trigger element so the trigger can be written to XML.
 */
using System.Xml;

public class OnUIClick : SequenceTrigger {

    public OnUIClick(Command triggerCommand, string buttonName, bool reset = true) : base(triggerCommand, reset) {
        // Kept in the dictionary rather than a field, so SetProperty("Value", ...) changes which
        // button matches and GetPropertyDictionary exposes it.
        _PropertyDictionary.Add("Value", buttonName);
    }

    private string _buttonName {
        get { return (string)_PropertyDictionary["Value"]; }
    }

    public void CheckTrigger(string buttonName)
    {
        if (_buttonName.Equals(buttonName))
        {
            if (!IsTriggered)
            {
                OnTrigger();
            }
        }
    }

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        XmlNode node = base.GenerateXmlNode(document);
        node.Attributes.Append(GenerateTypeAttribute(document));
        node.Attributes.Append(GenerateValueAttribute(document));
        return node;
    }

    #region XML Serializer methods

    private XmlAttribute GenerateTypeAttribute(XmlDocument document)
    {
        XmlAttribute typeAttribute = document.CreateAttribute("type");
        // A fixed string, not derived from the class name as in Keyframe.
        typeAttribute.InnerText = "uiClick";
        return typeAttribute;
    }

    private XmlAttribute GenerateValueAttribute(XmlDocument document)
    {
        XmlAttribute valueAttribute = document.CreateAttribute("value");
        valueAttribute.InnerText = _buttonName;
        return valueAttribute;
    }

    #endregion
}
