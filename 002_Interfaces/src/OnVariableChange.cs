/*
 * Fires its command when a watched VariableDatabase variable takes a value different from the last
 * one seen. The constructor seeds that last value from an explicit initial value or from the
 * database, CheckTrigger compares each change report against it, and GenerateXmlNode writes the
 * type and the variable name.
 */
using System.Xml;
public class OnVariableChange : SequenceTrigger {


    private string _variableName;

    /// <summary>
    /// Last value seen; null means there is no baseline, so the next reported change fires whatever
    /// its value.
    /// </summary>
    private object _value;

    public OnVariableChange(Command triggerCommand, string variableName, bool reset, object initialValue = null) 
        : base(triggerCommand, reset) {

            _variableName = variableName;

            // Setze, falls angegeben, den (Initial)Wert als aktuellen Wert
            if (initialValue == null)
            {
                // Falls aus irgendeinem Grund die Variable bereits gesetzt ist, muss diese eingelesen werden. (z.B. mehrfache Erstellung des CM)
                if (VariableDatabase.getInstance.Exists(variableName))
                {
                    var value = VariableDatabase.getInstance.GetValue<object>(variableName);
                    _value = value;
                }
            }
            else
            {
                _value = initialValue;
            }
    }

    /// <summary>
    /// Fires only when the name matches, the trigger is not already triggered and the variable
    /// exists in VariableDatabase. With a last value of 5, a report of 5 returns early, while a
    /// report of 6 fires and stores 6.
    /// </summary>
    public void CheckTrigger(string variableName, object value)
    {
        if (_variableName.Equals(variableName))
        {
            // Prüfe, ob die Variable bereits registriert ist
            if (!IsTriggered && VariableDatabase.getInstance.Exists(variableName))
            {
                // prüfe, ob sich der Wert geändert hat.
                if (_value == null)
                {
                    // do nothing, continue.
                }
                else if (_value.Equals(value))
                {
                    return;
                }
                OnTrigger();
                // The baseline moves only when the trigger fired; an unchanged report has already
                // returned above.
                _value = value;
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
        typeAttribute.InnerText = "onVariableChange";
        return typeAttribute;
    }

    private XmlAttribute GenerateValueAttribute(XmlDocument document)
    {
        // Writes the watched variable name, not its value, under "variablename".
        XmlAttribute variableNameAttribute = document.CreateAttribute("variablename");
        variableNameAttribute.InnerText = _variableName;
        return variableNameAttribute;
    }

    #endregion
}
