/*
 * Command that starts matching media components, optionally setting loop and volume, and stays
 * open until they stop playing. OnExecute starts one CheckMediaEnd coroutine per started
 * component, and each coroutine calls FinishCommand when its media stops; if nothing matches, the
 * command finishes at once. Settings live in the base property dictionary. They are seeded by the
 * scene-based Init, filled from XML by the Initialize helpers, or copied from another instance,
 * and GenerateXmlNode writes them back out. GetDuration reports the length of the first matching
 * media.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

public class CommandPlayMedia : Command
{
    #region Constructors
    
    public CommandPlayMedia()
    {
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Applied after Play. A negative value leaves the player's own volume untouched.
    /// </summary>
    public float _volume
    {
        get
        {
            return (float)_PropertyDictionary["volume"];
        }
        set
        {
            _PropertyDictionary["volume"] = value;
        }
    }

    public string _mediaObject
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

    public bool _loop
    {
        get
        {
            return (bool)_PropertyDictionary["loop"];
        }
        set
        {
            _PropertyDictionary["loop"] = value;
        }
    }
    #endregion

    #region IConfigurableCommand methods

    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene, commandName, moduleName);

        _PropertyDictionary.Add("module", ModuleName);
        // The scene-based path defaults to full volume 1.0, while the XML path defaults to -1 when
        // no volume tag is present. The two paths therefore behave differently when no volume is
        // given.
        _PropertyDictionary.Add("volume", 1.0f);
        _PropertyDictionary.Add("mediaObject", string.Empty);
        _PropertyDictionary.Add("loop", false);

        ReferingScene = scene;

        SetupCommand();
    }
    public override void Init(XMLNode node)
    {
        base.Init(node);
        InitializeModule(node);
        InitializeVolume(node);
        InitializeLoop(node);
        InitializeMediaObject(node);
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    override public void Init(Command command)
    {
        base.Init(command);

        CommandPlayMedia theCommand = command as CommandPlayMedia;

        this._volume = theCommand._volume;
        this._mediaObject = theCommand._mediaObject;
        this._loop = theCommand._loop;
    }

	protected override void SetupCommand()
	{
        base.SetupCommand();
	}

    private void InitializeModule(XMLNode node)
    {
        
    }

    private void InitializeVolume(XMLNode node)
    {
        // OnExecute only calls SetVolume when volume >= 0, so -1 here means SetVolume is never
        // called for a node without a volume tag.
        _volume = -1.0f;
        if (XMLPropertyManager.getInstance.hasTag(node, "volume"))
        {
            _volume = XMLPropertyManager.getInstance.GetFloat(node, "volume");
        }
    }

    private void InitializeLoop(XMLNode node)
    {
        _loop = false;
        if (XMLPropertyManager.getInstance.hasTag(node, "loop"))
        {
            _loop = XMLPropertyManager.getInstance.GetBool(node, "loop");
        }
    }

    private void InitializeMediaObject(XMLNode node)
    {
        _mediaObject = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject")) {
            _mediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject");;
        }
    }

    #endregion

    #region Overrided Methods of ICommand
    protected override void OnExecute()
    {
        MediaComponent[] medias = GetMediaFiles();
        bool watcherStarted = false;

        foreach (MediaComponent mediaComponent in medias)
        {
            IMediaPlayable playable = mediaComponent as IMediaPlayable;
            if (playable != null)
            {
                // An empty name matches every IMediaPlayable component from GetMediaFiles;
                // otherwise MediaName must match exactly.
                if (_mediaObject == string.Empty
                    || mediaComponent.MediaName == _mediaObject)
                {
                    playable.SetLoop(_loop);
                    playable.Play();

                    if (_volume >= 0.0f)
                    {
                        playable.SetVolume(_volume);
                    }

                    // One watcher is started per component, so with two matches FinishCommand is
                    // reached once for each, as its media stops.
                    StartCoroutine(CheckMediaEnd(playable));
                    watcherStarted = true;
                }
            }
        }

        // wait for end of media
        enabled = false;
        // With no watcher started, nothing would ever call FinishCommand, so the command completes
        // immediately.
        if (!watcherStarted)
        {
            FinishCommand();
        }
    }

    private IEnumerator CheckMediaEnd(IMediaPlayable playable)
    {
        // Polled once per frame. The condition is tested before the first yield, so media that
        // already reports not playing finishes the command inside StartCoroutine itself.
        while (playable.IsPlaying())
        {
            yield return null;
        }

        //end if media is not playing anymore
        FinishCommand();
    }

    /// <summary>
    /// Searches child components with GetComponentsInChildren and returns the duration of the first
    /// playable match in that order, or 0 when nothing matches.
    /// </summary>
    public override float GetDuration()
    {
        MediaComponent[] medias = GetComponentsInChildren<MediaComponent>();

        // use the first playable MediaComponent that matches the media object
        foreach (MediaComponent mediaComponent in medias)
        {
            IMediaPlayable playable = mediaComponent as IMediaPlayable;
            if (playable != null)
            {
                if (_mediaObject == string.Empty
                    || mediaComponent.MediaName == _mediaObject)
                {
                    return playable.GetDuration();
                }
            }
        }
        return 0;
    }
    #endregion

    #region Xml generation

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        // _CmdXmlNode is assigned before base.GenerateXmlNode runs, and whatever it holds after
        // that call is returned.
        _CmdXmlNode = CreateCommandXmlNode(document);
        base.GenerateXmlNode(document);

        return _CmdXmlNode;
    }

    private XmlNode CreateCommandXmlNode(XmlDocument document)
    {
        XmlNode xmlNode = document.CreateElement("Command");

        XmlAttribute attribute = document.CreateAttribute("type");
        attribute.InnerText = "PlayMedia";
        xmlNode.Attributes.Append(attribute);

        XmlAttribute nameAttribute = document.CreateAttribute("name");
        nameAttribute.InnerText = CommandName;
        xmlNode.Attributes.Append(nameAttribute);

        xmlNode.AppendChild(CreateModuleXmlNode(document));

        // mediaObject is written only when it is non-empty, while loop and volume are written
        // whenever their keys exist. For example, loop false and volume -1 give
        // <loop>False</loop><volume>-1</volume>, since bool.ToString yields "True" or "False".
        if (_PropertyDictionary.ContainsKey("mediaObject")
            && string.IsNullOrEmpty((string)_PropertyDictionary["mediaObject"]) == false)
        {
            xmlNode.AppendChild(CreateMediaObjectXmlNode(document));
        }
        if (_PropertyDictionary.ContainsKey("loop"))
        {
            xmlNode.AppendChild(CreateLoopXmlNode(document));
        }

        if (_PropertyDictionary.ContainsKey("volume"))
        {
            xmlNode.AppendChild(CreateVolumeXmlNode(document));
        }

        return xmlNode;
    }

    private XmlNode CreateModuleXmlNode(XmlDocument document)
    {
        XmlNode moduleNode = document.CreateElement("module");
        moduleNode.InnerText = ModuleName;

        return moduleNode;
    }

    private XmlNode CreateMediaObjectXmlNode(XmlDocument document)
    {
        string media = (string)_PropertyDictionary["mediaObject"];

        XmlNode mediaNode = document.CreateElement("mediaObject");
        mediaNode.InnerText = media;

        return mediaNode;
    }

    private XmlNode CreateLoopXmlNode(XmlDocument document)
    {
        bool loop = (bool)_PropertyDictionary["loop"];
        XmlNode loopNode = document.CreateElement("loop");
        loopNode.InnerText = loop.ToString();

        return loopNode;
    }

    private XmlNode CreateVolumeXmlNode(XmlDocument document)
    {
        float volume = (float)_PropertyDictionary["volume"];

        XmlNode volumeNode = document.CreateElement("volume");
        volumeNode.InnerText = volume.ToString();

        return volumeNode;
    }
    #endregion
}
