/*
 * Changes the style of the 2D module on this GameObject. The style is either a literal name or the
 * name of a variable whose string value is looked up each time the command executes.
 */
using UnityEngine;

public class CommandUIChangeStyle : Command
{
    private string m_valueString;
    private bool m_bIsVar;
    protected string style;

    #region initialize
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        if (XMLPropertyManager.getInstance.hasTag(commandNode, "style"))
        {
            m_valueString = XMLPropertyManager.getInstance.GetString(commandNode, "style");
            XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(commandNode, "style");

            // isvariable defaults to false, so without the attribute the text is the style itself
            // and is fixed at parse time.
            if (attributes.HasAttribute("isvariable"))
            {
                m_bIsVar = attributes.GetBool("isvariable");
            }

            if (!m_bIsVar)
            {
                style = m_valueString;
            }
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        CommandUIChangeStyle cmd = command as CommandUIChangeStyle;
        m_bIsVar = cmd.m_bIsVar;
        m_valueString = cmd.m_valueString;
        style = cmd.style;
    }
    #endregion

    protected override void OnExecute()
    {
        if (m_bIsVar)
        {
            // The lookup happens at run time, so the style follows the variable's latest value.
            style = VariableDatabase.getInstance.GetValue<string>(m_valueString);
        }

        // A missing style or variable value skips the style change, and the command still
        // finishes.
        if (style == null)
        {
            FinishCommand();
            return;
        }

        gameObject.GetComponent<Module2D>().ChangeStyle(style);
        FinishCommand();
    }
}
