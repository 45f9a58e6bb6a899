/*
 * Sequence trigger that watches for one command name and fires when CheckTrigger receives an equal
 * string while not yet triggered. It writes itself out as an XML node with type and command
 * attributes.
 */
using System.Xml;

public class CommandEnd : SequenceTrigger {
	
	public CommandEnd(Command triggerCommand, string command, bool reset = false) : base(triggerCommand, reset){
		// A leading {= marker is stripped before storing, e.g. "{=jump" is watched as "jump", and
		// the stripped form is also what GenerateXmlNode writes.
		bool localCommand = command.StartsWith("{=");
		if(localCommand){
			command = command.Substring(2);
		}
		_PropertyDictionary.Add("WatchingCommand", command);
	}

    public string WatchingCommand
    {
        get { return (string)_PropertyDictionary["WatchingCommand"]; }
    }
	
	public void CheckTrigger(string command)
    {
        // Comparison is exact and case-sensitive.
        if (WatchingCommand == command && !IsTriggered) 
		{
            OnTrigger();
        }
	}
	
	public string GetCommandProperty(){
		return WatchingCommand;
	}

    /// <summary>
    /// The base node is built first, and the two attributes are appended to it.
    /// </summary>
    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        XmlNode node = base.GenerateXmlNode(document);
        node.Attributes.Append(GenerateTypeAttribute(document));
        node.Attributes.Append(GenerateCommandAttribute(document));
        return node;
    }

    private XmlAttribute GenerateTypeAttribute(XmlDocument document)
    {
        XmlAttribute typeAttribute = document.CreateAttribute("type");
        typeAttribute.InnerText = "commandEnd";
        return typeAttribute;
    }

    private XmlAttribute GenerateCommandAttribute(XmlDocument document)
    {
        XmlAttribute commandAttribute = document.CreateAttribute("command");
        commandAttribute.InnerText = WatchingCommand;
        return commandAttribute;
    }
}
