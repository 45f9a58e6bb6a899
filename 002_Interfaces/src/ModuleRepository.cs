/*
 * A plain holder that pairs an XML node with a scene repository through two settable properties.
 */
using Assets.Source.Repositories;

/// <summary>
/// Module repository.
/// </summary>
internal class ModuleRepository : IModuleRepository
{
	public XMLNode Node { get; set; }
	public ISceneRepository SceneRepository { get; set; }
}
