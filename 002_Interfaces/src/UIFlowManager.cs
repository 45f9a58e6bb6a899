/*
 * Keeps one shared table, across all scenes, that maps each flow element name to its own map of
 * reference names to target names. Entries are added, replaced and removed by key.
 * GetFlowElementReference looks a reference up first in the named element, then in the entry named
 * after the current scene from FocusManager, and returns an empty string when neither has it.
 * IsInCurrentScene checks the current scene's modules by name.
 */
using UnityEngine;
using Player_Test.Source.Scenes;
using System.Collections.Generic;
using System.Xml.Serialization;

public class UIFlowManager
{
	static UIFlowManager _instance = null;
	Dictionary<string, Dictionary<string, string>> _uiflow = null;

	private UIFlowManager()
	{
	}

	/// <summary>
	/// Created lazily on first access, with Init run once so the table exists before any other
	/// call.
	/// </summary>
	public static UIFlowManager getInstance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UIFlowManager();
				_instance.Init();
			}
			return _instance;
		}
	}

	public void Init()
	{
		_uiflow = new Dictionary<string, Dictionary<string, string>>();
	}

	public void AddFlowElement(string flowElement, Dictionary<string, string> flowElementReferences)
	{
		// Assigning by key replaces any map already stored under the same name instead of
		// throwing.
		_uiflow[flowElement] = flowElementReferences;
	}

	public void AddFlowElements(Dictionary<string, Dictionary<string, string>> flowElements)
	{
		if (flowElements == null)
		{
			return;
		}
		foreach (KeyValuePair<string, Dictionary<string, string>> flowElement in flowElements)
		{
			AddFlowElement(flowElement.Key, flowElement.Value);
		}
	}

	public void RemoveFlowElements(Dictionary<string, Dictionary<string, string>> flowElements)
	{
		if (flowElements == null)
		{
			return;
		}
		// Only the keys are used here; the supplied maps are ignored.
		foreach (KeyValuePair<string, Dictionary<string, string>> flowElement in flowElements)
		{
			RemoveFlowElement(flowElement.Key);
		}
	}

	public void RemoveFlowElement(string flowElement)
	{
		if (_uiflow.ContainsKey(flowElement))
		{
			_uiflow.Remove(flowElement);
		}
	}

	public bool HasFlowElement(string flowElement)
	{
		if (_uiflow.ContainsKey(flowElement))
		{
			return true;
		}
		return false;
	}

	public bool IsInCurrentScene(string flowElement)
	{
		bool isInCurrentScene = false;
		// An empty name returns false early, without querying the focus manager.
		if(flowElement == string.Empty)
		{
			return isInCurrentScene;
		}
		Scene currentScene = FocusManager.getInstance.GetCurrentScene();
		List<GameObject> allModules = currentScene.Modules;
		foreach (GameObject module in allModules)
		{
			// Compares each module's Module component name with the flow element name; the first
			// match ends the search.
			Module moduleInstance = module.GetComponent<Module>();
			if(moduleInstance.name == flowElement)
			{
				isInCurrentScene = true;
				break;
			}
		}
		return isInCurrentScene;
	}

	/// <summary>
	/// UI Flow Manager 는 현재 켜진 Scene에 상관없이 모든 Scene의 UIFlow Element를 가지고 있는다.
	/// </summary>
	public string GetFlowElementReference(string flowElement, string flowElementReference)
	{
		// Example: element "A" lacks reference "next", but the current scene's entry maps "next"
		// to "B", so the result is "B"; if neither has it, the result stays empty.
		Dictionary<string, string> flowElementReferences;
		string flowElementResult = string.Empty;

        // Module에 flow control element가 없으면 현재 씬의 element를 사용
		if (!HasFlowElement(flowElement))
		{
			flowElement = FocusManager.getInstance.GetCurrentSceneName();
            // 현재 씬에 element가 있으면 사용
			if(HasFlowElement(flowElement))
			{
				flowElementReferences = _uiflow[flowElement];
				// uiflow_element의 reference가 있으면 사용
				if (flowElementReferences.ContainsKey(flowElementReference))
				{
					flowElementResult = flowElementReferences[flowElementReference];
				}
			}
			else
			{
				flowElementResult = string.Empty;
			}
		}
		else
		{
			flowElementReferences = _uiflow[flowElement];
			// uiflow_element의 reference가 있으면 사용
			if (flowElementReferences.ContainsKey(flowElementReference))
			{
				flowElementResult = flowElementReferences[flowElementReference];
			}
			else
			{
				flowElement = FocusManager.getInstance.GetCurrentSceneName();
				// 현재 씬에 element가 있고 reference가 있으면 사용
				if (HasFlowElement(flowElement))
				{
					flowElementReferences = _uiflow[flowElement];
					// uiflow_element의 reference가 있으면 사용
					if (flowElementReferences.ContainsKey(flowElementReference))
					{
						flowElementResult = flowElementReferences[flowElementReference];
					}
					else
					{
						flowElementResult = string.Empty;
					}
				}
				else
				{
					flowElementResult = string.Empty;
				}
			}
		}


		return flowElementResult;
	}
}
