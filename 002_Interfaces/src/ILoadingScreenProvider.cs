/// <summary>
/// Is told when loading starts and ends, to show and hide the loading screen.
/// </summary>
public interface ILoadingScreenProvider
{
  void OnStartLoading();
  void OnEndLoading();
}
