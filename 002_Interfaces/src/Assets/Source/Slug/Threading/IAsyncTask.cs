namespace Assets.Source.Slug.Threading
{
  /// <summary>
  /// A loading step of a scene; its Result says whether it failed.
  /// </summary>
  public interface IAsyncTask
  {
  }
}
