using Assets.Source.Repositories;

/// <summary>
/// A command's XML node and the scene repository it belongs to.
/// </summary>
public interface ICommandRepository
{
    XMLNode Node { get; set; }
    ISceneRepository SceneRepository { get; set; }
}
