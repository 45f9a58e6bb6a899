/*
 * Fetches the PlayerBase on the same GameObject and starts playback at once in Start; Play, Pause,
 * Stop and Resume are forwarded to it, while Load, Unload and Reload do nothing.
 */
using UnityEngine;

public class DefaultController : MonoBehaviour, IController
{
    PlayerBase _playerBase;

    private void Start()
    {
        _playerBase = GetComponent<PlayerBase>();
        Play();
    }
    #region Implemented IController
    public void Play()
    {
        _playerBase.Play();
    }
    public void Pause()
    {
        _playerBase.Pause();
    }
    public void Stop()
    {
        _playerBase.Stop();
    }
    public void Resume()
    {
        _playerBase.Resume();
    }
    public void Load()
    {
    }
    public void Unload()
    {
    }

    public void Reload()
    {
    }
    #endregion
}
