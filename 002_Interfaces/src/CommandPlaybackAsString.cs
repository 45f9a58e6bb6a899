/*
 * Command that writes the current playback rate of matching movie components into a named
 * VariableDatabase variable as text, then finishes immediately. The variable name and the optional
 * media name come from the scene-based Init (both empty), from XML tags, or from another instance.
 * Both are kept in the base property dictionary.
 */
using UnityEngine;

public class CommandPlaybackAsString : Command
{
    #region Constructors
    
    public CommandPlaybackAsString()
    {
    }
    #endregion

    #region Private Properties
    public string VariableName
    {
        get
        {
            return (string)_PropertyDictionary["variable"];
        }
        set
        {
            _PropertyDictionary["variable"] = value;
        }
    }

    public string MediaObject
    {
        get
        {
            return (string)_PropertyDictionary["mediaObject"];
        }
        set
        {
            _PropertyDictionary["mediaObject"] = value;
        }
    }
    #endregion

    #region IConfigurableCommand methods

    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene, commandName, moduleName);

        _PropertyDictionary.Add("module", ModuleName);
        // The "variable" key starts empty until a name is assigned.
        _PropertyDictionary.Add("variable", string.Empty);
        _PropertyDictionary.Add("mediaObject", string.Empty);

        ReferingScene = scene;

        SetupCommand();
    }
    public override void Init(XMLNode node)
    {
        base.Init(node);
        InitializeVariableName(node);
        InitializeMediaObject(node);
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    override public void Init(Command command)
    {
        base.Init(command);

        CommandPlaybackAsString theCommand = command as CommandPlaybackAsString;

        VariableName = theCommand.VariableName;
        MediaObject = theCommand.MediaObject;
    }

    private void InitializeMediaObject(XMLNode node)
    {
        MediaObject = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject"))
        {
            MediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject"); ;
        }
    }

    private void InitializeVariableName(XMLNode node)
    {
        VariableName = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "variable"))
        {
            VariableName = XMLPropertyManager.getInstance.GetString(node, "variable"); ;
        }
    }

    #endregion

    #region Overrided Methods of ICommand
    protected override void OnExecute()
    {
        MediaComponent[] medias = GetComponentsInChildren<MediaComponent>();

        foreach (MediaComponent mediaComponent in medias)
        {
            // Only MediaMovie components count; other media types are skipped even when their name
            // matches.
            MediaMovie movie = mediaComponent as MediaMovie;
            if (movie != null)
            {
                // An empty MediaObject matches every movie. When several match, each writes the
                // same variable in turn, so the last one returned by GetComponentsInChildren wins.
                if (MediaObject == string.Empty
                    || mediaComponent.MediaName == MediaObject)
                {
                    float playbackRate = movie.GetCurrentPlaybackRate();
                    string s = playbackRate.ToString();
                    // Special case for nicer renderings
                    if (playbackRate < 1.0f)
                    {
                        // Exact float comparisons work here because 0.5, 0.25 and 0.125 are exact
                        // binary fractions. For example, 0.5 gives "1/2 x", 2 gives "2x", and 0.75
                        // keeps its ToString text, giving "0.75x" under a culture that uses a dot.
                        if (playbackRate == 0.5f)
                            s = "1/2 ";
                        else if (playbackRate == 0.25f)
                            s = "1/4 ";
                        else if (playbackRate == 0.125f)
                            s = "1/8 ";
                    }
                    // The suffix is appended for every rate, including the fraction forms, which
                    // already end in a space.
                    s += "x";
                    VariableDatabase.getInstance.SetValue(VariableName, s);
                }
            }
        }

        // The command finishes and disables itself even when no movie matched; in that case the
        // variable is left unchanged.
        FinishCommand();

        enabled = false;
    }
    #endregion
}
