/*
 * Reads the current resolution and fullscreen flag from the ResolutionManager on the GameObject
 * named "Player". It stores them in the variables named by <resolution> and <fullscreen>; each tag
 * is optional, and a value with no name given is not stored.
 */
using UnityEngine;

public class CommandGetScreenResolution : Command {
	
	private string _resolutionString;
	private Vector2 _resolution;
	private bool _fullscreen;
	
	private string _varResolution;
	private string _varFullscreen;
	
	public CommandGetScreenResolution ()
	{		
	}
	
	public override void Init(XMLNode commandNode)
	{
		base.Init(commandNode);
		XMLPropertyManager mgr = XMLPropertyManager.getInstance;

		// optional arguments
		if (mgr.hasTag(commandNode, "resolution"))
		{
			_varResolution = mgr.GetString(commandNode, "resolution");
		}

		if (mgr.hasTag(commandNode, "fullscreen"))
		{
			_varFullscreen = mgr.GetString(commandNode, "fullscreen");
		}
	}
		
	public override void Init(Command command){
		base.Init(command);	
		CommandGetScreenResolution ocmd = command as CommandGetScreenResolution;
		if (ocmd != null)
		{
			_varResolution = ocmd._varResolution;
			_varFullscreen = ocmd._varFullscreen;
		}
	}
	
	protected override void OnExecute()
	{
		// The "Player" object is looked up by name each time the command executes.
		ResolutionManager res = GameObject.Find("Player").GetComponent<ResolutionManager>();
		Vector2 screenRes = res.GetResolution();
		bool fullscreen = res.IsFullScreen();
		
		if ( ! string.IsNullOrEmpty(_varResolution) )
		{
			// Stored as text, e.g. a 1920 by 1080 screen gives "1920 x 1080".
			string resolutionString = screenRes.x + " x " + screenRes.y;
			VariableDatabase.getInstance.SetValue(_varResolution, resolutionString);
			Debug.Log ("CommandGetScreenResolution resolutionString: " + resolutionString);
		}
		
		if ( ! string.IsNullOrEmpty(_varFullscreen) )
		{
			// Stored as a bool, not as text.
			VariableDatabase.getInstance.SetValue(_varFullscreen, fullscreen);
			Debug.Log ("CommandGetScreenResolution fullscreen: " + fullscreen);
		}
		FinishCommand();
	}
}
