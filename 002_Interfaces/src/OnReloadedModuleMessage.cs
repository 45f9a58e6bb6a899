/*
 * Holds the given list of game objects itself, not a copy, so GetModules returns whatever later
 * edits made.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnReloadedModuleMessage {
	private readonly List<GameObject> _reloadedModules;

	public OnReloadedModuleMessage(List<GameObject> modules) {
		_reloadedModules = modules;
	}

	public List<GameObject> GetModules() {
		return _reloadedModules;
	}
}
