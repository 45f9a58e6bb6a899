using Assets.Source.Repositories;

/// <summary>
/// A scene that takes its content from a loaded repository.
/// </summary>
public interface ISceneLoadable
{
  void Init(IRepository repository);
  void Unload();
}
