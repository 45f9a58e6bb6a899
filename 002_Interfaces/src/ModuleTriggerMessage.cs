/*
 * Module.FinishedConditionReached publishes this, pairing the module's game object name with its
 * scene's name.
 */
using UnityEngine;

public class ModuleTriggerMessage {
	private string _moduleName;
	private string _sceneName;

	public ModuleTriggerMessage(string moduleName, string sceneName) {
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
