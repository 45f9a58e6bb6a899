using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Creates, loads, plays and stops the sub-scenes of one scene.
/// </summary>
public interface ISceneManager
{
  IScene CreateScene(string sceneName);
  IScene CreateSceneGroup(int chainedCount, List<string> sceneNames);
  void LoadScene(IScene scene);
  void PlayScene(IScene scene);
  void StopScene(IScene scene);
  IEnumerator ReloadScenes(List<IScene> updateList);
}
