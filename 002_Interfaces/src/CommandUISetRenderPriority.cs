/*
 * Applies an integer render priority, read from the XML, to the object's Module2D and finishes at
 * once. The value must convert to an int at parse time. Executing on an object without a Module2D
 * throws instead of finishing.
 */
using UnityEngine;

public class CommandUISetRenderPriority : Command
{
    private int m_nRenderPriority;

    protected override void OnExecute()
    {
        Module2D m2d = transform.GetComponent<Module2D>();
        if (m2d != null)
        {
            m2d.SetRenderPriority(m_nRenderPriority);
        }
        else
        {
            throw new CommandParsingException("Command SetRenderPriority only supports 2D-Modules.");
        }
        FinishCommand();
        enabled = false;
    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        // A value that does not convert is rethrown with the raw text and the XML line number.
        try
        {
            m_nRenderPriority = XMLPropertyManager.getInstance.GetInt(commandNode, "renderpriority");
        }
        catch (System.InvalidCastException ExceptionObject)
        {
            string RealValue = XMLPropertyManager.getInstance.GetString(commandNode, "renderpriority");
            throw new System.InvalidCastException("Couldn't convert " + RealValue +
                " to int. Line: " + commandNode.LineNumber + " . Info: " + ExceptionObject.Message);
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        m_nRenderPriority = (command as CommandUISetRenderPriority).m_nRenderPriority;
    }
}
