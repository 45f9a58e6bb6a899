using Assets.Source.Repositories;

/// <summary>
/// A module's XML node and the scene repository it belongs to.
/// </summary>
public interface IModuleRepository
{
    XMLNode Node { get; set; }
    ISceneRepository SceneRepository { get; set; }
}
