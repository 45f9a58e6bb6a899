/*
 * Command that, when executed, asks the Module2DAdBanner on its own GameObject to open the ad URL
 * and then finishes at once. Init(XMLNode) requires a module tag, and Init(Command) copies that
 * module name from another instance.
 */
using UnityEngine;

/// <summary>
/// Implementation of <see cref="ICommand"/>
/// </summary>
public class CommandOpenAdURL : Command
{
    private string _moduleName;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandOpenAdURL"/> class.
    /// </summary>
    public CommandOpenAdURL()
    {
    }

    #region ICommand implementation

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        XMLPropertyManager pm = XMLPropertyManager.getInstance;

        // A node without a module tag is rejected with TagNotFoundException, whose message carries
        // the node's line number.
        if (pm.hasTag(commandNode, "module") == true)
        {
            this._moduleName = pm.GetString(commandNode, "module");
        }
        else
        {
            throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);

        CommandOpenAdURL theCommand = command as CommandOpenAdURL;
        this._moduleName = theCommand._moduleName;
    }

    protected override void OnExecute()
    {
        Module2DAdBanner module = gameObject.GetComponent<Module2DAdBanner>();
        module.OpenAdURL();
        // Because it finishes right after the call, the command never waits on the banner.
        FinishCommand();
    }
    #endregion
}
