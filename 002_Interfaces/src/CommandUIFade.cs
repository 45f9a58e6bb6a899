/*
 * Fades the alpha of a 2D module, and optionally the volume of a playable media component, with an
 * iTween value tween. The settings live in the inherited _PropertyDictionary. The private
 * properties wrap it, the Set methods edit it, and GenerateXmlNode writes it back out as a
 * "2D-fade" command element. Init(IScene, ...) fills in defaults for commands built in code,
 * Init(XMLNode) parses them from XML, and OnExecute runs the tween. Each tween step passes its
 * value to OnFading.
 */
using UnityEngine;
using System.Xml;

public class CommandUIFade : Command
{

    /// <summary>
    /// Each wrapper reads with a direct key lookup and an unboxing cast, so reading before the key
    /// is set throws KeyNotFoundException, and a value of another type throws InvalidCastException.
    /// The setters add the key or overwrite it.
    /// </summary>
    private iTween.EaseType _easeType
    {
        get
        {
            return (iTween.EaseType)_PropertyDictionary["easeType"];
        }
        set
        {
            if (_PropertyDictionary.ContainsKey("easeType"))
            {
                _PropertyDictionary["easeType"] = value;
            }
            else
            {
                _PropertyDictionary.Add("easeType", value);
            }
        }
    }
    private float _alphaStart
    {
        get
        {
            return (float)_PropertyDictionary["start"];
        }
        set
        {
            if (_PropertyDictionary.ContainsKey("start"))
            {
                _PropertyDictionary["start"] = value;
            }
            else
            {
                _PropertyDictionary.Add("start", value);
            }
        }
    }
    private float _alphaEnd
    {
        get
        {
            return (float)_PropertyDictionary["end"];
        }
        set
        {
            if (_PropertyDictionary.ContainsKey("end"))
            {
                _PropertyDictionary["end"] = value;
            }
            else
            {
                _PropertyDictionary.Add("end", value);
            }
        }
    }
    private bool _fadeAudio
    {
        get
        {
            return (bool)_PropertyDictionary["fadeAudio"];
        }
        set
        {
            if (_PropertyDictionary.ContainsKey("fadeAudio"))
            {
                _PropertyDictionary["fadeAudio"] = value;
            }
            else
            {
                _PropertyDictionary.Add("fadeAudio", value);
            }
        }
    }
    /// <summary>
    /// Set only when fadeAudio is true and the MediaComponent on this GameObject implements
    /// IMediaPlayable. While it is null, the fade changes alpha only.
    /// </summary>
    private IMediaPlayable _playableMedia;
    private Module2D _module;
    /// <summary>
    /// Defaults for a command created in code: fade from 0.5 to 1.0 over one second, linear,
    /// without audio, with the start applied. The duration goes through the indexer, which either
    /// adds the key or overwrites it.
    /// </summary>
    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene, commandName, moduleName);
        _PropertyDictionary.Add("module", ModuleName);
        _PropertyDictionary.Add("start", 0.5f);
        _PropertyDictionary.Add("end", 1.0f);
        _PropertyDictionary.Add("fadeAudio", false);
        _PropertyDictionary.Add("easeType", iTween.EaseType.linear);
        _PropertyDictionary["duration"] = 1.0f;

        //set default
        IsStartDefined = true;

        // SetupCommand copies the dictionary duration into Duration, so it has to run after the
        // defaults are in place.
        SetupCommand();
    }
    protected override void SetupCommand()
    {
        base.SetupCommand();
        this.Duration = (float)_PropertyDictionary["duration"];
        _module = GetComponent<Module2D>();
    }

    #region initialize
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        // InitializeModule and InitializeDuration use Add, which throws ArgumentException if the
        // key already exists. Each of them can therefore run only once per dictionary.
        InitializeModule(commandNode);
        InitializeDuration(commandNode);
        InitializeStart(commandNode);
        InitializeEnd(commandNode);
        InitializeFadeAudio(commandNode);
        InitializeEaseType(commandNode);
    }
    public override void Init(Command command)
    {
        base.Init(command);
        CommandUIFade cmd = command as CommandUIFade;
        _module = GetComponent<Module2D>();
        _easeType = cmd._easeType;
        _alphaStart = cmd._alphaStart;
        _alphaEnd = cmd._alphaEnd;
        _playableMedia = cmd._playableMedia;
        IsStartDefined = cmd.IsStartDefined;
    }
    private void InitializeModule(XMLNode node)
    {
        string module = XMLPropertyManager.getInstance.GetString(node, "module");
        _PropertyDictionary.Add("module", module);
        _module = GetComponent<Module2D>();
        if (_module == null)
        {
            Debug.LogWarning("This is no 2d-Module");
            return;
        }
    }
    private void InitializeDuration(XMLNode node)
    {
        float duration = XMLPropertyManager.getInstance.GetFloat(node, "duration");
        _PropertyDictionary.Add("duration", duration);
    }
    /// <summary>
    /// Without a start tag, the start is marked undefined, and OnExecute reads the module's current
    /// alpha instead of the 0 stored here.
    /// </summary>
    private void InitializeStart(XMLNode node)
    {
        if (XMLPropertyManager.getInstance.hasTag(node, "start"))
        {
            _alphaStart = XMLPropertyManager.getInstance.GetFloat(node, "start");
            IsStartDefined = true;
        }
        else
        {
            _alphaStart = 0.0f;
            IsStartDefined = false;
        }
    }
    private void InitializeEnd(XMLNode node)
    {
        if (XMLPropertyManager.getInstance.hasTag(node, "end"))
        {
            _alphaEnd = XMLPropertyManager.getInstance.GetFloat(node, "end");
        }
        else
        {
            // A missing end fades to full opacity, 1.0.
            _alphaEnd = 1.0f;
        }
    }
    private void InitializeFadeAudio(XMLNode node)
    {
        if (XMLPropertyManager.getInstance.hasTag(node, "fadeAudio"))
        {
            _fadeAudio = XMLPropertyManager.getInstance.GetBool(node, "fadeAudio");
            // The media component is looked up only here, during parsing, not on each execution.
            if (_fadeAudio)
            {
                var component = this.GetComponent<MediaComponent>();
                if (component != null && component is IMediaPlayable)
                {
                    _playableMedia = component as IMediaPlayable;
                }
            }
        }
        else
        {
            _fadeAudio = false;
        }

    }
    private void InitializeEaseType(XMLNode node)
    {
        if (XMLPropertyManager.getInstance.hasTag(node, "easeType"))
        {
            _easeType = XMLPropertyManager.getInstance.GetEaseType(node, "easeType");
        }
        else
        {
            _easeType = iTween.EaseType.linear;
        }
    }
    #endregion
    protected override void OnExecute()
    {
        _module = GetComponent<Module2D>();
        // A defined start sets alpha and volume to that value before tweening, so the fade begins
        // there even if the module currently shows another alpha.
        if (IsStartDefined)
        {
            _module.SetAlpha(_alphaStart);
            if (_playableMedia != null)
            {
                _playableMedia.SetVolume(_alphaStart);
            }
        }
        else
        {
            // Without a defined start, the fade begins at the current alpha; for example, 0.3 with
            // an end of 1.0 tweens from 0.3 to 1.0. This also overwrites the dictionary's start
            // entry, but serialization leaves out the start while IsStartDefined is false.
            _alphaStart = _module.GetAlpha();
        }
        iTween.ValueTo(gameObject, iTween.Hash("name", CommandName,
                                                "from", _alphaStart,
                                                "to", _alphaEnd,
                                                "time", Duration,
                                                "easetype", _easeType,
                                                "onupdate", "OnFading",
                                                "oncomplete", "OnCommandUIFadeEnd",
                                                "oncompletetarget", gameObject,
                                                "oncompleteparams", CommandName
                                                ));
    }

    /// <summary>
    /// iTween calls this with each interpolated value. The same number drives alpha and, when media
    /// is present, volume, so alpha 0.5 means volume 0.5.
    /// </summary>
    private void OnFading(float newfloat)
    {
        _module = GetComponent<Module2D>();
        _module.SetAlpha(newfloat);
        if (_playableMedia != null)
        {
            _playableMedia.SetVolume(newfloat);
        }
    }

    private void OnCommandUIFadeEnd(string commandName)
    {
        FinishCommand(commandName);
    }
    protected Module2D GetModule()
    {
        return _module;
    }

    protected void SetAlphaStart(float fValue)
    {
        _alphaStart = fValue;
        _PropertyDictionary["start"] = fValue;
    }

    protected void SetAlphaEnd(float fValue)
    {
        _alphaEnd = fValue;
        _PropertyDictionary["end"] = fValue;
    }

    protected void SetStartDefined(bool bDefined)
    {
        IsStartDefined = bDefined;
    }

    private void OnDisable()
    {
        iTween.StopByName(CommandName);
        enabled = false;
    }

    /// <summary>
    /// Reports the dictionary duration, which SetDuration keeps equal to Duration.
    /// </summary>
    public override float GetDuration()
    {
        return (float)_PropertyDictionary["duration"];
    }
    #region serialize
    /// <summary>
    /// Builds this command's element and stores it in _CmdXmlNode before the base call, then
    /// returns that same node.
    /// </summary>
    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        _CmdXmlNode = CreateCommandXMLNode(document);

        base.GenerateXmlNode(document);

        return _CmdXmlNode;
    }

    /// <summary>
    /// Writes the type and name attributes, then a child element for each dictionary key present.
    /// The start is written only when IsStartDefined is true, so a fade from the current alpha has
    /// no start element, and InitializeStart reads that back as undefined.
    /// </summary>
    private XmlNode CreateCommandXMLNode(XmlDocument document)
    {
        XmlNode cmdNode = document.CreateElement("Command");

        XmlAttribute attrType = document.CreateAttribute("type");
        attrType.InnerText = "2D-fade";
        cmdNode.Attributes.Append(attrType);

        XmlAttribute attrName = document.CreateAttribute("name");
        attrName.InnerText = CommandName;
        cmdNode.Attributes.Append(attrName);

        if (_PropertyDictionary.ContainsKey("module"))
        {
            string strModule = _PropertyDictionary["module"].ToString();
            XmlNode nodeModule = document.CreateElement("module");
            nodeModule.InnerText = strModule;
            cmdNode.AppendChild(nodeModule);
        }

        if (_PropertyDictionary.ContainsKey("duration"))
        {
            string strDuration = _PropertyDictionary["duration"].ToString();
            XmlNode nodeDuration = document.CreateElement("duration");
            nodeDuration.InnerText = "" + strDuration;
            cmdNode.AppendChild(nodeDuration);
        }

        if (_PropertyDictionary.ContainsKey("start") && IsStartDefined)
        {
            string strStart = _PropertyDictionary["start"].ToString();
            XmlNode nodeStart = document.CreateElement("start");
            nodeStart.InnerText = "" + strStart;
            cmdNode.AppendChild(nodeStart);
        }

        if (_PropertyDictionary.ContainsKey("end"))
        {
            string strEnd = _PropertyDictionary["end"].ToString();
            XmlNode nodeEnd = document.CreateElement("end");
            nodeEnd.InnerText = "" + strEnd;
            cmdNode.AppendChild(nodeEnd);
        }

        if (_PropertyDictionary.ContainsKey("fadeAudio"))
        {
            // bool.ToString gives "True" or "False".
            string strFadeAudio = ((bool)_PropertyDictionary["fadeAudio"]).ToString();
            XmlNode nodeFadeAudio = document.CreateElement("fadeAudio");
            nodeFadeAudio.InnerText = "" + strFadeAudio;
            cmdNode.AppendChild(nodeFadeAudio);
        }

        if (_PropertyDictionary.ContainsKey("easeType"))
        {
            iTween.EaseType easeType = (iTween.EaseType)_PropertyDictionary["easeType"];
            XmlNode nodeEaseType = document.CreateElement("easeType");
            // The enum is written by its name, for example linear.
            nodeEaseType.InnerText = "" + easeType;
            cmdNode.AppendChild(nodeEaseType);
        }

        return cmdNode;
    }
    #endregion

    #region updating
    /// <summary>
    /// Stores the name, then takes the first Module2D in the scene whose GameObject name matches.
    /// If none matches, _module keeps its previous value.
    /// </summary>
    public virtual void SetModule(string sModule)
    {
        _PropertyDictionary["module"] = sModule;
        Module2D[] modules = GameObject.FindObjectsOfType<Module2D>();
        foreach (Module2D module in modules)
        {
            if (module.name == sModule)
            {
                _module = module;
                return;
            }
        }
        return;
    }


    public virtual void SetDuration(float fDuration)
    {
        _PropertyDictionary["duration"] = fDuration;
        this.Duration = fDuration;
    }

    public virtual void SetStart(float fStart)
    {
        _PropertyDictionary["start"] = fStart;
        _alphaStart = fStart;
    }

    public void SetIsStartDefinded(bool b)
    {
        IsStartDefined = b;
    }

    public virtual void SetEnd(float fEnd)
    {
        _PropertyDictionary["end"] = fEnd;
        _alphaEnd = fEnd;
    }

    /// <summary>
    /// Only the flag changes here; _playableMedia keeps whatever Init assigned.
    /// </summary>
    public virtual void SetFadeAudio(bool b)
    {
        _PropertyDictionary["fadeAudio"] = b;
    }

    public virtual void SetEaseType(iTween.EaseType ease)
    {
        _PropertyDictionary["easeType"] = ease;
        _easeType = ease;
    }
    #endregion
}
