/*
 * Wraps a coroutine job. Run starts the worker on the shared Coroutiner and passes this task in,
 * so the worker can set Result. ReportError then publishes the failure as a scene error and writes
 * it to the player log.
 */
using System.Collections;
using UnityEngine;


namespace Assets.Source.Slug.Threading
{
  public class AsyncTask : IAsyncTask
  {
    private string _sceneName;
    private readonly System.Func<AsyncTask, IEnumerator> _worker;

    public AsyncTask(string sceneName = "")
    {
      this._sceneName = sceneName;
      // Result starts as a success, so a worker that never sets it counts as succeeded.
      Result = new AsyncTaskSuccess();
    }

    public string SceneName
    {
      get { return _sceneName; }
      set { _sceneName = value; }
    }

    public IAsyncTaskResult Result { get; set; }

    public Coroutine Run(System.Func<AsyncTask, IEnumerator> worker)
    {
      // The worker is called right away to build the enumerator that the coroutine runs.
      return Coroutiner.Instance.StartCoroutine(worker(this));
    }

    public void ReportError()
    {
      // This cast throws if Result is not a failure, so call this only after a worker has set one.
      IAsyncTaskFailure failure = (IAsyncTaskFailure)Result;

      PlayerErrorMessage message = new PlayerErrorMessage()
      {
        Error = PlayerErrorMessage.ErrorType.SceneError,
        ErrorMessage = failure.Error,
      };

      EventAggregator.Instance.Publish (message);

      string logEntry = string.Format ("ErrorType: {0}. Message: {1}.", message.Error, message.ErrorMessage);
      PlayerLogfileHandler.Instance.LogError(logEntry, typeof(AsyncTask).Name);
    }
  }
}
