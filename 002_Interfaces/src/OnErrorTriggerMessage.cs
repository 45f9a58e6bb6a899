/*
 * Pairs a scene name with a command string; both are fixed at construction and exposed through
 * getters.
 */
using UnityEngine;

public class OnErrorTriggerMessage {
	private string _sceneName;
	private string _command;

	public OnErrorTriggerMessage(string sceneName, string command) {
		_sceneName = sceneName;
		_command = command;
	}

	public string GetSceneName() {
		return _sceneName;
	}

	public string GetCommand() {
		return _command;
	}
}
