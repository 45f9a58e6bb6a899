/*
 * Command that pauses matching media components and finishes in the same call. The target name can
 * come from three places: the scene-based Init, which seeds an empty mediaObject entry in the
 * property dictionary; an XML node; or a copy of another instance. All three store it through
 * _mediaObject, and GenerateXmlNode writes the setup back as a Command element.
 */
using System.Xml;
using UnityEngine;

public class CommandPauseMedia : Command
{
    #region Constructors

    public CommandPauseMedia()
    {
    }

    #endregion

    #region Private Properties
    /// <summary>
    /// Backed by the shared property dictionary, so the same value is used at runtime and written
    /// out by the XML generation. An empty string targets every playable media component.
    /// </summary>
    private string _mediaObject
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

        // Seeds the key that the property and CreateCommandXmlNode read, so they find it before
        // any XML has been loaded.
        _PropertyDictionary.Add("mediaObject", string.Empty);

        ReferingScene = scene;

        SetupCommand();
    }
    public override void Init(XMLNode node)
    {
        base.Init(node);
        InitializeMediaObject(node);
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    override public void Init(Command command)
    {
        base.Init(command);

        CommandPauseMedia theCommand = command as CommandPauseMedia;
        this._mediaObject = theCommand._mediaObject;
    }

    private void InitializeMediaObject(XMLNode node)
    {
        // Reset first, so a node without a mediaObject tag targets all media instead of keeping an
        // earlier name.
        _mediaObject = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject"))
        {
            _mediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject");
        }
    }
    #endregion

    #region Implementation of Command
    protected override void SetupCommand()
    {
        base.SetupCommand();
    }
    #endregion

    #region Overrided Methods of ICommand
    protected override void OnExecute()
    {
        MediaComponent[] medias = GetMediaFiles();

        foreach (MediaComponent mediaComponent in medias)
        {
            IMediaPlayable pausable = mediaComponent as IMediaPlayable;
            if (pausable != null)
            {
                // An empty name pauses every IMediaPlayable component from GetMediaFiles.
                // Otherwise only components whose MediaName matches exactly are paused. Components
                // that are not IMediaPlayable are skipped.
                if (_mediaObject == string.Empty
                    || mediaComponent.MediaName == _mediaObject)
                {
                    pausable.Pause();
                }
            }
        }

        FinishCommand();

        enabled = false;
    }
    #endregion

    #region Xml Generation

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        _CmdXmlNode = CreateCommandXmlNode(document);
        base.GenerateXmlNode(document);

        return _CmdXmlNode;
    }

    private XmlNode CreateCommandXmlNode(XmlDocument document)
    {
        XmlNode xmlNode = document.CreateElement("Command");

        XmlAttribute attribute = document.CreateAttribute("type");
        attribute.InnerText = "PauseMedia";
        xmlNode.Attributes.Append(attribute);

        XmlAttribute nameAttribute = document.CreateAttribute("name");
        nameAttribute.InnerText = CommandName;
        xmlNode.Attributes.Append(nameAttribute);

        xmlNode.AppendChild(CreateModuleXmlNode(document));
        // The mediaObject element is left out when the name is empty, so reading the node back
        // again targets all media. For example, name "Pause1" with module "Video" gives <Command
        // type="PauseMedia" name="Pause1"><module>Video</module></Command>.
        if (_PropertyDictionary.ContainsKey("mediaObject")
            && string.IsNullOrEmpty((string)_PropertyDictionary["mediaObject"]) == false)
        {
            xmlNode.AppendChild(CreateMediaObjectXmlNode(document));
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

    #endregion
}
