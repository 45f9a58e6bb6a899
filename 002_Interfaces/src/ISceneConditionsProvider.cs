/// <summary>
/// A scene whose conditions say whether it plays now.
/// </summary>
public interface ISceneConditionsProvider
{
  bool IsValid();
}
