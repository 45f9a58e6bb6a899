/*
 * Sets the interaction phase of the object's Module2DInteraction from an optional enabled flag,
 * then finishes and disables itself. A missing flag means enabled. A value that cannot be read as
 * a bool raises an InvalidCastException naming the raw value and the XML line.
 */
using UnityEngine;

public class CommandUISetControlPhase : Command
{
    private bool m_IsEnabled;

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        if (XMLPropertyManager.getInstance.hasTag(commandNode,"enabled"))
        {
            try
            {
                m_IsEnabled = XMLPropertyManager.getInstance.GetBool(commandNode,"enabled");
            }
            catch (System.InvalidCastException ExceptionObject)
            {
                string RealValue = XMLPropertyManager.getInstance.GetString(commandNode,"enabled");
                throw new System.InvalidCastException("Value " + RealValue +
                    " couldn't be converted to bool. Line: " + commandNode.LineNumber + " . Info: " + ExceptionObject.Message);
            }
        }
        else
        {
            m_IsEnabled = true;
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        m_IsEnabled = (command as CommandUISetControlPhase).m_IsEnabled;
    }

    protected override void OnExecute()
    {
        gameObject.GetComponent<Module2DInteraction>().SetPhase(m_IsEnabled);
        FinishCommand();
        enabled = false;
    }
}
