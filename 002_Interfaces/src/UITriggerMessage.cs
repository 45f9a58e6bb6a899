/*
 * Pairs a module name with a scene name, both set once at construction and read through getters.
 */
using UnityEngine;

public class UITriggerMessage {
	private string _moduleName;
	private string _sceneName;
	
	public UITriggerMessage(string moduleName, string sceneName) {
		_moduleName = moduleName;
		_sceneName = sceneName;
	}
	
	public string GetModuleName() {
		return _moduleName;
	}
	
	public string GetSceneName() {
		return _sceneName;
	}
}
