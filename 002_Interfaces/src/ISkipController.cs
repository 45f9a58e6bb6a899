/// <summary>
/// Lets the player jump to a sub-scene, end a scene at once or leave it idle.
/// </summary>
public interface ISkipController
{
  void SetSubSceneID(IScene scene);
  void SetForceQuit();
  void AndGoIdle();
}
