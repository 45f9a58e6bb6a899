/*
 * Plays video through the VideoTexturePlugin library behind the IMovieTexture interface. Load
 * initializes the plugin, creates a VideoTexture and hooks its open, load and close events. For
 * local files it then waits in CoLoadMovie until those events report a result, while link sources
 * are only opened when Play runs CoStartPlaying. CoUpdatePlugin then runs once per frame for the
 * life of the movie, issuing render events and reconciling the _isPlaying and _tryToPlay flags
 * with what the plugin reports. Unload nulls the movie, which ends that loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VideoTexturePlugin;

/// <summary>
/// MovieTexture PlayingClass (Video/Sound) for VLC.
/// </summary>
public class MovieTextureVLC : IMovieTexture
{
    private VideoTexture _movie;

    private bool _isLoaded;

    private MediaNotFoundException _mediaNotFoundException;

    private bool _isLooped;

    private bool _isPlaying;
    private bool _tryToPlay;
    private string _sourceFile;
    private VideoInput _videoInput;

    private bool _isTextureCreated;

    private bool _jumped;

    private string _initializingParameterString;
    private string[] _commandLineArgs;

    /// <summary>
    /// Both option sets are read from ConfigManager once per instance, before any Load call uses
    /// them.
    /// </summary>
    public MovieTextureVLC()
    {
        _initializingParameterString = SetInitializingParameterString();
        _commandLineArgs = SetCommandLineArgsStringArray();
    }

    public GameObject ModuleObject { get; set; }

    private string SetInitializingParameterString()
    {
        // A configured VLCInitializingParameters value replaces this whole default string rather
        // than adding to it.
        string initializingParameterString = "--video-filter=transform --transform-type=vflip";
        if (ConfigManager.Instance.HasProperty("VLCInitializingParameters"))
        {
            initializingParameterString = ConfigManager.Instance.GetString("VLCInitializingParameters");
        }
        return initializingParameterString;
    }
    private string[] SetCommandLineArgsStringArray()
    {
        // The array must hold exactly four entries because CoLoadMovie indexes it with the
        // VideoInput value; a configured list split on ';' with any other count is ignored and
        // these defaults stay.
        string[] commandLineArgs = new [] { ":file-caching=300", ":network-caching=300", ":live-caching=300", ":file-caching=0" };
        if (ConfigManager.Instance.HasProperty("VLCCommandLineArgs"))
        {
            List<string> commandLineList = ConfigManager.Instance.GetStringListBySeparator("VLCCommandLineArgs", ';');
            if (commandLineList.Count == 4)
            {
                commandLineArgs = commandLineList.ToArray();
            }
        }
        return commandLineArgs;
    }

    public Texture GetTexture()
    {
        return _movie.GetTexture();
    }

    public void SetAudioSource(AudioSource source)
    {

    }

    public void Play()
    {
        if (_movie == null)
        {
            return;
        }
        // This checks the plugin's own state, not IsPlaying, so a request that the plugin has not
        // yet confirmed can be issued again.
        if (_movie.IsPlaying())
        {
            return;
        }

        // _tryToPlay marks a request the plugin has not yet confirmed, and CoUpdatePlugin clears
        // it once the plugin reports playing. Clearing _jumped lets CoStartPlaying call Play.
        _isPlaying = true;
        _tryToPlay = true;
        _jumped = false;
        Coroutiner.Instance.StartCoroutine(CoStartPlaying());
    }

    private IEnumerator CoStartPlaying()
    {
        // Link sources are opened again on every play because Load never opens them and Stop
        // clears _isLoaded for them; files are opened here only when not yet loaded.
        if (!_isLoaded || _videoInput == VideoInput.Link)
        {
            yield return Coroutiner.Instance.StartNonMonoCoroutine(CoLoadMovie());
        }
        // A JumpTo during the wait sets _jumped, and then the movie is left unstarted.
        if (!_jumped)
        {
            _movie.Play();
        }
    }

    public float GetDuration()
    {
        // The plugin value is divided by 1000, the inverse of the scaling in JumpTo, so 90000
        // becomes 90.0.
        return (_movie.GetDuration() / 1000.0f);
    }

    public void Pause()
    {
        if (_movie == null)
        {
            return;
        }
        if (!_movie.IsPlaying())
        {
            return;
        }
        _movie.Pause();
        _isPlaying = false;
        _tryToPlay = false;
    }

    public void Stop()
    {
        if (_movie == null)
        {
            return;
        }
        // Only the local flag is cleared here; the plugin's own loop setting from SetLoop is not
        // changed.
        _isLooped = false;
        _movie.Stop();
        _isPlaying = false;
        _tryToPlay = false;
        _jumped = false;
        if (_videoInput == VideoInput.Link)
        {
            _isLoaded = false;
        }
    }

    public bool IsPlaying()
    {
        if (_movie == null)
        {
            return false;
        }
        // This is true while a play request is pending, before the plugin reports playing, and
        // across the restart of a looped video.
        return _isPlaying || _tryToPlay;
    }

    public void SetLoop(bool bloop)
    {
        _isLooped = bloop;
        _movie.LoopVideo(bloop);
    }

    public MediaNotFoundException GetMediaNotFoundException()
    {
        return _mediaNotFoundException;
    }

    public void SetVolume(float fVolume)
    {
        if (_movie == null)
        {
            return;
        }
        // Volume runs from 0 to 1 outside and from 0 to 100 in the plugin, which only moves by
        // relative steps. For example, 0.5 becomes 50, and with 30 current IncreaseVolume(20) is
        // called. The difference is truncated, so 0.555 against 30 steps by 25.
        fVolume *= 100.0f;
        float currentVolume = _movie.GetVolume();
        if (currentVolume < fVolume)
        {
            _movie.IncreaseVolume((int)(fVolume - currentVolume));
        }
        else
        {
            _movie.DecreaseVolume((int)(currentVolume - fVolume));
        }
    }

    public float GetVolume()
    {
        if (_movie == null)
        {
            return 1.0f;
        }
        float currentVolume = _movie.GetVolume();
        // A negative plugin reading is reported as full volume; otherwise a reading of 80 becomes
        // 0.8.
        if (currentVolume < 0.0f)
        {
            return 1.0f;
        }
        return (currentVolume / 100.0f);
    }

    public IEnumerator Load(string sourceFile)
    {
        // Plugin setup uses the options read in the constructor. Each call also creates a fresh
        // VideoTexture with its own event handlers.
        VideoTexturePlugin.Plugin.Initialize(_initializingParameterString);
        CheckGraphicsDeviceVersion();

        _isPlaying = false;
        _tryToPlay = false;

        // Create object
        _movie = new VideoTexture();

        _movie.OnVideoOpened += HandleOnVideoOpened;
        _movie.OnVideoLoaded += HandleOnVideoLoaded;
        _movie.OnVideoClosed += HandleOnVideoClosed;

        _videoInput = VideoInput.File;
        if (sourceFile.StartsWith("file:///"))
        {
            sourceFile = new System.Uri(sourceFile).LocalPath;
        }
        if (PathGenerator.Instance.IsPathLink(sourceFile))
        {
            _videoInput = VideoInput.Link;
        }

        _sourceFile = sourceFile;
        // Link sources are marked loaded without opening, and CoStartPlaying opens them on Play.
        // Files are opened now, and Load waits for the result.
        if (_videoInput == VideoInput.Link)
        {
            _isLoaded = true;
        }
        else
        {
            yield return Coroutiner.Instance.StartCoroutine(CoLoadMovie());
        }

        // This starts last, so the per-frame loop only begins once the movie object exists and,
        // for files, has finished loading.
        Coroutiner.Instance.StartNonMonoCoroutine(CoUpdatePlugin());
    }

    public void Reload(string sourceFile)
    {
        // Source resolution is the same as in Load, but this reuses the existing VideoTexture and
        // its handlers and does not wait for the open to finish.
        Stop();
        _videoInput = VideoInput.File;
        if (sourceFile.StartsWith("file:///"))
        {
            sourceFile = new System.Uri(sourceFile).LocalPath;
        }
        if (PathGenerator.Instance.IsPathLink(sourceFile))
        {
            _videoInput = VideoInput.Link;
        }

        _sourceFile = sourceFile;
        if (_videoInput == VideoInput.Link)
        {
            _isLoaded = true;
        }
        else
        {
            Coroutiner.Instance.StartCoroutine(CoLoadMovie());
        }
    }

    /// <summary>
    /// Closing, for example through StopAndFreeMemory, marks the movie unloaded, so the next
    /// CoStartPlaying opens it again.
    /// </summary>
    private void HandleOnVideoClosed(VideoTextureEventArgs e)
    {
        _isLoaded = false;
    }
	
    private IEnumerator CoLoadMovie()
    {
        // The caching option is picked by the VideoInput value, which is why the argument array
        // needs four entries.
        _movie.Open(_videoInput, _sourceFile, _commandLineArgs[(int)_videoInput], true);

        // Waits for both the plugin and the event handlers; a failed open or load sets _isLoaded and
        // _mediaNotFoundException, so this loop also ends on errors.
        while((!_movie.IsLoaded() && _mediaNotFoundException == null) || !_isLoaded)
        {
            // Render events are issued each frame while waiting, since during the wait in Load the
            // CoUpdatePlugin loop has not started yet.
            yield return HighPerformance.WaitForEndOfFrame;
            UpdatePlugin();
        }
    }

    private void HandleOnVideoOpened(VideoTextureEventArgs e)
    {
        if (e.Result != ReturnCode.Ok)
        {
            // _isLoaded is set on failure too, so the wait in CoLoadMovie ends; callers tell
            // failure apart through GetMediaNotFoundException.
            _mediaNotFoundException = new MediaNotFoundException("Could not open video file: " + _sourceFile);

            _isLoaded = true;
        }
    }

    private void HandleOnVideoLoaded(VideoTextureEventArgs e)
    {
        if (e.Result == ReturnCode.Ok)
        {
            // The texture is created once per instance, at the width and height the plugin
            // reports.
            if (!_isTextureCreated)
            {
                _movie.CreateTexture(_movie.GetWidth(), _movie.GetHeight());

                if (_videoInput == VideoInput.Link)
                {
                    // Link sources are opened only on Play, so the new texture is handed to the
                    // Module component here at index 0.
                    ModuleObject.GetComponent<Module>().SetTexture(_movie.GetTexture(), 0);
                }
            }
            _isTextureCreated = true;
        }
        else
        {
            _mediaNotFoundException = new MediaNotFoundException("Could not load video file: " + _sourceFile);
            _mediaNotFoundException.Data.Add("SourceFile", _sourceFile);
        }
        _isLoaded = true;
    }

    private void UpdatePlugin()
    {
        GL.IssuePluginEvent(_movie.GetId());
    }

    private IEnumerator CoUpdatePlugin()
    {
        while (true)
        {
            yield return HighPerformance.WaitForEndOfFrame;
            // Unload sets _movie to null, which is the only exit from this loop.
            if (_movie == null)
            {
                break;
            }

            // Events also flow after a jump, so they keep going while paused after JumpTo.
            if (_isPlaying || _jumped)
            {
                UpdatePlugin();
            }

            // While the plugin plays, the pending request is cleared unless the video loops. When
            // the plugin stops, _isPlaying takes the value of _tryToPlay. A non-looped video
            // therefore ends with both flags false, while a looped one keeps _tryToPlay true, so
            // IsPlaying stays true through the restart.
            if (_movie.IsPlaying())
            {
                _tryToPlay = _isLooped;
            }
            else
            {
                _isPlaying = _tryToPlay;
            }
        }
    }

    void CheckGraphicsDeviceVersion()
    {
        if (!SystemInfo.graphicsDeviceVersion.Contains("Direct3D 9"))
        {
        }
    }

    public bool IsLoaded()
    {
        return _isLoaded;
    }

    public void StopAndFreeMemory()
    {
        // This closes the plugin movie but keeps the object, so Unload or a later Play can still
        // use it; HandleOnVideoClosed then clears _isLoaded.
        if (_movie == null || !_movie.IsOpen)
        {
            return;
        }
        _movie.Stop();
        _movie.Close();
    }

    public void Unload()
    {
        if (_movie == null)
        {
            return;
        }
        // A movie closed by StopAndFreeMemory or never opened is released too, which ends
        // CoUpdatePlugin.
        if (_movie.IsOpen)
        {
            _movie.Stop();
            _movie.Close();
        }
        _movie = null;
        ModuleObject = null;
    }

    public void JumpTo(float time)
    {
        // Seconds are scaled by 1000 and truncated, so 2.5 becomes 2500. _jumped keeps
        // CoUpdatePlugin issuing events and stops a pending CoStartPlaying from calling Play.
        _movie.SetTime( (long) (time * 1000.0f));
        _jumped = true;
    }

    public void ResetJumped()
    {
        _jumped = false;
    }

    public void Reset()
    {
        // Order matters here: the jump sets _jumped, Pause then halts a playing movie, and only
        // then is _jumped cleared so render events stop.
        JumpTo(0);
        Pause();
        ResetJumped();
    }

    public float GetPlayPosition()
    {
        return _movie.GetPosition();
    }

    public  void SetPosition(float position)
    {
        _movie.SetPosition(position);
    }

    public void Update()
    {
        //nothing for now - needed for gif movie
    }
}
