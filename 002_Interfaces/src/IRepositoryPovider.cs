using Assets.Source.Repositories;

/// <summary>
/// A scene that creates the repository it is loaded from.
/// </summary>
public interface IRepositoryPovider
{
  IAsyncRepository CreateRepository();
}
