/*
 * Sets the volume of playable media to a fraction, either stored on the command or read from a
 * variable when the command runs. Setup can come from a scene/name/module triple, from another
 * command, or from an XML node. Each of these paths fills the dictionary-backed properties that
 * OnExecute later reads. XML volumes and variable values are percentages that get divided by 100,
 * so 50 becomes 0.5. After the matching media are updated, FinishCommand is called with the
 * command name.
 */
using System;
using System.Globalization;

public class CommandSetVolume : Command
{
    /// <summary>
    /// Module component on the same game object; fetched again in SetupCommand, in the copying Init
    /// and in InitializeModule.
    /// </summary>
    private Module _module;
    
    public CommandSetVolume()
    {
        
    }
    
    #region XML Properties
    
    /// <summary>
    /// Chooses whether OnExecute reads the volume from VariableDatabase (true) or uses _newVolume.
    /// Like the other properties in this region, it is stored under a string key in
    /// _PropertyDictionary, and the setter adds that key on first assignment and overwrites it
    /// afterwards.
    /// </summary>
    private bool _isVariable
    {
        get { return (bool)_PropertyDictionary["isVariable"]; }
        set
        {
            if (_PropertyDictionary.ContainsKey("isVariable"))
            {
                _PropertyDictionary["isVariable"] = value;
            }
            else
            {
                _PropertyDictionary.Add("isVariable", value);
            }
        }
    }
    
    /// <summary>
    /// Name of the VariableDatabase entry that holds the volume as a percentage; only read when
    /// _isVariable is true.
    /// </summary>
    private string _variableName
    {
        get { return (string)_PropertyDictionary["variableName"]; }
        set
        {
            if (_PropertyDictionary.ContainsKey("variableName"))
            {
                _PropertyDictionary["variableName"] = value;
            }
            else
            {
                _PropertyDictionary.Add("variableName", value);
            }
        }
    }

    protected string _moduleName
    {
        get { return (string)_PropertyDictionary["module"]; }
        set
        {
            if (_PropertyDictionary.ContainsKey("module"))
            {
                _PropertyDictionary["module"] = value;
            }
            else
            {
                _PropertyDictionary.Add("module", value);
            }
        }
    }

    /// <summary>
    /// Name of the one media to change; an empty string means every playable media found is
    /// changed.
    /// </summary>
    protected string _mediaObject
    {
        get { return (string)_PropertyDictionary["mediaObject"]; }
        set
        {
            if (_PropertyDictionary.ContainsKey("mediaObject"))
            {
                _PropertyDictionary["mediaObject"] = value;
            }
            else
            {
                _PropertyDictionary.Add("mediaObject", value);
            }
        }
    }

    /// <summary>
    /// Target volume as a fraction, i.e. the XML percentage already divided by 100.
    /// </summary>
    protected float _newVolume
    {
        get { return (float)_PropertyDictionary["newVolume"]; }
        set
        {
            if (_PropertyDictionary.ContainsKey("newVolume"))
            {
                _PropertyDictionary["newVolume"] = value;
            }
            else
            {
                _PropertyDictionary.Add("mediaObject", value);
            }
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Programmatic setup stores ModuleName and an empty media filter, so the command affects all
    /// media until a filter is set; SetupCommand then fetches the Module component.
    /// </summary>
    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene, commandName, moduleName);

        _moduleName = ModuleName;
        _mediaObject = String.Empty;
        _newVolume = _newVolume;

        SetupCommand();
    }
    
    
    /// <summary>
    /// isVariable, variableName and newVolume are copied only when the source holds them, so a key
    /// missing in the source stays missing here. The module name comes from this object's own
    /// Module component, not from the source.
    /// </summary>
    public override void Init(Command command)
    {
        base.Init(command);
        _module = this.GetComponent<Module>();
        _moduleName = _module.name;
        CommandSetVolume copyCommand = command as CommandSetVolume;
        if (copyCommand._PropertyDictionary.ContainsKey("isVariable"))
        {
            _isVariable = copyCommand._isVariable;
        }
        if (copyCommand._PropertyDictionary.ContainsKey("variableName"))
        {
            _variableName = copyCommand._variableName;
        }
        if (copyCommand._PropertyDictionary.ContainsKey("newVolume"))
        {
            _newVolume = copyCommand._newVolume;
        }
        _mediaObject = copyCommand._mediaObject;
    }

    /// <summary>
    /// Order of reading is module, then media object, then volume; the volume step throws
    /// CommandParsingException when neither &lt;volume&gt; nor &lt;variable&gt; is present.
    /// </summary>
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        
        InitializeModule(commandNode);
        InitializeMediaObject(commandNode);
        InitializeNewVolume(commandNode);
    }
    
    
    private void InitializeModule(XMLNode commandNode)
    {
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "module"))
        {
            _moduleName = XMLPropertyManager.getInstance.GetString(commandNode, "module");
        }
	
        // Fetched whether or not a <module> tag was present.
        _module = this.GetComponent<Module>();
    }

    private void InitializeMediaObject(XMLNode commandNode)
    {
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "mediaObject"))
        {
            _mediaObject = XMLPropertyManager.getInstance.GetString(commandNode, "mediaObject");
        }
        else
        {
            // Writes the key directly so it exists with an empty value, which OnExecute reads as
            // "all media".
            _PropertyDictionary["mediaObject"] = String.Empty;
        }
    }


    private void InitializeNewVolume(XMLNode commandNode)
    {
        // <variable> wins over <volume>: if both tags are given, only the variable is used and the
        // volume tag is never parsed.
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "variable"))
        {
            _isVariable = true;
            _variableName = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
            return;
        }

        if (XMLPropertyManager.getInstance.hasTag(commandNode, "volume"))
        {
            _isVariable = false;
            var possibleNewVolume = XMLPropertyManager.getInstance.GetString(commandNode, "volume");
            float newVolume = 0.0f;
            // Invariant culture means "75.5" parses with a dot on any machine; text such as "abc"
            // raises CommandParsingException with the node's line number.
            if(!float.TryParse(possibleNewVolume, NumberStyles.Float, CultureInfo.InvariantCulture, out newVolume))
            {
                throw new CommandParsingException("Value " + possibleNewVolume + " of 'volume' not in correct format in line " + commandNode.LineNumber);
            }

            _newVolume = newVolume;

            // Converts percent to fraction, e.g. "75" parses to 75f and is stored as 0.75.
            _newVolume /= 100;

            return;
        }

        throw new CommandParsingException("SetVolume command error: No <volume> or <variable> Tag found. Line: " + commandNode.LineNumber);
    }
    #endregion
    
    
    protected override void SetupCommand()
    {
        base.SetupCommand();

        _module = this.GetComponent<Module>();
    }
    
    
    //Command ausführen
    protected override void OnExecute()
    {
        // The variable is read on every execution, so a change to it between runs takes effect the
        // next time the command runs.
        float newVolume = 0.0f;
        if (_isVariable)
        {
            newVolume = VariableDatabase.getInstance.GetValue<float>(_variableName);
            newVolume /= 100; //da bekomm ich wert in prozent, muss das noch dividieren
        }
        else
        {
           newVolume = _newVolume;
        }
        
        // Components that do not implement IMediaPlayable are skipped below.
        MediaComponent[] videos = GetMediaFiles();
        foreach(MediaComponent video in videos)
        {
            IMediaPlayable vid = video as IMediaPlayable;
            if(vid == null)
            {
                continue;
            }

            if(!String.IsNullOrEmpty(_mediaObject))
            {
                // With a filter set, only media whose active source container has exactly this
                // MediaName are changed (ordinal, case-sensitive Equals).
                if (!video.ActiveMediaSourceConatainer.MediaName.Equals(_mediaObject))
                {
                    continue;
                }
            }

            vid.SetVolume(newVolume);      
        }
        

        // Called even when no media matched the filter.
        FinishCommand(this.CommandName);   
    }
}
