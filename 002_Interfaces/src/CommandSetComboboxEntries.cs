/*
 * Command that fills the Module2DCombobox on its own GameObject with entries from a source named
 * in XML, then finishes. Init(XMLNode) requires both a module tag and an entrylistsource tag, and
 * Init(Command) copies them. OnExecute maps the source name to a list of profile names, device
 * names or supported resolution strings.
 */
using UnityEngine;

/// <summary>
/// Implementation of <see cref="ICommand"/>
/// </summary>
public class CommandSetComboboxEntries : Command
{
    private string _moduleName;
    private string _entrylistsource;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandSetComboboxEntries"/> class.
    /// </summary>
    public CommandSetComboboxEntries()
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

        // A missing entrylistsource is rejected the same way as a missing module, with the node's
        // line number in the message.
        if (pm.hasTag(commandNode, "entrylistsource") == true)
        {
            this._entrylistsource = pm.GetString(commandNode, "entrylistsource");
        }
        else
        {
            throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);

        CommandSetComboboxEntries theCommand = command as CommandSetComboboxEntries;
        this._moduleName = theCommand._moduleName;
        this._entrylistsource = theCommand._entrylistsource;
    }

    protected override void OnExecute()
    {
        Module2DCombobox module = gameObject.GetComponent<Module2DCombobox>();

        // Matching is exact and case-sensitive. Any other source value leaves the combobox entries
        // as they were, but the command still finishes.
        switch (_entrylistsource)
        {
            case "ZenlaraProfiles":
                System.Collections.Generic.List<string> profiles = ZenlaraBackend.getInstance.User.GetProfileNames();
                module.SetEntries(profiles);
                break;
            case "ZenlaraDevices":
                System.Collections.Generic.List<string> devices = ZenlaraBackend.getInstance.Devices.GetDeviceNames();
                module.SetEntries(devices);
                break;
            case "SupportedResolutions":
                System.Collections.Generic.List<string> resolutions = ResolutionManager.GetInstance().GetResolutionStrings();
                // List.Reverse reorders the returned list in place, so the combobox shows the
                // resolutions in the opposite order to GetResolutionStrings.
                resolutions.Reverse();
                module.SetEntries(resolutions);
                break;
            default:
                break;
        }
        FinishCommand();
    }
    #endregion
}
