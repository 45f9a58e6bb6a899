/*
 * Command that asks the Module2DAdBanner on its own GameObject to request a banner ad. It passes
 * an optional display time, read from XML or copied from another instance.
 */
using System;
using UnityEngine;

/// <summary>
/// Implementation of <see cref="ICommand"/>
/// </summary>
public class CommandRequestBannerAd : Command
{
    private string _moduleName;
    /// <summary>
    /// Stays -1 when there is no displaytime tag, and is passed on to RequestBannerAd unchanged.
    /// </summary>
    private float _displayTime = -1.0f;
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandRequestBannerAd"/> class.
    /// </summary>
    public CommandRequestBannerAd()
    {
    }

    #region ICommand implementation

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        XMLPropertyManager pm = XMLPropertyManager.getInstance;

        if (pm.hasTag(commandNode, "module") == true)
        {
            this._moduleName = pm.GetString(commandNode, "module");
        }
        else
        {
            throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
        }
        if (pm.hasTag(commandNode, "displaytime") == true)
        {
            string s = pm.GetString(commandNode, "displaytime");
            // Parsed as a whole number before being converted to float: "5" becomes 5.0f, while
            // "2.5" makes Convert.ToInt32 throw FormatException.
            _displayTime = (float) System.Convert.ToInt32(s);
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);

        CommandRequestBannerAd theCommand = command as CommandRequestBannerAd;
        this._moduleName = theCommand._moduleName;
        this._displayTime = theCommand._displayTime;
    }

    protected override void OnExecute()
    {
        Module2DAdBanner module = gameObject.GetComponent<Module2DAdBanner>();
        // FinishCommand is not called here, so completion is left to whatever else ends the
        // command.
        module.RequestBannerAd(_displayTime);
    }
    #endregion
}
