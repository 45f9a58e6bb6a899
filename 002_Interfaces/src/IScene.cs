/*
 * Declares a disposable node of the scene tree that knows its Parent, its SceneManager, its level
 * and its rights and UI flow settings. It takes lifecycle calls for itself, where OnEnter and
 * OnLeave hand back a SceneState and OnSkip an ISkipController. Matching Child methods take a
 * child's SceneState or the child scene itself. Transitions, painting into a display list, module
 * lookup and sequence triggers are part of the same contract.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the scene tree: the player itself, a scene or a scene group.
/// </summary>
public interface IScene : IDisposable
{
  bool IsLoaded { get; set; }
  int Level { get; set; }
  Dictionary<string, string> Rights { get; set; }
  Dictionary<string, Dictionary<string, string>> UIFlowElements { get; set; }
  string UIFlowType { get; set; }
  string UIFlowDefaultModule { get; set; }
  bool UIFlowRememberPosition { get; set; }
  string ModuleInFocus { get; set; }
  ISceneManager SceneManager { get; set; }
  IScene Parent { get; set; }
  string Name { get; }
  GameObject GameObject { get; }

  void UnloadAll();
  void SetSubScene(IScene scene = null);
  /// <summary>
  /// The caller passes in the list by ref; the scenes found for the given names are meant to be
  /// added to it.
  /// </summary>
  void GetScenesByName(IList<string> sceneNames, ref List<IScene> updateList);
  IScene GetChildSceneByName(string sceneName);
  List<IScene> ClearChildScenes();
  IScene GetActiveScene();
  IScene GetCurrentSubScene();

  SceneState OnEnter();
  void OnUpdate();
  SceneState OnLeave();
  void OnPause();
  void OnResume();
  void OnEnd();
  ISkipController OnSkip();
  void OnPaint(GC2dDisplaylist displaylist);
  void RequestEnd(bool fadeOut);
  bool IsRunning();

  void OnEnterChild(SceneState state);
  void OnUpdateChild(IScene scene);
  void OnLeaveChild(SceneState state);
  void OnEndChild(IScene scene);
  void OnAddChild(IScene scene);

  bool IsTransitionInRunning();
  bool IsTransitionOutRunning();
  void TransitionComplete(ISceneTransition transition);
  void CheckGlobalCommands();

  GameObject GetModule(string moduleName);
  void AddSequenceTrigger(ISequenceTrigger trigger);

  float GetTimePassed();
  bool IsActive();
  void OnScreenSizeChanged();
  void UpdateValidCondition();
}
