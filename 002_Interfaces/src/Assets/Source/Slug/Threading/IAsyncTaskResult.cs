namespace Assets.Source.Slug.Threading
{
  /// <summary>
  /// The outcome of an async task.
  /// </summary>
  public interface IAsyncTaskResult
  {
  }

  /// <summary>
  /// The task succeeded.
  /// </summary>
  public interface IAsyncTaskSuccess : IAsyncTaskResult
  {
  }

  /// <summary>
  /// The task failed; Error says why.
  /// </summary>
  public interface IAsyncTaskFailure : IAsyncTaskResult
  {
    string Error { get; set; }
  }
}
