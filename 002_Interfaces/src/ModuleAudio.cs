/*
 * Handles a non-visual module whose media are played on events. At scene Init it drops "layer" and
 * "resetOnSceneStart" from its properties. It also prunes the same two children from the XML it
 * generates. OnPause and OnResume forward to every MediaAudio in _MediaComponentList and ignore
 * other media types.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This module manages audios, which are played with an event e.g. mouse hovering or periodically
/// </summary>
public class ModuleAudio : Module
{
	public ModuleAudio() : base()
	{
	}

	public override void Init(IScene scene)
	{
		base.Init(scene);
		// The keys are removed before SetupModule runs, so setup works on the reduced dictionary.
		if (_PropertyDictionary.ContainsKey("layer"))
		{
			_PropertyDictionary.Remove("layer");
		}
		if (_PropertyDictionary.ContainsKey("resetOnSceneStart"))
		{
			_PropertyDictionary.Remove("resetOnSceneStart");
		}
		SetupModule();
	}

    public override void Init(XMLNode node)
	{
		base.Init(node);
	}

    /// <summary>
    /// All audios are paused 
    /// </summary>
    public override void OnPause() {
		base.OnPause ();
		// OfType filters the list to MediaAudio entries, and ToList takes a snapshot before
		// ForEach calls Pause on each.
		_MediaComponentList.OfType<MediaAudio>().ToList().ForEach(x => x.Pause());
	}
	
	/// <summary>
	/// All audios are resumed 
	/// </summary>
	public override void OnResume() {
		base.OnResume ();
		_MediaComponentList.OfType<MediaAudio>().ToList().ForEach(x => x.Resume());
	}

	protected override void SetupModule()
	{
        base.SetupModule();
    }

	public override System.Xml.XmlNode GenerateXmlNode(System.Xml.XmlDocument document)
	{
        // The element is stored in _ModuleXmlNode before the base call, and the pruning below acts
        // on whatever that field holds afterwards.
        _ModuleXmlNode = CreateModuleXMLNode(document);
		
		base.GenerateXmlNode(document);

        // The XmlNode indexer returns the first child element with that name, or null, so at most
        // one of each is removed.
        var resetOnSceneStart = _ModuleXmlNode["resetOnSceneStart"];
        var layer = _ModuleXmlNode["layer"];

        if (resetOnSceneStart != null)
        {
            _ModuleXmlNode.RemoveChild(resetOnSceneStart);
        }
        if (layer != null)
        {
            _ModuleXmlNode.RemoveChild(layer);
        }
		
		return _ModuleXmlNode;
	}

    public virtual System.Xml.XmlNode CreateModuleXMLNode(System.Xml.XmlDocument document)
    {
        var nodeModule = document.CreateElement("Module");

        var attributeTypeModule = document.CreateAttribute("type");
        attributeTypeModule.InnerText = "audio";
        nodeModule.Attributes.Append(attributeTypeModule);

        var attributeNameModule = document.CreateAttribute("name");
        // The name attribute is the Unity object's name.
        attributeNameModule.InnerText = name;
        nodeModule.Attributes.Append(attributeNameModule);

        return nodeModule;
    }
}
