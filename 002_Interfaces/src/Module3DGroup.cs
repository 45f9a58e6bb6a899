/*
 * Init collects the names listed under the node's "modules" child, and OnSceneLoaded later
 * resolves them against the scene's modules, so Init must run first. Each match is reparented
 * under this group and recorded. SetVisible then forwards to every recorded module.
 */
using System.Collections.Generic;
using Assets.Scripts.Scene.Model;
using UnityEngine;

public class Module3DGroup : Module3D
{
	private readonly List<Module3D> _modulesInGroup = new List<Module3D>();
	private readonly List<string> _moduleNames = new List<string>();

	public override void Init(XMLNode node)
	{
		base.Init(node);

		var xmlPropertyManager = XMLPropertyManager.getInstance;

		var modules = xmlPropertyManager.GetNode(node, "modules");
		XMLNodeList moduleList = modules.GetNodeList("module");
		if (moduleList != null)
		{
			foreach (XMLNode module in moduleList)
			{
				_moduleNames.Add(module.GetValue("_text"));
			}
		}
	}

	public override void OnSceneLoaded()
	{
		var sceneElementsProvider = _ReferingScene as ISceneElementsProvider;

		if (sceneElementsProvider != null)
		{
			foreach (var moduleName in _moduleNames)
			{
				// Names with no matching scene module are skipped without error. If several
				// modules share a name, Find takes the first one in the list.
				if (sceneElementsProvider.Modules.Exists(x => x.name == moduleName))
				{
					var module = sceneElementsProvider.Modules.Find(x => x.name == moduleName);
					module.transform.parent = transform;
					_modulesInGroup.Add(module.GetComponent<Module3D>());
				}
			}
		}
	}

	public override void SetVisible(bool visible)
	{
		// The base SetVisible is not called, so the group only changes what its members show; an
		// empty group does nothing.
		foreach (Module3D module in _modulesInGroup)
		{
			module.SetVisible(visible);
		}
	}
}
