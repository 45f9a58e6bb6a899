using UnityEngine;

/// <summary>
/// A command to change the playback rate on a media component.
/// </summary>
public class CommandChangePlaybackRate : Command
{
    #region Properties
    public string MediaObject
    {
        get { return  (string)_PropertyDictionary["mediaObject"]; }
        set { _PropertyDictionary["mediaObject"] = value; }
    }

    public float Factor
    {
        get { return (float)_PropertyDictionary["factor"]; }
        set { _PropertyDictionary["factor"] = value; }
    }
    
    public float Value
    {
        get { return (float)_PropertyDictionary["value"]; }
        set { _PropertyDictionary["value"] = value; }
    }

    #endregion


    private bool _bHasFactor;

    public CommandChangePlaybackRate(): base()
	{		
	}

    public override void Init(IScene scene, string commandName, string moduleName)
    {
        // Do the base class scene.
        base.Init(scene, commandName, moduleName);

        // Dictionary.Add throws if these keys already exist, so this overload must run only once
        // per instance.
        _PropertyDictionary.Add("module", ModuleName);
        _PropertyDictionary.Add("factor", (float)1);
        _PropertyDictionary.Add("value", (float)1);
        _PropertyDictionary.Add("mediaObject", string.Empty);

        // Set the command specific properties.
        ReferingScene = scene;

        // Set this commands designation.
        SetupCommand();
    }

    public override void Init(XMLNode node)
    {
        // Do the base class scene.
        base.Init(node);

        // A factor tag takes precedence; "value" is read only when no factor is given, so the two
        // are never both applied.
        if (!InitializeFactor(node))
            InitializeValue(node);
        InitializeMediaObject(node);
    }

    public override void Init(Command command)
    {
        // Do the base class scene.
        base.Init(command);

        // Value and _bHasFactor are copied too, so a clone applies the same rate as the original.
        Factor = (command as CommandChangePlaybackRate).Factor;
        MediaObject = (command as CommandChangePlaybackRate).MediaObject;
        Value = (command as CommandChangePlaybackRate).Value;
        _bHasFactor = (command as CommandChangePlaybackRate)._bHasFactor;
    }


	protected override void SetupCommand()
	{
        base.SetupCommand();
	}

    bool InitializeFactor(XMLNode node)
    {
        // Resets to 1 so a missing tag leaves a neutral multiplier, e.g. rate 2 times factor 1
        // stays 2.
        Factor = 1.0f;
        if (XMLPropertyManager.getInstance.hasTag(node, "factor"))
        {
            Factor = XMLPropertyManager.getInstance.GetFloat(node, "factor");
            _bHasFactor = true;
        }


        return _bHasFactor;    // Return if it has a factor or no
    }

    void InitializeValue(XMLNode node)
    {
        Value = 1.0f;
        if (XMLPropertyManager.getInstance.hasTag(node, "value"))
        {
            Value = XMLPropertyManager.getInstance.GetFloat(node, "value");
        }
    }

    void InitializeMediaObject(XMLNode node)
    {
        // An empty media name means every movie in the module is affected.
        MediaObject = string.Empty;

        if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject"))
        {
            MediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject");
        }
    }

    /// <summary>
    /// Applies the playback rate to the matching movies
    /// </summary>
    protected override void OnExecute()
    {
        // Searches this GameObject and its children, so only media under this module are changed.
        MediaComponent[] components = GetComponentsInChildren<MediaComponent>();
        foreach (var component in components)
        {
            // First, verify that the component is a movie.
            var aMovie = component as MediaMovie;
            if (aMovie != null)
            {
                // Validate the media object by name.
                if ((MediaObject == string.Empty) || component.MediaName == MediaObject)
                {
                    // Next, area we adding the factor to the component, or setting it directly?
                    if(_bHasFactor)
                        aMovie.ChangePlaybackRate(Factor);   // Add the multiplier to the movie.
                    else
                        aMovie.SetPlaybackRate(Value);  // Set the factor directly
                }
            }

        }

        // Finish and disable this command.
        FinishCommand();
        // Disabling stops further Unity callbacks on this command once it has finished.
        enabled = false;

    }

    /// <summary>
    /// Overridden to get the duration of the media object, as the ScheduleEntry uses it to establish
    /// timings for the overall schedule entry.
    /// </summary>
    public override float GetDuration()
    {
        // Loop through all media comps in this module and try to get the duration of our media object for which we are changing
        // the playback rate.

        MediaComponent[] components = GetComponentsInChildren<MediaComponent>();
        // Returns the first matching playable's duration; with an empty media name that is simply
        // the first playable found.
        foreach (var component in components)
        {
            // Get the playable for which to adjust the playback rate for.
            var playable = component as IMediaPlayable;
            if (playable != null)
            {
                // Validate the media object by name.
                if (MediaObject == string.Empty || component.MediaName == MediaObject)
                {
                    return playable.GetDuration();
                }
            }

        }

        // Zero when no playable matches, which gives this command no length in the schedule.
        return 0.0f;
    }



    public override System.Xml.XmlNode GenerateXmlNode(System.Xml.XmlDocument document)
    {
        // Grab our generated node, which we want to append child elements to.
        _CmdXmlNode = CreateCommandXmlNode(document);

        // The node must exist before the base call so the base can append to it.
        base.GenerateXmlNode(document);  // After the fact, lets see if the base command can append anything else to our command node.

        return _CmdXmlNode;
    }


    /// <summary>
    /// Creates the command XML node that will eventually be appended to schedule entry or command node.
    /// </summary>
    /// <param name="document">The parent document this command node will eventually be appeneded to.</param>
    /// <returns>A command to be appended to a parent node.</returns>
    System.Xml.XmlNode CreateCommandXmlNode(System.Xml.XmlDocument document)
    {
        // Create a nother node that itself will contain all the children nodes specific to the ChangePlaybackRate command.
        var cmdNode = document.CreateElement("Command");

        // Create our type and name node for the 'Command'.
        var typeAtt = document.CreateAttribute("type");
        typeAtt.InnerText = "ChangePlaybackRate";
        cmdNode.Attributes.Append(typeAtt);

        // Next, append the name of the command.
        var nameAtt = document.CreateAttribute("name");
        nameAtt.InnerText = CommandName;
        cmdNode.Attributes.Append(nameAtt);

        // Now lets append the children of the 'Command' node.
        // We only care about 3 children items (the module, media object (if applicable) and the factor or value)
        cmdNode.AppendChild(CreateModuleXmlNode(document));

        // mediaObject is written only when non-empty, since empty already means "all movies" on
        // reload.
        if (_PropertyDictionary.ContainsKey("mediaObject") &&  !string.IsNullOrEmpty((string)_PropertyDictionary["mediaObject"]))
            cmdNode.AppendChild(CreateMediaObjectXmlNode(document));
        // A command that sets the rate directly writes its value, so it reloads as a value and not
        // as a factor of that number.
        if (_bHasFactor)
            cmdNode.AppendChild(CreateFactorXmlNode(document));
        else
            cmdNode.AppendChild(CreateValueXmlNode(document));


        return cmdNode;
    }

    /// <summary>
    /// Creates a child module node.
    /// </summary>
    /// <param name="document">The document required to create the node.</param>
    System.Xml.XmlNode CreateModuleXmlNode(System.Xml.XmlDocument document)
    {
        var moduleNode = document.CreateElement("module");
        moduleNode.InnerText = ModuleName;
        
        return moduleNode;
    }

    /// <summary>
    /// Creates the media object child node.
    /// </summary>
    System.Xml.XmlNode CreateMediaObjectXmlNode(System.Xml.XmlDocument document)
    {
        string mediaName = (string)_PropertyDictionary["mediaObject"];
        var mediaNode = document.CreateElement("mediaObject");
        mediaNode.InnerText = mediaName;

        return mediaNode;
    }

    /// <summary>
    /// Creates the factor child node.
    /// </summary>
    System.Xml.XmlNode CreateFactorXmlNode(System.Xml.XmlDocument document)
    {
        var factor = (float)_PropertyDictionary["factor"];
        var factorNode = document.CreateElement("factor");
        // Uses the current culture, so a value like 1.5 may be written as "1,5" on some locales.
        factorNode.InnerText = factor.ToString();

        return factorNode;
    }

    /// <summary>
    /// Creates the value child node.
    /// </summary>
    System.Xml.XmlNode CreateValueXmlNode(System.Xml.XmlDocument document)
    {
        var valueNode = document.CreateElement("value");
        valueNode.InnerText = Value.ToString();

        return valueNode;
    }
}
