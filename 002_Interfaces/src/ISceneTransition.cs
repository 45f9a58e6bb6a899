/// <summary>
/// A transition played when a scene is entered or left.
/// </summary>
public interface ISceneTransition
{
  void Start();
  bool IsRunning();
}
