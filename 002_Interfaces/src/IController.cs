/// <summary>
/// Drives the player: play, pause, stop and reload.
/// </summary>
public interface IController
{
  void Play();
  void Pause();
  void Stop();
  void Resume();
  void Load();
  void Unload();
  void Reload();
}
