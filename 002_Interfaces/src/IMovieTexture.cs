/*
 * Contract between a module and the backend that plays a movie into its texture, with a load
 * coroutine, playback controls, seeking, volume and a way to report a missing media source.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A movie source that plays into a texture of a module.
/// </summary>
public interface IMovieTexture
{
    GameObject ModuleObject { get; set; }
    Texture GetTexture();
    void Play();
    void Pause();
    void Stop();
    void StopAndFreeMemory();
    void Unload();
    void Update();
    float GetDuration();
    bool IsPlaying();
    void SetLoop(bool loop);
    void SetVolume(float volume);
    float GetVolume();
    MediaNotFoundException GetMediaNotFoundException();
    /// <summary>
    /// In MovieTextureGridCellVLC, IsLoaded turns true even when loading fails; the failure is read
    /// from GetMediaNotFoundException.
    /// </summary>
    IEnumerator Load(string sourceFile);
    void Reload(string sourceFile);
    bool IsLoaded();
    void JumpTo(float time);
    void ResetJumped();
    void Reset();
    float GetPlayPosition();
    void SetPosition(float position);
}
