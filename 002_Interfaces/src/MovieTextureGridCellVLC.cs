using System;
using System.Collections;
using System.IO;
using UnityEngine;
using VLCTexture;
using VLCTexture.Plugin;
using VLCTexture.Plugin.States;

/// <summary>
/// The default movie backend (config EnforcedGridCellVLCTexture absent or true). On desktop a
/// VLCTexture.TelvoLin component plays the source and hands each new frame texture to the module;
/// on Android the activity's own VLC player (GCNativeVLC) draws onto a native surface, whose
/// size and position are the "native window" of SetNativeVLCWindowSize/Position.
/// The shared GCMoviePlugin is created on first use when the scene has none; its VLC arguments
/// come from config VLCInitializingParameters (space separated), else a vertical flip is used.
/// </summary>
public class MovieTextureGridCellVLC : IMovieTexture
{
    // libvlc_teletext_key_e: the page numbers that stand for the coloured and index keys.
    private const int TeletextKeyRed = 'r' << 16;
    private const int TeletextKeyGreen = 'g' << 16;
    private const int TeletextKeyYellow = 'y' << 16;
    private const int TeletextKeyBlue = 'b' << 16;
    private const int TeletextKeyIndex = 'i' << 16;

    private static int _instanceCounter;

    private TelvoLin _player;
    private GameObject _playerObject;
    private GCNativeVLC _native;
    private Texture _texture;
    private Texture2D _placeholder;

    private string _sourceFile;
    private bool _isLoaded;
    private MediaNotFoundException _mediaNotFoundException;

    private bool _playRequested;
    private bool _paused;
    private bool _loop;
    private float _volume = 1f;
    private float _playbackRate = 1f;

    public GameObject ModuleObject { get; set; }

    private static bool IsAndroid
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    #region Loading

    public IEnumerator Load(string sourceFile)
    {
        _isLoaded = false;
        _mediaNotFoundException = null;
        _sourceFile = sourceFile;

        if (IsAndroid)
        {
            try
            {
                _native = GCNativeVLC.getInstance;
                _native.SetUrl(sourceFile);
            }
            catch (Exception e)
            {
                Fail("Could not open video " + sourceFile + " on the native VLC player: " + e.Message);
            }
            _isLoaded = true;
            yield break;
        }

        string error;
        if (!EnsurePlugin(out error))
        {
            Fail(error);
            _isLoaded = true;
            yield break;
        }

        _playerObject = new GameObject("MovieTextureGridCellVLC" + (++_instanceCounter));
        UnityEngine.Object.DontDestroyOnLoad(_playerObject);
        _player = _playerObject.AddComponent<TelvoLin>();
        _player.TextureCreated += OnTextureCreated;
        _player.Error += OnPlayerError;
        _player.MovieStateChanged += OnMovieStateChanged;
        _player.Loop = _loop;

        // Wait one frame so the player's own setup has run.
        yield return null;

        Open(sourceFile);
        _isLoaded = true;
    }

    public void Reload(string sourceFile)
    {
        Stop();
        _mediaNotFoundException = null;
        _sourceFile = sourceFile;

        if (IsAndroid)
        {
            if (_native != null)
                _native.SetUrl(sourceFile);
            return;
        }

        Open(sourceFile);
    }

    public bool IsLoaded()
    {
        return _isLoaded;
    }

    public MediaNotFoundException GetMediaNotFoundException()
    {
        return _mediaNotFoundException;
    }

    public void StopAndFreeMemory()
    {
        Stop();
    }

    public void Unload()
    {
        Stop();
        if (_playerObject != null)
        {
            _player.TextureCreated -= OnTextureCreated;
            _player.Error -= OnPlayerError;
            _player.MovieStateChanged -= OnMovieStateChanged;
            UnityEngine.Object.Destroy(_playerObject);
        }
        _playerObject = null;
        _player = null;
        _native = null;
        _texture = null;
        ModuleObject = null;
        _isLoaded = false;
    }

    /// <summary>
    /// Local paths and file:// URLs must name an existing file; anything else (http, rtsp, udp,
    /// ...) is handed to VLC as it is.
    /// </summary>
    private void Open(string sourceFile)
    {
        var localPath = GetLocalPath(sourceFile);
        if (localPath != null && !File.Exists(localPath))
        {
            Fail("Could not find video file: " + sourceFile);
            return;
        }

        try
        {
            _player.SetUrl(localPath ?? sourceFile);
        }
        catch (Exception e)
        {
            Fail("Could not open video " + sourceFile + ": " + e.Message);
        }
    }

    private static string GetLocalPath(string source)
    {
        if (string.IsNullOrEmpty(source))
            return string.Empty;

        Uri uri;
        if (source.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(source, UriKind.Absolute, out uri))
            return uri.LocalPath;

        // A scheme of two or more letters (http://, rtsp://, udp://, dshow://...) is a stream; a
        // single letter is a Windows drive.
        int schemeEnd = source.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd > 1)
            return null;

        return source;
    }

    private void Fail(string message)
    {
        Debug.LogError("MovieTextureGridCellVLC: " + message);
        _mediaNotFoundException = new MediaNotFoundException(message);
        _mediaNotFoundException.Data["SourceFile"] = _sourceFile;
    }

    /// <summary>
    /// Makes sure the shared VLC services exist and that VLC itself starts. Returns false with the
    /// reason when it does not (libvlc missing, bad arguments).
    /// </summary>
    private static bool EnsurePlugin(out string error)
    {
        error = null;

        if (MediaPlayerFactoryServiceLocator.GetService() == null && UnityEngine.Object.FindObjectOfType<GCMoviePlugin>() == null)
        {
            var pluginObject = new GameObject("GCMoviePlugin");
            // Inactive until configured: Awake reads Arguments and the renderer name.
            pluginObject.SetActive(false);
            var plugin = pluginObject.AddComponent<GCMoviePlugin>();

            if (ConfigManager.Instance.HasProperty("VLCInitializingParameters"))
            {
                plugin.Arguments = ConfigManager.Instance.GetString("VLCInitializingParameters")
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                plugin.Transform = VideoTransform.None;
            }
            else
            {
                plugin.Arguments = new string[0];
                plugin.Transform = VideoTransform.VerticalFlip;
            }

            // Without the native render plugin, frames cannot reach a texture: the placeholder
            // renderer shows a plain texture of the video size instead.
            plugin.TextureRenderer = IsRenderPluginAvailable() ? "standard" : "dummy";

            UnityEngine.Object.DontDestroyOnLoad(pluginObject);
            pluginObject.SetActive(true);
        }

        var service = MediaPlayerFactoryServiceLocator.GetService();
        if (service == null)
        {
            error = "The VLC plugin services could not be set up";
            return false;
        }

        try
        {
            if (service.MediaPlayerFactory == null)
            {
                error = "VLC could not be started";
                return false;
            }
        }
        catch (Exception e)
        {
            error = "VLC could not be started: " + e.Message;
            return false;
        }

        return true;
    }

    private static bool IsRenderPluginAvailable()
    {
        try
        {
            RenderPluginApi.GetRenderPluginMode();
            return true;
        }
        catch (DllNotFoundException)
        {
            return false;
        }
        catch (EntryPointNotFoundException)
        {
            return false;
        }
    }

    #endregion

    #region Player events

    private void OnTextureCreated(Texture2D texture)
    {
        if (texture == _texture)
            return;

        _texture = texture;
        if (ModuleObject != null)
        {
            var module = ModuleObject.GetComponent<Module>();
            if (module != null)
                module.SetTexture(texture, 0);
        }
    }

    private void OnPlayerError(string message)
    {
        Fail("VLC error while playing " + _sourceFile + ": " + message);
        _playRequested = false;
        _paused = false;
    }

    private void OnMovieStateChanged(MovieStateType newState, MovieStateType oldState)
    {
        // A pause asked for before the movie had started is applied once it plays.
        if (newState == MovieStateType.MoviePlaying && _paused)
            _player.Pause();

        // At the end a looping movie is restarted by the player itself.
        if ((newState == MovieStateType.MovieEnded || newState == MovieStateType.MovieStopped) && !_loop)
        {
            _playRequested = false;
            _paused = false;
        }
    }

    #endregion

    #region Playback

    public Texture GetTexture()
    {
        if (_texture != null)
            return _texture;

        if (_placeholder == null)
        {
            _placeholder = new Texture2D(16, 16, TextureFormat.RGB24, false);
            var pixels = new Color32[16 * 16];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(0, 0, 0, 255);
            _placeholder.SetPixels32(pixels);
            _placeholder.Apply();
        }
        return _placeholder;
    }

    public void Play()
    {
        if (_native != null)
        {
            _native.Play();
        }
        else if (_player != null)
        {
            _player.Loop = _loop;
            _player.Play();
        }
        else
        {
            return;
        }

        _playRequested = true;
        _paused = false;
    }

    public void Pause()
    {
        if (!IsPlaying())
            return;

        if (_native != null)
            _native.Pause();
        else if (_player != null && _player.MovieStartedAndNotFinished)
            _player.Pause();

        _paused = true;
    }

    public void Stop()
    {
        if (_native != null)
            _native.Stop();
        else if (_player != null)
            _player.Stop();

        _playRequested = false;
        _paused = false;
    }

    /// <summary>True from Play until the movie ends or is stopped, false while paused.</summary>
    public bool IsPlaying()
    {
        return _playRequested && !_paused;
    }

    public void Update()
    {
    }

    /// <summary>Duration in seconds, 0 while unknown.</summary>
    public float GetDuration()
    {
        long duration = -1;
        if (_native != null)
            duration = _native.Duration;
        else if (_player != null)
            duration = _player.Duration;

        return duration > 0 ? duration / 1000f : 0f;
    }

    public void SetLoop(bool loop)
    {
        _loop = loop;
        if (_player != null)
            _player.Loop = loop;
    }

    public void SetVolume(float volume)
    {
        _volume = Mathf.Clamp01(volume);
        if (_native != null)
            _native.Volume = _volume;
        else if (_player != null)
            _player.Volume = (int)Math.Round(_volume * 100f);
    }

    public float GetVolume()
    {
        return _volume;
    }

    /// <summary>Seeks to a time in seconds (through the relative position VLC offers).</summary>
    public void JumpTo(float time)
    {
        float duration = GetDuration();
        if (duration > 0f)
            SetPosition(Mathf.Clamp01(time / duration));
    }

    public void ResetJumped()
    {
    }

    public void Reset()
    {
        JumpTo(0);
        Pause();
    }

    /// <summary>Play position from 0 to 1.</summary>
    public float GetPlayPosition()
    {
        if (_player == null || !_player.MovieStartedAndNotFinished)
            return 0f;
        return _player.Position;
    }

    public void SetPosition(float position)
    {
        if (_player != null && _player.MovieStartedAndNotFinished)
            _player.Position = Mathf.Clamp01(position);
    }

    #endregion

    #region Playback rate, teletext and native window

    public float GetCurrentPlaybackRate()
    {
        if (_player != null && _player.MovieStartedAndNotFinished)
            _playbackRate = _player.PlaybackRate;
        return _playbackRate;
    }

    public void ChangePlaybackRate(float factor)
    {
        SetPlaybackRate(GetCurrentPlaybackRate() * factor);
    }

    public void SetPlaybackRate(float value)
    {
        if (value <= 0f)
            return;

        _playbackRate = value;
        if (_player != null && _player.MovieStartedAndNotFinished)
            _player.PlaybackRate = value;
    }

    public void ToggleTeletext()
    {
        if (_native != null)
            _native.ToggleTeletext();
        else if (_player != null && _player.MovieStartedAndNotFinished)
            _player.ToggleTeletext();
    }

    public void SetTeletextPageByNumber(int number)
    {
        if (_native != null)
            _native.Teletext = number;
        else if (_player != null && _player.MovieStartedAndNotFinished)
            _player.Teletext = number;
    }

    /// <summary>key: red, green, yellow, blue, index, or a page number.</summary>
    public void SetTeletextPageByKey(string key)
    {
        if (string.IsNullOrEmpty(key))
            return;

        int page;
        switch (key.Trim().ToLowerInvariant())
        {
            case "red": page = TeletextKeyRed; break;
            case "green": page = TeletextKeyGreen; break;
            case "yellow": page = TeletextKeyYellow; break;
            case "blue": page = TeletextKeyBlue; break;
            case "index": page = TeletextKeyIndex; break;
            default:
                if (!int.TryParse(key.Trim(), out page))
                {
                    Debug.LogWarning("MovieTextureGridCellVLC: unknown teletext key " + key);
                    return;
                }
                break;
        }
        SetTeletextPageByNumber(page);
    }

    /// <summary>Android only: there the video is drawn on a native surface. x, y in pixels (-1: default).</summary>
    public void SetNativeVLCWindowPosition(int x, int y)
    {
        if (_native != null)
            _native.SetVLCSurfacePosition(x, y);
    }

    /// <summary>Android only: w, h in percent of the screen.</summary>
    public void SetNativeVLCWindowSize(int w, int h)
    {
        if (_native != null)
            _native.SetVLCSurfaceSize(w, h);
    }

    #endregion
}
