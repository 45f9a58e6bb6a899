/// <summary>
/// A media component that can be played, paused and stopped (movie, audio, external player).
/// </summary>
public interface IMediaPlayable
{
  void Play();
  void Pause();
  void Stop();
  bool IsPlaying();
  void SetLoop(bool loop);
  void SetVolume(float volume);
  float GetDuration();
}
