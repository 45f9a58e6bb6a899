/*
 * Fades a module's alpha and, in step, the volume of its playable media over a set duration with
 * an iTween ease. Settings live in the shared property dictionary, so a command made in code,
 * copied or parsed from XML reads them the same way, and GenerateXmlNode writes them back.
 * OnExecute starts two tweens under CommandName: FadeTo changes the alpha, and ValueTo feeds
 * OnFading and finishes the command. OnDisable stops the running tweens.
 */
using System;
using System.Xml;
using System.Linq;
using UnityEngine;

public class CommandFade : Command {
	
	public CommandFade(){
	}
	
	/// <summary>
	/// Each of these accessors reads and writes _PropertyDictionary under a fixed key. The setter
	/// adds the key on first use and replaces the value after that, so an Init has to store a key
	/// before its getter is read.
	/// </summary>
	protected string _moduleName{
		get{ return (string)_PropertyDictionary["module"];}
		set{ if(_PropertyDictionary.ContainsKey("module")) {_PropertyDictionary["module"] = value;} 
			else {_PropertyDictionary.Add("module", value);}
		}
	}	
	

	/// <summary>
	/// This is the Module on this game object. OnExecute and OnFading use it for alpha and media,
	/// so an Init path or SetupCommand must fetch it before execution.
	/// </summary>
	private Module _module;
	
	protected float _alphaStart{
		get{  return (float)_PropertyDictionary["start"];}
		set{ if(_PropertyDictionary.ContainsKey("start")) {_PropertyDictionary["start"] = value;} 
			else {_PropertyDictionary.Add("start", value);}
		}
	}

	protected float _alphaEnd{
		get{  return (float)_PropertyDictionary["end"];}
		set{ if(_PropertyDictionary.ContainsKey("end")) {_PropertyDictionary["end"] = value;} 
			else {_PropertyDictionary.Add("end", value);}
		}
	}

	protected iTween.EaseType _easeType{
			get{  return (iTween.EaseType)_PropertyDictionary["easeType"];}
			set{ if(_PropertyDictionary.ContainsKey("easeType")) {_PropertyDictionary["easeType"] = value;} 
				else {_PropertyDictionary.Add("easeType", value);}
			}
	}

	protected string _mediaObject
	{
		get{ return (string)_PropertyDictionary["mediaObject"];}
		set{ if(_PropertyDictionary.ContainsKey("mediaObject")) {_PropertyDictionary["mediaObject"] = value;} 
			else {_PropertyDictionary.Add("mediaObject", value);}
		}
	}


	/// <summary>
	/// Defaults for a command made in code rather than parsed: start 0.5, end 1, linear ease, all
	/// media and 1 second. IsStartDefined is true, so the start alpha is applied and saved.
	/// SetupCommand then copies the 1.0 duration into Duration and fetches _module.
	/// </summary>
	public override void Init(IScene scene, string commandName, string moduleName) {
		base.Init(scene, commandName, moduleName);

		_moduleName = ModuleName;
		_alphaStart = 0.5f;
		_alphaEnd = 1f;
		_easeType = iTween.EaseType.linear;
		_mediaObject = string.Empty;
		_PropertyDictionary["duration"] = 1.0f;
		IsStartDefined = true;
		SetupCommand();
	}
	
	/// <summary>
	/// Copies the fade settings of another CommandFade. The module and its name come from this game
	/// object, not from the source command.
	/// </summary>
	public override void Init(Command command)
	{
		base.Init(command);
		_module = GetComponent<Module>();
		_moduleName = _module.name;	
		
		CommandFade fade = command as CommandFade;
		_alphaStart = fade._alphaStart;
		_alphaEnd = fade._alphaEnd;
		_easeType = fade._easeType;
	}
	
	public override void Init(XMLNode commandNode  ) {
		base.Init(commandNode);
		// InitializeModule runs first so _module is set. InitializeDuration adds the "duration"
		// key and leaves Duration at the XML value, or 0.
		InitializeModule(commandNode);
		InitializeStartAlpha(commandNode);
		InitializeEndAlpha(commandNode);
		InitializeEaseType(commandNode);
		InitializeMediaObject(commandNode);
		InitializeDuration(commandNode);
	}
	
	private void InitializeModule(XMLNode commandNode)	{

		if (XMLPropertyManager.getInstance.hasTag(commandNode, "module"))
		{
			_moduleName = XMLPropertyManager.getInstance.GetString(commandNode, "module");
		}
		
		
		_module =  GetComponent<Module>();
		
		// This is only a warning: _module keeps whatever GetComponent returned and Init carries
		// on.
		if (_module == null || !(_module is Module3D)){
			Debug.LogWarning("This is no 3dModule");
			return;
		}
			
	}
	
	private void InitializeStartAlpha(XMLNode commandNode)	{

		if (XMLPropertyManager.getInstance.hasTag(commandNode, "start"))
		{
			_alphaStart = XMLPropertyManager.getInstance.GetFloat(commandNode,"start");
			IsStartDefined = true;
		}
		else{
			_alphaStart = 0.0f;
			IsStartDefined = false;
		}
	}
	
	private void InitializeEndAlpha(XMLNode commandNode)	{

		if (XMLPropertyManager.getInstance.hasTag(commandNode, "end"))
		{
			_alphaEnd = XMLPropertyManager.getInstance.GetFloat(commandNode,"end");
		}
		else{
			_alphaEnd = 1.0f;
		}
	}
	
	private void InitializeEaseType(XMLNode commandNode)
	{
		if (XMLPropertyManager.getInstance.hasTag(commandNode, "easeType"))
		{
			_easeType = XMLPropertyManager.getInstance.GetEaseType(commandNode, "easeType");
		}
		else
		{
			_easeType = iTween.EaseType.linear;
		}
	}
	
	/// <summary>
	/// The duration is kept in two places. The dictionary is read by GetDuration and SetupCommand,
	/// and Duration is used by the tweens.
	/// </summary>
	private void InitializeDuration(XMLNode commandNode) {
		_PropertyDictionary.Add("duration", (float) 0.0f);
		Duration = 0.0f;
		if (XMLPropertyManager.getInstance.hasTag(commandNode, "duration"))
		{
			float duratioInXML = XMLPropertyManager.getInstance.GetFloat(commandNode,"duration");
			_PropertyDictionary["duration"] = duratioInXML;
			Duration = duratioInXML;
		}
	}
	
	private void InitializeMediaObject(XMLNode commandNode)
	{
		if (XMLPropertyManager.getInstance.hasTag(commandNode, "mediaObject"))
		{
			_mediaObject = XMLPropertyManager.getInstance.GetString(commandNode, "mediaObject");
		}
		else
		{
			_mediaObject = string.Empty;
		}
	}
	
	/// <summary>
	/// Brings Duration in line with the stored duration and fetches _module again. Init with a
	/// scene calls this after storing its defaults.
	/// </summary>
	protected override void SetupCommand() {
		base.SetupCommand();
		Duration = (float)_PropertyDictionary["duration"];
		_module =  GetComponent<Module>();
	}
	
	// -------------------------------------------------

	protected override void OnExecute()
	{
		if (IsStartDefined){
			_module.SetAlpha(_alphaStart);
		}

		// Both tweens share CommandName, so one StopByName ends both. Only the volume tween calls
		// OnCommandEndFade, as a later fade on this object replaces the alpha tween but not this one.
		iTween.FadeTo(gameObject, iTween.Hash("name", CommandName, "alpha", _alphaEnd, "time", Duration, "easetype", _easeType));
		iTween.ValueTo(gameObject, iTween.Hash("name",CommandName,"from", _alphaStart , "to", _alphaEnd , "time",Duration, "easetype", _easeType,  "onupdate","OnFading", "oncomplete","OnCommandEndFade", "oncompletetarget", gameObject, "oncompleteparams", CommandName));

	}
	
	/// <summary>
	/// Uses the tweened value as a volume. With no mediaObject, every IMediaPlayable media
	/// component of the module gets it; otherwise only those whose MediaName exactly equals
	/// _mediaObject.
	/// </summary>
	private void OnFading(float newFloat){

		if(string.IsNullOrEmpty(_mediaObject))
		{
			_module.GetMediaComponentList().OfType<IMediaPlayable>().ToList().ForEach(x => x.SetVolume(newFloat));
		}
		else{
			_module.GetMediaComponentList().Where(x => x.MediaName.Equals(_mediaObject)).ToList().OfType<IMediaPlayable>().ToList().ForEach(x => x.SetVolume(newFloat));
		}
	}
	
	/// <summary>
	/// This is the completion callback of the ValueTo tween. The command name from oncompleteparams
	/// is passed on to FinishCommand.
	/// </summary>
	private void OnCommandEndFade(string commandName){
		FinishCommand(commandName);
	}
	
	/// <summary>
	/// Stops the tweens named after this command when the component is disabled.
	/// </summary>
	private void OnDisable()
	{
		iTween.StopByName(CommandName);
		enabled = false;
	}
	
	// -------------------------------------------------

	public override float GetDuration()
	{
		// Reads the stored duration, not the Duration field, so it reports the XML or default
		// value.
		return (float)_PropertyDictionary["duration"];
	}
	
	// -------------------------------------------------

	public override XmlNode GenerateXmlNode(XmlDocument document)
	{
		// _CmdXmlNode is filled before base.GenerateXmlNode runs, and that same node is returned.
		_CmdXmlNode = CreateCommandXMLNode(document);	
		base.GenerateXmlNode(document);
		return _CmdXmlNode;
	}
	
	// -------------------------------------------------
	
	private XmlNode CreateCommandXMLNode(XmlDocument document)
	{
		XmlNode node = document.CreateElement("Command");
		
		XmlAttribute node_Type = document.CreateAttribute("type");
		node_Type.InnerText = "3D-fade";
		node.Attributes.Append(node_Type);
		
		XmlAttribute node_Name = document.CreateAttribute("name");
		node_Name.InnerText = CommandName;
		node.Attributes.Append(node_Name);
		
		if(_PropertyDictionary.ContainsKey("module")){
			node.AppendChild(CreateModuleXmlNode(document));
		}
				
		if(_PropertyDictionary.ContainsKey("duration")){
			node.AppendChild(CreateDurationXmlNode(document));
		}
		
		// Start and mediaObject are written only when set. Reading the XML back then gives
		// IsStartDefined false and the all-media default again.
		if(_PropertyDictionary.ContainsKey("start") && IsStartDefined){
			node.AppendChild(CreateStartXmlNode(document));
		}
				
		if(_PropertyDictionary.ContainsKey("end")){
			node.AppendChild(CreateEndXmlNode(document));
		}
		
		if(_PropertyDictionary.ContainsKey("easeType")){
			node.AppendChild(CreateEaseTypeXmlNode(document));
		}
		
		if(_PropertyDictionary.ContainsKey("mediaObject") && !string.IsNullOrEmpty(_mediaObject)){
			node.AppendChild(CreateMediaObjectXmlNode(document));
		}

		return node;
	}

	private XmlNode CreateModuleXmlNode(XmlDocument document){		
		string moduleName = (string)_PropertyDictionary["module"];		
		XmlNode node = document.CreateElement("module");
		node.InnerText = moduleName;
		return node;
	}
	
	private XmlNode CreateDurationXmlNode(XmlDocument document){
		
		// Uses default float formatting, e.g. 1.5 becomes "1.5" and 2 becomes "2".
		string durationInSeconds = ((float)_PropertyDictionary["duration"]).ToString();
		
		XmlNode node = document.CreateElement("duration");
		node.InnerText = durationInSeconds;
		return node;
	}
	
	private XmlNode CreateStartXmlNode(XmlDocument document){
		
		// "N2" writes two decimals in the current culture, e.g. 0.5 becomes "0.50".
		string valueStart = _alphaStart.ToString("N2");
		
		XmlNode node = document.CreateElement("start");
		node.InnerText = valueStart;
		return node;
	}
	
	private XmlNode CreateEndXmlNode(XmlDocument document){
		
		string valueEnd = _alphaEnd.ToString("N2");
		
		XmlNode node = document.CreateElement("end");
		node.InnerText = valueEnd;
		return node;	
	}
	
	private XmlNode CreateEaseTypeXmlNode(XmlDocument document){
		
		// Writes the enum member name, e.g. "linear".
		string valueEaseType = _easeType.ToString();
		
		XmlNode node = document.CreateElement("easeType");
		node.InnerText = valueEaseType;
		return node;	
	}
	
	private XmlNode CreateMediaObjectXmlNode(XmlDocument document){
		
		string valuemediaObject = (string)_PropertyDictionary["mediaObject"];
		
		XmlNode node = document.CreateElement("mediaObject");
		node.InnerText = valuemediaObject;
		return node;	
	}
}
