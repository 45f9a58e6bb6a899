namespace Assets.Source.Repositories
{
    /// <summary>
    /// Holds what was loaded for a scene.
    /// </summary>
    public interface IRepository
    {
        void SendReloadedModuleNames();
    }
}
