using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// MovieTexture PlayingClass (Video/Sound) for Unity.
/// </summary>
public class MovieTextureUnity : IMovieTexture
{
    /// <summary>
    /// Created by the data loader in Load; stays null until loading succeeds, so most members
    /// return early while it is null.
    /// </summary>
    private MovieTexture _movie;
    /// <summary>
    /// Sound track of the movie, played through its own AudioSource alongside the texture.
    /// </summary>
    private AudioSource _movieSound;

    private bool _isLoaded;
    private bool _isPlaying;
    /// <summary>
    /// Set by Reload so that Load reuses the existing AudioSource instead of adding another one.
    /// </summary>
    private bool _isReloading;

    /// <summary>
    /// Filled only when loading fails; callers read it through GetMediaNotFoundException.
    /// </summary>
    private MediaNotFoundException _mediaNotFoundException;
    private float _startTime;

    private GameObject _moduleObject;
    
    public MovieTextureUnity()
    {
    }

    public GameObject ModuleObject
    {
        get { return _moduleObject; }
        set { _moduleObject = value; }
    }

    public Texture GetTexture()
    {
        return _movie;
    }

    /// <summary>
    /// Starts the playing of the movie. It plays from the current position.
    /// </summary>
    public void Play()
    {
        // Play, Pause and Stop can be called before loading has finished, so a missing movie is
        // silently ignored.
        if (_movie == null)
        {
            return;
        }
        // Returning here keeps a second Play call from resetting _startTime while the movie runs.
        if (IsPlaying())
        {
            return;
        }
        _startTime = Time.realtimeSinceStartup;
        _movie.Play();
        _isPlaying = true;
        // The sound is started after the texture so both begin in the same frame; there is no
        // sound source after a failed load.
        if (_movieSound != null)
        {
            _movieSound.Play();
        }
    }

    /// <summary>
    /// Stops the playing of the movie. It can restarted from the current position.
    /// </summary>
    public void Pause()
    {
        if (_movie == null)
        {
            return;
        }
        if (!IsPlaying())
        {
            return;
        }
        _movie.Pause();
        if (_movieSound != null)
        {
            _movieSound.Pause();
        }
    }

    /// <summary>
    /// Stops the playing of the movie. It was be restarted at the beginning.
    /// </summary>
    public void Stop()
    {
        if (_movie == null)
        {
            return;
        }
        _movie.Stop();
        _isPlaying = false;
        if (_movieSound != null)
        {
            _movieSound.Stop();
        }
    }

    /// <summary>
    /// Return the duration of the movie.
    /// </summary>
    /// <returns></returns>
    public float GetDuration()
    {
        // Throws if the movie has not been loaded yet.
        return (_movie.duration);
    }

    public bool IsPlaying()
    {
        if (_movie == null)
        {
            return false;
        }
        return _movie.isPlaying;
    }
    public void SetLoop(bool bloop)
    {
        if (_movie == null)
        {
            return;
        }
        _movie.loop = bloop;
    }

    public void SetVolume(float fVolume)
    {
        if (_movieSound == null)
        {
            return;
        }
        _movieSound.volume = fVolume;
    }

    public float GetVolume()
    {
        if (_movieSound == null)
        {
            // Without a sound source, full volume (1.0) is reported.
            return 1.0f;
        }
        return _movieSound.volume;
    }

    public MediaNotFoundException GetMediaNotFoundException()
    {
        return _mediaNotFoundException;
    }

    /// <summary>
    /// Loader Method for Load in another programm. Load a movie by yourself. In Unity the movie is loaded by a assetBundle, so the videofile is convert into a ogv file.
    /// It can be load in any other C# Script in this Programm. I taken the loader of the hole framework to test this Script.
    /// </summary>
    /// <param name="SourceFile">String Source path of the videofile.</param>
    /// <returns></returns>
    public IEnumerator Load(string SourceFile)
    {
    	// Playback state is cleared first, so IsPlaying-based logic does not see the previous
    	// movie while the new one loads.
    	_isPlaying = false;
        Debug.Log("LOAD MOVIE: " + SourceFile);
        var dataLoadingTask = new DataLoadingTask(SourceFile, DataLoadingTask.DataType.MovieTexture);
        while (!dataLoadingTask.IsDone)
        {
            yield return null;
        }
        // A failed load still sets _isLoaded, so callers waiting on IsLoaded stop waiting and must
        // check GetMediaNotFoundException.
        if(!(string.IsNullOrEmpty(dataLoadingTask.Error)))
        {
            _mediaNotFoundException = new MediaNotFoundException("Could not load video file: " + SourceFile);
            _mediaNotFoundException.Data.Add("SourceFile", SourceFile);
            _mediaNotFoundException.Data.Add("DataLoadingTask", dataLoadingTask.Error);
            _isLoaded = true;
            yield break;
        }
        
        _movie = dataLoadingTask.MovieTexture;
        // Video texture always repeats. Must for 3D media and looks better even for 2D media.
        _movie.wrapMode = TextureWrapMode.Repeat;
        
        // Wait until movie is ready
        while (!_movie.isReadyToPlay)
        {
            yield return null;
        }

        // On the first load, or when no AudioSource exists yet, a shared "AudioObject" is found or
        // created and a new AudioSource is added to it; each instance adds its own source to that object.
        if (!_isReloading || _movieSound == null)
        {
            GameObject audioObj = GameObject.Find("AudioObject");
            if (audioObj == null)
            {
                audioObj = new GameObject("AudioObject");
            }
           
            _movieSound = audioObj.AddComponent<AudioSource>();
            _movieSound.playOnAwake = false;
            // 0 makes the sound fully 2D, so its volume does not depend on the camera position.
            _movieSound.spatialBlend = 0.0f;
        }
        
        // Runs on reloads as well, so the existing AudioSource gets the new movie's clip.
        _movieSound.clip = _movie.audioClip;

        _isReloading = false;
        _isLoaded = true;
    }

    public void Reload(string sourceFile)
    {
        // The old movie is stopped and destroyed before the new one is loaded; loading runs as a
        // coroutine, so IsLoaded may still be true from the previous movie until it finishes.
        Stop();
        UnityEngine.Object.Destroy(_movie);
        _isReloading = true;
        Coroutiner.Instance.StartNonMonoCoroutine(Load(sourceFile));
    }

    public bool IsLoaded()
    {
        return _isLoaded;
    }

    public void StopAndFreeMemory()
    {
        Stop();
    }

    public void Unload()
    {
        // Destroys the clip and the AudioSource, but the shared "AudioObject" itself is left in
        // the scene.
        UnityEngine.Object.Destroy(_movie);
        if (_movieSound != null)
        {
            UnityEngine.Object.Destroy(_movieSound.clip);
            UnityEngine.Object.Destroy(_movieSound);
        }
        _movie = null;
        _movieSound = null;
        ModuleObject = null;
        _isLoaded = false;
    }

    public void JumpTo(float time)
    {
        return;
    }

    public void ResetJumped()
    {
        return;
    }

    public void Reset()
    {
        return;
    }

    public float GetPlayPosition ()
    {
        return 0;
    }

    public void SetPosition ( float position )
    {
        return;
    }

    public void Update()
    {
        //nothing for now - needed for gif movie
    }
}
