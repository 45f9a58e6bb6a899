/*
 * Passes a text taken from the first text element of the command XML to the object's scroll-text
 * module, then finishes immediately. The text stays empty when the element is missing.
 */
using UnityEngine;


public class CommandUIRequestText : Command
{
    private string _text = string.Empty;

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        XMLNode textNode = commandNode.GetNode("text>0");
        if (textNode != null)
        {
            _text = textNode.GetValue("_text");
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        _text = (command as CommandUIRequestText)._text;
    }
    
    protected override void OnExecute()
    {
        gameObject.GetComponent<Module2DScrollText>().RequestText(_text);
        FinishCommand();
    }
}
