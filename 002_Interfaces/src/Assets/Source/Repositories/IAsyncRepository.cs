using System.Collections;
using Assets.Source.Slug.Threading;

namespace Assets.Source.Repositories
{
    /// <summary>
    /// A repository that loads itself as a coroutine and reports through the task's Result.
    /// </summary>
    public interface IAsyncRepository : IRepository
    {
        IEnumerator LoadAsync(AsyncTask task);
    }
}
