using System.Linq;
using UnityEngine;

/// <summary>
/// Command get video info.
/// This command gets the video information of the module it's for example added to. 
/// That means, that it can only used when it's placed in a command list thats executed in a module.
/// If the media is a movie, the command returns the length of the video in seconds and the current play position
/// and stores it in variables.
/// 
/// Possible tags:
///  - "var_duration" (optional) variable name where video length (in seconds) is stored
///  - "var_percentage" (optional) variable name where the current play position of the video is stored
///  - "mediaObject" (optional) name of the movie to read; all movies if not set
/// </summary>
public class CommandGetVideoInfo : Command {
		
	public CommandGetVideoInfo() {
	
	}
	
	public string VarDuration{
		get { return (string)_PropertyDictionary["var_duration"];}
		set { _PropertyDictionary["var_duration"] = value;}
	}

	public string VarPercentage{
		get { return (string)_PropertyDictionary["var_percentage"];}
		set { _PropertyDictionary["var_percentage"] = value;}
	}
	
	public string MediaObject
	{
		get{ return (string)_PropertyDictionary["mediaObject"];}
		set{ _PropertyDictionary["mediaObject"] = value;}
	}
	
	public override void  Init (IScene scene, string commandName, string moduleName)
	{
		base.Init (scene, commandName, moduleName);
		
		// Add throws if these keys exist already. The variable names start empty ("do not store")
		// and mediaObject empty (all movies).
		_PropertyDictionary.Add("module", ModuleName);
		_PropertyDictionary.Add("var_duration", string.Empty);
		_PropertyDictionary.Add("var_percentage", string.Empty);
		_PropertyDictionary.Add("mediaObject", string.Empty);
		ReferingScene = scene;
		SetupCommand();
	}
	
	public override void Init(XMLNode node)
	{
		base.Init(node);
		
		// Both names are set before parsing so a missing tag reads as empty, which means "do not
		// store".
		VarDuration = string.Empty;
		VarPercentage = string.Empty;
		
		InitializeVarDuration(node);
		InitializeVarPercentage(node);
		InitializeMediaObject(node);
	}

	public override void Init(Command command) {
		base.Init(command);
		CommandGetVideoInfo gvi = command as CommandGetVideoInfo;
		VarDuration = gvi.VarDuration;
		VarPercentage = gvi.VarPercentage;
		MediaObject = gvi.MediaObject;
	}
	
	private void InitializeMediaObject(XMLNode node){
		MediaObject = string.Empty;
		
		if (XMLPropertyManager.getInstance.hasTag(node, "mediaObject"))
		{
			MediaObject = XMLPropertyManager.getInstance.GetString(node, "mediaObject");
		}
	}
	
	private void InitializeVarDuration(XMLNode node) {
		VarDuration = string.Empty;
		if (XMLPropertyManager.getInstance.hasTag(node, "var_duration"))
		{
			VarDuration = XMLPropertyManager.getInstance.GetString(node, "var_duration");
		}
	}
	
	private void InitializeVarPercentage(XMLNode node) {
		VarPercentage = string.Empty;
		if (XMLPropertyManager.getInstance.hasTag(node, "var_percentage"))
		{
			VarPercentage = XMLPropertyManager.getInstance.GetString(node, "var_percentage");
		}
	}

	protected override void OnExecute() {
		
		// Children are searched too, so movies below this object count.
		MediaComponent[] allMedia = gameObject.GetComponentsInChildren<MediaComponent>();
		
		foreach (var media in allMedia)
		{
			if(media is MediaMovie){
				// If several movies match, each one overwrites the same variables and the last one
				// wins.
				if(MediaObject == string.Empty || media.MediaName == MediaObject){
					MediaMovie movie = media as MediaMovie;
					float length = movie.GetDuration();
					float pos = movie.GetPlayPosition();
					// Negative positions are clamped to 0; the value is the raw position, not
					// scaled to a percentage.
					float relativePos = Mathf.Max(0f, pos);
					
					if (VarDuration != string.Empty)
					{
						VariableDatabase.getInstance.SetValue(VarDuration, length);
					}
		
					if (VarPercentage != string.Empty)
					{
						VariableDatabase.getInstance.SetValue(VarPercentage, relativePos);
					}
				}
			}
		}
		
		FinishCommand();
		enabled = false;
	}
}
