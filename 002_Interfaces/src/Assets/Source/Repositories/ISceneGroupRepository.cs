namespace Assets.Source.Repositories
{
    /// <summary>
    /// Loads the sub-scenes of a scene group.
    /// </summary>
    public interface ISceneGroupRepository : IAsyncRepository
    {
    }
}
