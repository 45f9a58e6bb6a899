/*
 * A time-based trigger: the firing time is kept in the shared property dictionary under "Time",
 * and CheckTrigger fires once the supplied time reaches or passes it. GenerateXmlNode extends the
 * base Trigger element with type and time attributes so the keyframe can be written to XML.
 */
using System.Xml;

public class Keyframe : SequenceTrigger 
{
    public Keyframe(Command triggerCommand, float time, bool reset = false) : base(triggerCommand, reset) {
        _PropertyDictionary.Add("Time", time);
    }

    public float getTime {
        get { return (float) _PropertyDictionary["Time"]; }
    }

    /// <summary>
    /// Fires on the first call with time &gt;= the keyframe time: a keyframe at 2.5 fires at 2.5 or
    /// 3.0 but not at 2.4. With reset true it fires again on every later call.
    /// </summary>
    public void CheckTrigger(float time) {
        if (getTime <= time) {
			if (!IsTriggered) {
				OnTrigger();
			}
		}
    }

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        XmlNode node = base.GenerateXmlNode(document);
        node.Attributes.Append(GenerateTypeAttribute(document));
        node.Attributes.Append(GenerateTimeAttribute(document));
        return node;
    }

    #region XML Serializer methods

    private XmlAttribute GenerateTypeAttribute(XmlDocument document)
    {
        XmlAttribute typeAttribute = document.CreateAttribute("type");
        // The class name lowercased, so the attribute reads "keyframe".
        typeAttribute.InnerText = typeof(Keyframe).Name.ToLower();
        return typeAttribute;
    }

    private XmlAttribute GenerateTimeAttribute(XmlDocument document)
    {
        XmlAttribute timeAttribute = document.CreateAttribute("time");
        timeAttribute.InnerText = getTime.ToString();
        return timeAttribute;
    }

    #endregion
}
