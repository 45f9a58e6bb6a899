/*
 * Runs one FocusManager action chosen by the <cmd> text, using the optional <scene> and <element>
 * texts, and finishes straight after it.
 */
using UnityEngine;

public class CommandFocusManager : Command {
	
	
	private string sceneName;
	private string elementName;
	private string command;
	
	public CommandFocusManager(){
		
	}
	
	public override void Init(XMLNode node)
	{
		base.Init(node);
		
		// With no <cmd>, command stays null and OnExecute takes the default branch, which logs a
		// message and still finishes.
		XMLNode commandNode = node.GetNode("cmd>0");
		if(commandNode != null) {
			command = commandNode.GetValue("_text");
		}
		
		XMLNode SceneName = node.GetNode("scene>0");
		if(SceneName != null) {
			sceneName = SceneName.GetValue("_text");
		}
		else {
			sceneName = string.Empty;
		}
		
		XMLNode elementNameNode = node.GetNode("element>0");
		if(elementNameNode != null) {
			elementName = elementNameNode.GetValue("_text");
		}
		else {
			elementName = string.Empty;
		}
	}
	
	public override void Init(Command command){
		base.Init(command);
		CommandFocusManager other = command as CommandFocusManager;
		if(other != null) {
			this.command = other.command;
			sceneName = other.sceneName;
			elementName = other.elementName;
		}
	}
	
	protected override void OnExecute()
	{
		// RemoveFocus prefers the scene: a non-empty scene name removes that scene's focus and
		// ignores the element name. With no scene, the element's focus is removed.
		switch(command) {
		case "SetFocus" :
			FocusManager.getInstance.SetSceneFocus(sceneName, elementName);
		break;
		
		case "RemoveFocus" :
			if (sceneName != string.Empty){
				FocusManager.getInstance.RemoveSceneFocus(sceneName);
			}
			else{
				FocusManager.getInstance.RemoveFocus(elementName);
			}
		break;
		
		case "SaveFocus":
			FocusManager.getInstance.SaveSceneFocus(sceneName, elementName);
		break;
		
		default: Debug.Log("CommandFocusManager: unknown command!");
			break;
		}
		FinishCommand();
	}
}
