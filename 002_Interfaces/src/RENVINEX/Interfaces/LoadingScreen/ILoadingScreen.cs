// The loading-screen types are named plainly by PlayerBase, LoadingScreen, LoadingScreenManager and
// three of the screens, and by their full name in RotatingImageWithTextScreen: one declaration serves both.
global using RENVINEX.Interfaces.LoadingScreen;
using UnityEngine;

namespace RENVINEX.Interfaces.LoadingScreen
{
  /// <summary>
  /// A screen shown while scenes load.
  /// </summary>
  public interface ILoadingScreen
  {
    void Show();
    void Hide();
    bool LoadingScreenTimerExpired();
    void Run();
    void SetLoadingFinished();
    void SetLoadingScreenImagePath(string path);
    void SetLoadingScreenIndicatorPath(string path);
    void SetLoadingScreenTime(float time);
    void SetLoadingScreenFadeTime(float time);
    void SetLoadingScreenIndicatorPosition(Vector2 position);
  }
}
