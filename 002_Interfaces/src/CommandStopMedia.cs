/*
 * Stops playable media components on this object and its children, either all of them or only
 * those whose MediaName matches the mediaObject filter, and then finishes. The filter lives in
 * _PropertyDictionary. It is set from XML or copied from another command, and programmatic setup
 * sets it to empty. GenerateXmlNode writes the command back as a <Command type="StopMedia">
 * element with a module child and, when the filter is non-empty, a mediaObject child.
 */
using System;
using System.Xml;

public class CommandStopMedia : Command
{

    public CommandStopMedia()
    {
		
    }

    private string _mediaObject
    {
        get { return (string)_PropertyDictionary["mediaObject"]; }
        // Indexer assignment adds the key or overwrites it, so this setter works whether or not
        // the key exists.
        set { _PropertyDictionary["mediaObject"]=value;}
    }

    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene,commandName,moduleName);
 
        // An empty filter means every playable media gets stopped.
        _PropertyDictionary.Add("mediaObject", String.Empty);
        ReferingScene = scene;        
        SetupCommand();
    }
    
    public override void Init (XMLNode node)
    {
        base.Init (node);
        InitializeMediaObject(node);
    }
    
    public override void Init(Command command)
    {
        base.Init(command);

        CommandStopMedia copyCmd = command as CommandStopMedia;
        _mediaObject = copyCmd._mediaObject;
    }

    private void InitializeMediaObject(XMLNode node)
    {
        // Reset first so that a node without <mediaObject> leaves the filter empty.
        _mediaObject = String.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject"))
        {
            _mediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject");
        }

    }
    
    protected override void OnExecute()
    {
        // Unity's GetComponentsInChildren includes this object itself and, by default, only active
        // children.
        MediaComponent[] mediaPrs = GetComponentsInChildren<MediaComponent>();

        foreach(MediaComponent mediaOb in mediaPrs)
        {
            if(mediaOb is IMediaPlayable)
            {
                // Here the filter is compared with the component's own MediaName.
                if(_mediaObject==String.Empty || mediaOb.MediaName == _mediaObject)
                    (mediaOb as IMediaPlayable).Stop();
            }
        }
            
        FinishCommand(); 
    }
    
    protected override void SetupCommand ()
    {
        base.SetupCommand ();

    }
    
    #region XML Generation

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        // The element is stored in _CmdXmlNode before the base call, and the same field is
        // returned afterwards.
        _CmdXmlNode = CreateCommandXmlNode(document);
        base.GenerateXmlNode(document);

        return _CmdXmlNode;
    }
	
    private XmlNode CreateCommandXmlNode(XmlDocument document)
    {
        XmlNode cmdNode = document.CreateElement("Command");
        XmlAttribute typeAtt = document.CreateAttribute("type");
        typeAtt.InnerText = "StopMedia";
        cmdNode.Attributes.Append(typeAtt);
        XmlAttribute nameAtt = document.CreateAttribute("name");
        nameAtt.InnerText = CommandName;
        cmdNode.Attributes.Append(nameAtt);
		
        cmdNode.AppendChild(CreateModuleXmlNode(document));

        // An empty filter is left out, so reading the XML back gives an empty filter through
        // InitializeMediaObject.
        if (_PropertyDictionary.ContainsKey("mediaObject") && !string.IsNullOrEmpty((string)_PropertyDictionary["mediaObject"]))
        {
            cmdNode.AppendChild(CreateMediaObjectXmlNode(document));
        }		

        return cmdNode;
    }
	
    private XmlNode CreateModuleXmlNode(XmlDocument document)
    {
        XmlNode modNode = document.CreateElement("module");
        // Takes its text from the ModuleName property, not from a dictionary entry.
        modNode.InnerText = ModuleName;

        return modNode;
    }
	
    private XmlNode CreateMediaObjectXmlNode(XmlDocument document)
    {
        string mediaObj = (string)_PropertyDictionary["mediaObject"];
		
        XmlNode mediaNode = document.CreateElement("mediaObject");
        mediaNode.InnerText = mediaObj;

        return mediaNode;
    }

    #endregion
}
