/*
 * Plays one audio clip through an AudioSource that it adds to its own game object during Init. The
 * clip is requested through PreloadManager using the media source and is set through SetAudio;
 * until then the playback methods return without effect. _isPlaying and _isPaused track state
 * across pauses, and a coroutine clears both once the source stops on its own.
 */
using System.Collections;
using UnityEngine;

public class MediaAudio : MediaComponent, IMediaPlayable
{
    private AudioSource _audioSource;
    private bool _isPaused;
    private bool _isPlaying;

    public override void Init(string mediaName, string mediaType)
    {
        base.Init(mediaName, mediaType);
        this._audioSource = InitializeAudioSource();
    }

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        this._audioSource = InitializeAudioSource();

        PreloadManager.Instance.LoadData(this.MediaSource, "MediaAudio", this, false);
    }

    public override void Load(string mediaSource, LoadCallbackDelegate callbackMethod)
    {
        this._LoadCallback = callbackMethod;
        this.SetMediaSource(mediaSource);

        PreloadManager.Instance.LoadData(this.MediaSource, "MediaAudio", this, false);
    }

    public void Play()
    {
        if (this._audioSource.clip == null)
        {
            return;
        }

        _audioSource.Play();
        this._isPaused = false;
        this._isPlaying = true;
        // The watcher is started by name so that Pause can stop it by the same name. Left running,
        // it would see isPlaying go false after a pause, clear _isPaused, and Resume would then do
        // nothing.
        StartCoroutine("Coroutine_CheckMediaAudioIsPlaying");
    }

    public void Pause()
    {
        if (this._audioSource.clip == null)
        {
            return;
        }

        if (_audioSource.isPlaying)
        {
            this._isPaused = true;
            _audioSource.Pause();
            StopCoroutine("Coroutine_CheckMediaAudioIsPlaying");
        }
    }

    public void Resume()
    {
        if (this._audioSource.clip == null)
        {
            return;
        }

        // Restarts playback only when Pause interrupted it, which is the only path that leaves
        // both flags true.
        if (this._isPaused && this._isPlaying)
        {
            Play();
        }
    }

    public void Stop()
    {
        if (this._audioSource.clip == null)
        {
            return;
        }

        this._isPaused = false;
        this._isPlaying = false;
        _audioSource.Stop();
    }

    public bool IsPlaying()
    {
        bool result = false;

        if (_audioSource.clip != null)
        {
            // A paused clip counts as playing, so callers treat a pause as still in progress.
            result = _audioSource.isPlaying || this._isPaused;
        }

        return result;
    }

    public void SetAudio(AudioClip audioClip)
    {
        _audioSource.clip = audioClip;
    }

    public void SetLoop(bool loop)
    {
        this._audioSource.loop = loop;
    }

    public void SetVolume(float volume)
    {
        this._audioSource.volume = volume;
    }

    public float GetDuration()
    {
        return this._audioSource.clip.length;
    }

    private IEnumerator Coroutine_CheckMediaAudioIsPlaying()
    {
        while (_audioSource.isPlaying)
        {
            yield return null;
        }

        this._isPlaying = false;
        this._isPaused = false;
    }

    void OnDisable()
    {
        // Disabling the object stops the clip and clears both flags.
        Stop();
    }

    void OnDestroy()
    {
        Stop();
        // The AudioSource was added by this component, so it is removed along with it.
        Destroy(this._audioSource);
    }

    private AudioSource InitializeAudioSource()
    {
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        return audioSource;
    }

    public void JumpTo(float time)
    {
        this._audioSource.time = time;
    }

    public void ResetJumped()
    {
        this._audioSource.time = 0;
    }

    public void Reset()
    {
        // Rewinds to the start and then stops, clearing both flags.
        ResetJumped();
        Stop();
    }

    public void SetPosition(float position)
    {
        
    }
}
