/*
 * Task results: an empty success marker, and a failure whose Message returns its Error text.
 */
using UnityEngine;

namespace Assets.Source.Slug.Threading
{
  public class AsyncTaskSuccess : IAsyncTaskSuccess
  {
  }

  public class AsyncTaskGenericFailure : IAsyncTaskFailure
  {
    public string Error { get; set; }

    public string Message
    {
      get { return Error; }
    }
  }
}
