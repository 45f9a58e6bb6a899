/*
 * Toggles teletext on MediaMovie components on this object and its children, either all of them or
 * only those whose MediaName matches the mediaObject filter, then finishes and disables itself.
 * GetDuration reports the duration of the first matching playable media, or 0 when none matches.
 * The filter lives in _PropertyDictionary and is set from XML, from another command, or to empty
 * on programmatic setup. GenerateXmlNode writes it back as a <Command type="ToggleTeletext">
 * element.
 */
using System;
using System.Xml;

public class CommandToggleTeletext : Command
{


    public CommandToggleTeletext()
    {
		
    }
	
    public string _mediaObject
    {
        get { return (string)_PropertyDictionary["mediaObject"]; }
        set { _PropertyDictionary["mediaObject"]=value;}
    }
	
    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene,commandName,moduleName);
 
        // Programmatic setup also records the module under the "module" key, next to an empty
        // filter that means all media.
        _PropertyDictionary.Add("module",ModuleName);
        _PropertyDictionary.Add("mediaObject", String.Empty);
        ReferingScene = scene;        
        SetupCommand();
    }
    
    public override void Init (XMLNode node)
    {
        base.Init (node);
        InitializeModule(node);
        InitializeMediaObject(node);
    }
    
    public override void Init(Command command)
    {
        base.Init(command);

        CommandToggleTeletext copyCmd = command as CommandToggleTeletext;
        _mediaObject = copyCmd._mediaObject;
    }
    
    protected override void SetupCommand ()
    {
        base.SetupCommand ();

    }
    
    private void InitializeModule(XMLNode node)
    {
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
        
        MediaComponent[] mediaPrs = GetComponentsInChildren<MediaComponent>();
        
        
        foreach(MediaComponent mediaOb in mediaPrs)
        {
            
            // Only MediaMovie offers ToggleTeletext; every other media type is skipped.
            MediaMovie btrCtr = mediaOb as MediaMovie;
            if(btrCtr!=null)
            {
                if(_mediaObject==String.Empty || mediaOb.MediaName == _mediaObject)
                btrCtr.ToggleTeletext();
            }
        }
            
        FinishCommand();        
        // Disables this component after finishing, so Unity stops calling its per-frame methods.
        this.enabled = false;
    }

    /// <summary>
    /// Matches on IMediaPlayable rather than MediaMovie and returns the duration of the first match
    /// in component order; with no match the result is 0.
    /// </summary>
    public override float GetDuration()
    {
        MediaComponent[] mediaPrs = GetComponentsInChildren<MediaComponent>();
        
        foreach(MediaComponent mediaOb in mediaPrs)
        {
            
            IMediaPlayable tempMob = mediaOb as IMediaPlayable;
            if(tempMob != null)
            {
                if(_mediaObject==String.Empty || mediaOb.MediaName == _mediaObject)
                    return tempMob.GetDuration();
            }
        }
        
        return 0;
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
        typeAtt.InnerText = "ToggleTeletext";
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
