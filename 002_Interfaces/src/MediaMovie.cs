/*
 * A media component for movies that wraps an IMovieTexture and extends it with extra features when
 * the texture is a VLC grid-cell texture. Init reads optional playback-rate bounds from the XML
 * and requests the movie through PreloadManager. SetTexture stores the texture, shows it on the
 * Module and applies any play request and volume saved before it arrived. Update pushes the saved
 * volume to the movie every frame. UpdateValue swaps the source at runtime, remembering whether
 * playback should resume.
 */
using UnityEngine;

public class MediaMovie : MediaComponent, IMediaPlayable, IValueComponentToModule
{
    private IMovieTexture _movie;
	private bool _isPaused = false;
	/// <summary>
	/// The volume to apply to the movie. It is kept so that a value set before the texture exists,
	/// or before a reload, is not lost.
	/// </summary>
	private float _volume = 1f;
    /// <summary>
    /// Set by UpdateValue from the playing state before a reload; SetTexture reads it to restart
    /// playback.
    /// </summary>
    private bool _playAgain;
    /// <summary>
    /// The bounds start fully open, from 0 to float.MaxValue, unless the XML sets minplaybackrate
    /// or maxplaybackrate.
    /// </summary>
    private float _minPlaybackRate = 0;
    private float _maxPlaybackRate = float.MaxValue;
    private float _playbackRate = 1f;

    public IMovieTexture Movie
    {
        get { return _movie; }
    }

    #region Constructor

    public override void Init(string mediaName, string mediaType)
    {
        base.Init(mediaName, mediaType);
    }

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        XMLPropertyAttributes mediaAttributes = XMLPropertyManager.getInstance.GetAttributes(mediaNode);
        if (mediaAttributes.HasAttribute("minplaybackrate"))
        {
            _minPlaybackRate = mediaAttributes.GetFloat("minplaybackrate");
        }

        if (mediaAttributes.HasAttribute("maxplaybackrate"))
        {
            _maxPlaybackRate = mediaAttributes.GetFloat("maxplaybackrate");
        }

        PreloadManager.Instance.LoadData(MediaSource, "MediaMovie", this, false);
    }
    #endregion

    #region MethodsVisitorInterface
    public override void Load(string mediaSource, LoadCallbackDelegate callbackMethod)
    {
        _LoadCallback = callbackMethod;

        SetMediaSource(mediaSource);

        PreloadManager.Instance.LoadData(MediaSource, "MediaMovie", this, false);
    }
    #endregion

    #region MethodOverrides

    /// <summary>
    /// Returns without storing the texture when no Module is present, so _movie stays unset and the
    /// playback calls stay no-ops.
    /// </summary>
    public virtual void SetTexture(IMovieTexture tex)
    {
        Module m = GetComponent<Module>();

        if (m == null)
        {
            return;
        }

        _movie = tex;
        m.SetTexture(_movie.GetTexture(), 0);
        if (_IsStereoMedia)
        {
            m.SetStereoMode(true, _StereoType);
        }

        tex.ModuleObject = gameObject;

        // playback may have been requested before we set the texture
        if (_playAgain && !IsPlaying())
        {
            Play();
            _playAgain = false;
        }

        // Only VLC textures report a playback rate; for others, _playbackRate keeps its previous
        // value.
        MovieTextureGridCellVLC movieVLC = _movie as MovieTextureGridCellVLC;
        if (movieVLC != null)
        {
            _playbackRate = movieVLC.GetCurrentPlaybackRate();
        }

        // SetVolume may be called earlier than SetTexture, so we save the volume value in the _volume.
        if (_volume != 1f)
        {
            _movie.SetVolume(_volume);
        }
    }

    public virtual void Play()
    {
        if (_movie == null)
        {
            return;
        }

        _movie.Play();
        _isPaused = false;
    }

    public virtual void Pause()
    {
        if (_movie == null)
        {
            return;
        }

        _movie.Pause();
        _isPaused = true;
    }

    public virtual void Stop()
    {
        if (_movie == null)
        {
            return;
        }

        _movie.Stop();
        _isPaused = false;
    }

    /// <summary>
    /// As in the other playable components, paused counts as playing.
    /// </summary>
    public bool IsPlaying()
    {
        return _movie != null && (_movie.IsPlaying() || _isPaused);
    }

    public virtual void SetLoop(bool bloop)
    {
        if (_movie == null)
        {
            return;
        }

        _movie.SetLoop(bloop);
    }

    /// <summary>
    /// The value is saved even when no movie exists yet, so SetTexture and Update can apply it
    /// later.
    /// </summary>
    public virtual void SetVolume(float fVolume)
    {
        // save the new volume to the _volume
        _volume = fVolume;

        if (_movie == null)
        {
            return;
        }

        _movie.SetVolume(fVolume);
    }

	/// <summary>
	/// Frees the movie's memory rather than only stopping it. The _movie reference is kept, so
	/// later calls still reach the freed texture.
	/// </summary>
	protected virtual void OnDisable()
    {
        if (_movie == null)
        {
            return;
        }

        _movie.StopAndFreeMemory();
        _isPaused = false;
    }

    /// <summary>
    /// Calls the movie directly, so it throws if no texture has been set.
    /// </summary>
    public virtual float GetDuration()
    {
        return _movie.GetDuration();
    }

    /// <summary>
    /// Because the saved volume is reapplied every frame, a volume set directly on the movie is
    /// overwritten on the next frame.
    /// </summary>
    private void Update()
    {
        if (_movie == null)
        {
            return;
        }

        _movie.Update();
        _movie.SetVolume(_volume);
    }
    #endregion

    /// <summary>
    /// Ignores values that are not strings or are empty. A path is converted the same way as XML
    /// sources and then passed to the movie's Reload. A texture must already be set, because _movie
    /// is used without a check.
    /// </summary>
    public void UpdateValue(object value)
    {
        if (!(value is string))
        {
            return;
        }

        string newMediaSource = value as string;
        if (string.IsNullOrEmpty(newMediaSource))
        {
            return;
        }

        newMediaSource = PreloadManager.Instance.ConvertMediaFilePath(newMediaSource, _SceneName);

        // Current volume and playing state are captured before the reload so that they can be
        // restored afterwards.
        _volume = _movie.GetVolume();
        _playAgain = IsPlaying();

        SetMediaSource(newMediaSource);
        _movie.Reload(newMediaSource);

        Debug.Log("reload");
    }

    public void SetValueComponent(ValueComponent comp)
    {
    }

    public string GetSceneName()
    {
        return _SceneName;
    }

    public void ToggleTeletext()
    {
        if (_movie is MovieTextureGridCellVLC)
        {
            (_movie as MovieTextureGridCellVLC).ToggleTeletext();
        }
    }

    public void SetTeletextPageByNumber(int number)
    {
        if (_movie is MovieTextureGridCellVLC)
        {
            (_movie as MovieTextureGridCellVLC).SetTeletextPageByNumber(number);
        }
    }

    public void SetTeletextPageByKey(string key)
    {
        if (_movie is MovieTextureGridCellVLC)
        {
            (_movie as MovieTextureGridCellVLC).SetTeletextPageByKey(key);
        }
    }

    /// <summary>
    /// Applies the factor only if the resulting rate stays within bounds. For example, a rate of 1
    /// with a factor of 2 and a maximum of 1.5 gives 2, which is rejected. After a change, the rate
    /// is read back from the movie.
    /// </summary>
    public void ChangePlaybackRate(float factor)
    {
        MovieTextureGridCellVLC movie = _movie as MovieTextureGridCellVLC;

        if (movie != null)
        {
            float newRate = _playbackRate * factor;

            if (newRate >= _minPlaybackRate && newRate <= _maxPlaybackRate)
            {
                movie.ChangePlaybackRate(factor);
                _playbackRate = movie.GetCurrentPlaybackRate();
            }
        }
    }

    /// <summary>
    /// Sets an absolute rate if it lies within the bounds, then caches the rate the movie actually
    /// reports.
    /// </summary>
    public void SetPlaybackRate(float value)
    {
        MovieTextureGridCellVLC movie = _movie as MovieTextureGridCellVLC;

        if (movie != null)
        {
            if (value >= _minPlaybackRate && value <= _maxPlaybackRate)
            {
                movie.SetPlaybackRate(value);
                _playbackRate = movie.GetCurrentPlaybackRate();
            }
        }
    }

    /// <summary>
    /// Returns the cached rate, which changes only in SetTexture and the two rate setters.
    /// </summary>
    public float GetCurrentPlaybackRate()
    {
        return _playbackRate;
    }

	/// <summary>
	/// Like the jump, reset and position members below, this calls the movie without a null check
	/// and needs a texture to be set.
	/// </summary>
	public float GetPlayPosition()
    {
        return _movie.GetPlayPosition();
	}

    public void SetNativeVLCWindowPosition(int x, int y)
    {
        if (_movie is MovieTextureGridCellVLC)
        {
            (_movie as MovieTextureGridCellVLC).SetNativeVLCWindowPosition(x, y);
        }
    }

    public void SetNativeVLCWindowSize(int w, int h)
    {
        if (_movie is MovieTextureGridCellVLC)
        {
            (_movie as MovieTextureGridCellVLC).SetNativeVLCWindowSize(w, h);
        }
    }

    #region FakeMedia
    public virtual void JumpTo(float time)
    {
		_movie.JumpTo (time);
    }
	
    public void ResetJumped()
    {
		_movie.ResetJumped ();
    }
    #endregion

    public void Reset()
    {
        _movie.Reset();
    }

    public void SetPosition(float position)
    {
        _movie.SetPosition(position);
    }
}
