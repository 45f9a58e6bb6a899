using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is a singleton that manages the resolution of the software. On a resolution switch it replaces the render texture of the backmost layer
/// with one of the new size. Additionally this class provides methods to switch the resolution on runtime (ingame).
/// </summary>
public class ResolutionManager : MonoBehaviour
{
    public bool rememberResolution;
    private List<Vector2> _windowSizes;
    private GC2dRenderer _renderer;
    private List<ScreenCompositor.LayerListObject> _layerList;
    private int _windowSizesIndex;
    private Vector2 _windowSize;
    private bool _fullscreen;
    private RenderTexture[] _renderTextures;
    private Vector2 _startupResolution;
    private bool _requestedResolutionSwitch;
    private Vector2 _requestedResolution;
    private bool _requestedFullscreen;
    private List<string> _resolutionStrings;
    /// <summary>
    /// The last component to run Awake replaces the instance, and the instance stays null until
    /// then.
    /// </summary>
    private static ResolutionManager _instance;

    /// <summary>
    /// Returns the instance of the ResolutionManager singleton.
    /// </summary>
    /// <returns>Instance of the ResolutionManager singleton.</returns>
    public static ResolutionManager GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Called at program startup. Sets the default resolutions possible and determines the startup resolution.
    /// </summary>
    void Awake()
    {
        // Set first, so GetInstance works as soon as Awake has run.
        _instance = this;
        _windowSizes = new List<Vector2>();
        // Ordered from largest to smallest, all 16:9; InitResolutionStrings keeps this order.
        _windowSizes.Add(new Vector2(2560, 1440));
        _windowSizes.Add(new Vector2(1920, 1080));
        _windowSizes.Add(new Vector2(1600, 900));
        _windowSizes.Add(new Vector2(1280, 720));
        _windowSizes.Add(new Vector2(1024, 576));
        _windowSizes.Add(new Vector2(800, 450));
        _windowSizes.Add(new Vector2(512, 288));

        // Screen size at startup, which can be smaller than the display's own size held in
        // _startupResolution.
        _windowSize = new Vector2(Screen.width, Screen.height);

        _startupResolution = new Vector2(Display.main.systemWidth, Display.main.systemHeight);
        _fullscreen = Screen.fullScreen;
    }

    /// <summary>
    /// Requests a new resolution and fullscreen or windowed mode. The resolution is set within the next frame.
    /// </summary>
    /// <param name="resolution">Requested window size</param>
    /// <param name="fullscreen">true for fullscreen, false for windowed</param>
    public void SetResolution(Vector2 resolution, bool fullscreen)
    {
        // Requests that change nothing are dropped, so no rebuild runs. A newer request replaces a
        // pending one.
        if (resolution != _windowSize || fullscreen != _fullscreen)
        {
            _requestedResolutionSwitch = true;
            _requestedResolution = resolution;
            _requestedFullscreen = fullscreen;
        }
    }

    /// <summary>
    /// Gets the currently active resolution for the whole software.
    /// </summary>
    /// <returns>current resolution</returns>
    public Vector2 GetResolution()
    {
        // Reports the pending size before Update applies it, so callers see the target right away.
        // In full screen Update swaps it for the startup resolution, so this can differ from what
        // is finally used.
        if (_requestedResolutionSwitch)
        {
            return _requestedResolution;
        }

        return _windowSize;
    }

    /// <summary>
    /// Gets whether the software is running fullscreen or not.
    /// </summary>
    /// <returns>True if the window is maximized</returns>
    public bool IsFullScreen()
    {
        if (_requestedResolutionSwitch)
        {
            return _requestedFullscreen;
        }

        return _fullscreen;
    }

    /// <summary>
    /// Replaces the render texture of the first layer with a new texture of the current window size. The old texture is released to prevent memory leaks.
    /// Afterwards the default font size, the player and the styles are updated.
    /// </summary>
    void ResizeLayerTextures()
    {
        if (ScreenCompositor.GetInstance() == null)
        {
            return;
        }

        _renderer = ScreenCompositor.GetInstance().GetRenderer();
        _renderTextures = _renderer.GetRenderTextures();

        // The 24 is the depth buffer bit count.
        RenderTexture texture0 = new RenderTexture((int)_windowSize.x, (int)_windowSize.y, 24);

        // The old texture is released before the array slot is reused, so its GPU memory is freed.
        _renderTextures[0].Release();

        _renderTextures[0] = texture0;

        Debug.Log("new size: " + _windowSize);
        // The compositor has to get the new texture too, because replacing the array element alone
        // does not change what the compositor uses.
        ScreenCompositor.GetInstance().SetTexture(0, texture0);

        // Has to run after _windowSize is updated, because the font size comes from it.
        CalculateDefaultFontSize();

        // Throws if no "Player" object exists, or if it has no PlayerBase component.
        PlayerBase player = GameObject.Find("Player").GetComponent<PlayerBase>();   
        player.OnScreenSizeChanged();

        StyleLibrary.Instance.OnScreenSizeChanged();
    }

    /// <summary>
    /// Calculate default font size using the current screen height. Font will be 1/48 of height.
    /// </summary>
    void CalculateDefaultFontSize()
    {
        // Integer division rounds down: 720 / 48 = 15, and 1080 / 48 = 22.5 becomes 22.
        string size = ((int)(_windowSize.y / 48)).ToString();

        string fontSize = "DefaultFontsize";
        // The property is added the first time and overwritten on later resizes.
        if (!ConfigManager.Instance.HasProperty(fontSize))
        {
            ConfigManager.Instance.AddString(fontSize, size);
        }
        else
        {
            ConfigManager.Instance.SetString(fontSize, size);
        }
    }

    /// <summary>
    /// Delays the switching, using two end of frames to ensure the resolution is set correctly.
    /// </summary>
    /// <returns>Waits for th end of the frame.</returns>
    IEnumerator DelayedSwitch()
    {
        // Waiting two frames gives the first SetResolution call time to take effect.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Switching to the opposite full-screen mode and then back forces the window mode to be
        // applied again.
        Screen.SetResolution((int)_windowSize.x, (int)_windowSize.y, !_fullscreen);
        Screen.SetResolution((int)_windowSize.x, (int)_windowSize.y, _fullscreen);
    }

    /// <summary>
    /// Called once per frame. Used to switch the resolution when requested.
    /// </summary>
    void Update()
    {
        if (_requestedResolutionSwitch)
        {
            // The flag is cleared first, so GetResolution returns the applied size from here on.
            _requestedResolutionSwitch = false;
            _fullscreen = _requestedFullscreen;

            // A width of 0, or full screen, means the display's own startup resolution; the
            // requested size is ignored in that case.
            if (_requestedResolution.x == 0 || _requestedFullscreen)
            {
                _windowSize = this._startupResolution;
            }
            else
            {
                _windowSize = _requestedResolution;
            }

            // The textures are rebuilt before the window resizes, using the new _windowSize.
            ResizeLayerTextures();
            Screen.SetResolution((int)_windowSize.x, (int)_windowSize.y, _fullscreen);
            // Started by name, so renaming DelayedSwitch breaks this call without any compiler
            // error.
            StartCoroutine("DelayedSwitch");
        }
    }

    /// <summary>
    /// Gets the current width.
    /// </summary>
    /// <returns>The current width of the window.</returns>
    public int GetWidth()
    {
        return (int)_windowSize.x;
    }

    /// <summary>
    /// Get the current height.
    /// </summary>
    /// <returns>The current height of the window.</returns>
    public int GetHeight()
    {
        return (int)_windowSize.y;
    }

    /// <summary>
    /// Generates a list of all resolution strings (WIDTH x HEIGHT) that are possible by scaling the software. Note that it is not possible to increase the software resolution above the
    /// startup resolution of the screen (your systems factory resolution).
    /// </summary>
    void InitResolutionStrings()
    {
        Vector2 screenSize = _startupResolution;
        _resolutionStrings = new List<string>();

        foreach (Vector2 size in _windowSizes)
        {
            // Strict comparison, so a size equal to the startup resolution is left out; for
            // example 1920 x 1080 is not offered on a 1920 x 1080 display.
            if (size.x < screenSize.x && size.y < screenSize.y)
            {
                _resolutionStrings.Add(size.x + " x " + size.y);
            }
        }
    }

    /// <summary>
    /// Returns a list of all possible resolutions. Note that this uses the startup resolution as the maximum option the user can select.
    /// </summary>
    /// <returns>List of resolution strings</returns>
    public List<string> GetResolutionStrings()
    {
        // Built once and cached; it is not rebuilt after later changes.
        if (_resolutionStrings == null)
        {
            InitResolutionStrings();
        }

        return _resolutionStrings;
    }
}
