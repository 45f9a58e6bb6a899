namespace RENVINEX.Interfaces.LoadingScreen
{
  /// <summary>
  /// A loading screen that shows a line of text.
  /// </summary>
  public interface ILoadingScreenTextProvider
  {
    void UpdateText(string text);
  }
}
