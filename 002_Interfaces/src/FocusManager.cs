using System.Collections.Generic;
using UnityEngine;
using Player_Test.Source.Scenes;

/// <summary>
/// Keyboard focus of the 2D modules. Keeps one focused module name per scene, moves the focus along
/// the current scene's UI flow on the arrow keys and Tab, activates the focused module on Return,
/// and hands keys to the active module (IUIFlowable) while it is active (InModule).
/// </summary>
public class FocusManager
{
  private static FocusManager _instance;

  private readonly Dictionary<string, Scene> _scenes = new Dictionary<string, Scene>();
  private readonly Dictionary<string, string> _focus = new Dictionary<string, string>();
  private readonly Dictionary<string, string> _savedFocus = new Dictionary<string, string>();
  // Scenes whose saved focus was stored by the SaveFocus command; it is restored even when the
  // scene does not remember its position.
  private readonly HashSet<string> _explicitlySaved = new HashSet<string>();
  private Scene _currentScene;

  private FocusManager()
  {
  }

  public static FocusManager getInstance
  {
    get
    {
      if (_instance == null)
      {
        _instance = new FocusManager();
      }
      return _instance;
    }
  }

  /// <summary>True while a module is active and takes the keys itself.</summary>
  public bool InModule { get; set; }

  /// <summary>True after keyboard navigation was used; a mouse click (Deactivate) clears it.</summary>
  public bool IsActive { get; private set; }

  /// <summary>Name of the focused module of the current scene, or an empty string.</summary>
  public string GetFocus()
  {
    return GetSceneFocus(GetCurrentSceneName());
  }

  public void Deactivate()
  {
    IsActive = false;
  }

  public Scene GetCurrentScene()
  {
    return _currentScene;
  }

  public string GetCurrentSceneName()
  {
    return _currentScene != null ? _currentScene.Name : string.Empty;
  }

  /// <summary>Registers a loaded scene so that it can be found by name.</summary>
  public void InitScene(Scene scene)
  {
    if (scene == null || scene.Name == null)
    {
      return;
    }
    _scenes[scene.Name] = scene;
  }

  /// <summary>
  /// Makes the scene current and focuses the module. An empty module name restores the saved focus
  /// (when the scene remembers its position, the module has rememberfocus, or SaveFocus stored it),
  /// else the scene's UI flow default module. An empty scene name means the current scene.
  /// </summary>
  public void SetSceneFocus(string sceneName, string moduleName)
  {
    Scene scene = FindScene(sceneName);
    if (scene == null)
    {
      return;
    }
    _currentScene = scene;
    if (string.IsNullOrEmpty(moduleName))
    {
      moduleName = GetStartModule(scene);
    }
    ApplyFocus(scene, moduleName);
  }

  /// <summary>Takes the focus from the module of that name, in whichever scene it is focused.</summary>
  public void RemoveFocus(string moduleName)
  {
    if (string.IsNullOrEmpty(moduleName))
    {
      return;
    }
    List<string> scenes = new List<string>();
    foreach (KeyValuePair<string, string> pair in _focus)
    {
      if (pair.Value == moduleName)
      {
        scenes.Add(pair.Key);
      }
    }
    foreach (string sceneName in scenes)
    {
      ApplyFocus(FindScene(sceneName), string.Empty, sceneName);
    }
    if (scenes.Count == 0 && _currentScene != null)
    {
      Module module = FindModule(_currentScene, moduleName);
      if (module != null)
      {
        module.RemoveFocus();
      }
    }
  }

  /// <summary>Takes the focus from the focused module of the scene.</summary>
  public void RemoveSceneFocus(string sceneName)
  {
    Scene scene = FindScene(sceneName);
    string name = scene != null ? scene.Name : sceneName;
    ApplyFocus(scene, string.Empty, name);
  }

  /// <summary>Remembers the module (empty: the scene's focused module) as the scene's saved focus.</summary>
  public void SaveSceneObjectFocus(IScene scene, string moduleName)
  {
    if (scene == null)
    {
      return;
    }
    SaveFocus(scene.Name, moduleName);
  }

  /// <summary>SaveFocus command: the saved module is restored the next time the scene gets focus.</summary>
  public void SaveSceneFocus(string sceneName, string moduleName)
  {
    if (string.IsNullOrEmpty(sceneName))
    {
      sceneName = GetCurrentSceneName();
    }
    SaveFocus(sceneName, moduleName);
    _explicitlySaved.Add(sceneName);
  }

  /// <summary>
  /// Keyboard navigation: arrows and Tab move the focus along the UI flow, Return activates the
  /// focused module, Escape/Backspace are "back". While a module is active, the key goes to its
  /// ProcessInput. Every key outside a module is also published as UIFlowMessage.
  /// </summary>
  public void CheckAndProcessInput(Event e)
  {
    // rawType: the renderer has already used Tab (Event.Use) so that IMGUI does not cycle focus itself.
    if (e == null || e.rawType != EventType.KeyDown)
    {
      return;
    }
    string button = ButtonFromKey(e.keyCode);
    Scene scene = _currentScene;
    if (button == null || scene == null)
    {
      return;
    }
    IsActive = true;

    string focused = GetSceneFocus(scene.Name);
    Module module = FindModule(scene, focused);
    if (module != null && InModule && module.IsActive())
    {
      IUIFlowable flowable = module as IUIFlowable;
      if (flowable != null)
      {
        flowable.ProcessInput(button == "tab" ? "down" : button);
      }
      else if (button == "back" || button == "ok")
      {
        module.Deactivate();
      }
      return;
    }

    if (module == null)
    {
      ApplyFocus(scene, GetStartModule(scene));
      return;
    }

    EventAggregator.Instance.Publish(new UIFlowMessage(scene.Name, focused, button));
    if (button == "ok")
    {
      module.Activate();
      return;
    }
    string target = string.Empty;
    if (button == "tab")
    {
      target = GetTarget(scene, focused, "right");
      if (target == string.Empty)
      {
        target = GetTarget(scene, focused, "down");
      }
    }
    else
    {
      target = GetTarget(scene, focused, button);
    }
    if (target != string.Empty)
    {
      ApplyFocus(scene, target);
    }
  }

  private static string ButtonFromKey(KeyCode key)
  {
    switch (key)
    {
      case KeyCode.UpArrow: return "up";
      case KeyCode.DownArrow: return "down";
      case KeyCode.LeftArrow: return "left";
      case KeyCode.RightArrow: return "right";
      case KeyCode.Return:
      case KeyCode.KeypadEnter: return "ok";
      case KeyCode.Escape:
      case KeyCode.Backspace: return "back";
      case KeyCode.Tab: return "tab";
    }
    return null;
  }

  /// <summary>The UI flow neighbour of the module in that direction, if it is a module of the scene.</summary>
  private string GetTarget(Scene scene, string moduleName, string direction)
  {
    string target = UIFlowManager.getInstance.GetFlowElementReference(moduleName, direction);
    if (string.IsNullOrEmpty(target) || FindModule(scene, target) == null)
    {
      return string.Empty;
    }
    return target;
  }

  private string GetSceneFocus(string sceneName)
  {
    string focused;
    if (sceneName != null && _focus.TryGetValue(sceneName, out focused) && focused != null)
    {
      return focused;
    }
    return string.Empty;
  }

  private void SaveFocus(string sceneName, string moduleName)
  {
    if (string.IsNullOrEmpty(sceneName))
    {
      return;
    }
    if (string.IsNullOrEmpty(moduleName))
    {
      moduleName = GetSceneFocus(sceneName);
    }
    _savedFocus[sceneName] = moduleName;
  }

  /// <summary>Saved focus if it is to be restored, else the default module, else the first UI flow module.</summary>
  private string GetStartModule(Scene scene)
  {
    string saved;
    if (_savedFocus.TryGetValue(scene.Name, out saved) && !string.IsNullOrEmpty(saved))
    {
      Module savedModule = FindModule(scene, saved);
      if (savedModule != null && (scene.UIFlowRememberPosition || savedModule.GetRememberFocus() || _explicitlySaved.Contains(scene.Name)))
      {
        return saved;
      }
    }
    if (!string.IsNullOrEmpty(scene.UIFlowDefaultModule) && FindModule(scene, scene.UIFlowDefaultModule) != null)
    {
      return scene.UIFlowDefaultModule;
    }
    if (scene.UIFlowElements != null)
    {
      foreach (string name in scene.UIFlowElements.Keys)
      {
        if (FindModule(scene, name) != null)
        {
          return name;
        }
      }
    }
    return string.Empty;
  }

  private void ApplyFocus(Scene scene, string moduleName)
  {
    ApplyFocus(scene, moduleName, scene != null ? scene.Name : null);
  }

  /// <summary>Moves the scene's focus from the old module to the new one (empty: none).</summary>
  private void ApplyFocus(Scene scene, string moduleName, string sceneName)
  {
    if (sceneName == null)
    {
      return;
    }
    string old = GetSceneFocus(sceneName);
    if (old != string.Empty && old != moduleName)
    {
      Module oldModule = FindModule(scene, old);
      if (oldModule != null)
      {
        if (oldModule.IsActive())
        {
          oldModule.Deactivate();
        }
        oldModule.RemoveFocus();
      }
      if (scene != null && scene.ModuleInFocus == old)
      {
        scene.ModuleInFocus = string.Empty;
      }
    }
    _focus[sceneName] = moduleName ?? string.Empty;
    Module module = FindModule(scene, moduleName);
    if (module != null)
    {
      module.SetFocus();
    }
  }

  private Scene FindScene(string sceneName)
  {
    if (string.IsNullOrEmpty(sceneName))
    {
      return _currentScene;
    }
    Scene scene;
    if (_scenes.TryGetValue(sceneName, out scene))
    {
      return scene;
    }
    return null;
  }

  private static Module FindModule(Scene scene, string moduleName)
  {
    if (scene == null || string.IsNullOrEmpty(moduleName) || scene.GetAllModules() == null)
    {
      return null;
    }
    GameObject moduleObject = scene.GetModule(moduleName);
    return moduleObject != null ? moduleObject.GetComponent<Module>() : null;
  }
}
