using System.Collections;
using UnityEngine;

/// <summary>
/// PreviewPlayerController.
/// </summary>
public class PreviewPlayerController : MonoBehaviour, IController,
    ISubscriber<PlayerStatusChangedMessage>
{
    #region Attributes

    /// <summary>
    /// The PlayerBase reference.
    /// </summary>
    private PlayerBase _playerBase;

    private PreviewPlayerHUD _previewPlayerHUD;

    /// <summary>
    /// The _screenCompositor.
    /// </summary>
    private ScreenCompositor _screenCompositor;

    /// <summary>
    /// The preview texture placeholder image for loading state.
    /// </summary>
    public Texture2D LoadingScreenTexture;

    /// <summary>
    /// This is used to capture a frame of the current render.
    /// </summary>
    public Texture2D _tempTexture;

    /// <summary>
    /// Resolution of the workdesk.
    /// </summary>
    private Vector2 _resolution = Vector2.one;

    /// <summary>
    /// The waitForEndOfFrame helper instance.
    /// </summary>
    private WaitForEndOfFrame _waitForEndOfFrameObj = new WaitForEndOfFrame();

    /// <summary>
    /// The read texture region.
    /// </summary>
    private Rect _readTextureRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// The raw texture data chars.
    /// </summary>
    private char[] _rawTextureDataChars;

    /// <summary>
    /// The raw texture data bytes.
    /// </summary>
    private byte[] _rawTextureData;

    /// <summary>
    /// The raw texture data of the tempTexture in string.
    /// </summary>
    private string _rawTextureDataString;

    private int m_frameCounter = 0;
    #endregion

    #region Base Methods

    /// <summary>
    /// Initializes the <see cref="PreviewPlayerController"/> instance.
    /// This is the first function Unity will call.
    /// You can use this for the initialization of your classes's fields.
    /// </summary>
    private void Start()
    {
        _playerBase = GetComponent<PlayerBase>();

        _previewPlayerHUD = gameObject.GetComponent<PreviewPlayerHUD>();
        if (_previewPlayerHUD == null)
        {
            _previewPlayerHUD = gameObject.AddComponent<PreviewPlayerHUD>();
        }

        // The HUD is enabled unless the config holds the key; when it is present, its value
        // decides.
        if (ConfigManager.Instance.HasProperty("DisablePreviewPlayerHUD"))
        {
            bool isDisabled = ConfigManager.Instance.GetBool("DisablePreviewPlayerHUD");
            _previewPlayerHUD.IsDisabled = isDisabled;
        }
        // GameObject.Find returns null when no object is called Compositor, and GetComponent would
        // then throw before the check below runs.
        _screenCompositor = GameObject.Find("Compositor").GetComponent<ScreenCompositor>();
        if (_screenCompositor == null)
        {
            Debug.LogWarning("PreviewPlayerController: screenCompositor is NULL");
        }

        _resolution = ResolutionManager.GetInstance().GetResolution();
        // Allocated at the workdesk resolution because OnGUI reads that full area into it while
        // loading.
        LoadingScreenTexture = new Texture2D((int)_resolution.x, (int)_resolution.y, TextureFormat.RGB24, true, true);

        EventAggregator.Instance.Subscribe<PlayerStatusChangedMessage>(this);
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    private void Update()
    {
        if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PLAYING ||
            PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            // Starts a new coroutine every frame in these states; each one waits for end of frame
            // before reading pixels.
            SendVideoTexture();
        }
    }

    /// <summary>
    /// Captures the current screen into the loading screen texture while loading.
    /// </summary>
    private void OnGUI()
    {
        if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            // ReadPixels reads from the active render target, so it is done inside OnGUI, when
            // rendering has finished.
            LoadingScreenTexture.ReadPixels(new Rect(0.0f, 0.0f, _resolution.x, _resolution.y), 0, 0, true);
            LoadingScreenTexture.Apply();
        }
    }
    #endregion

    #region Public Methods

    #region Implemented IController

    public void SetExternalPath(string externalPath)
    {
        _playerBase.SetExternalPath(externalPath);
    }

    public void SetPlaylist(string playlist)
    {
        _playerBase.SetPlaylist(playlist);
    }

    public void Play()
    {
        _playerBase.Play();
    }

    public void Stop()
    {
        _playerBase.Stop();
    }

    public void Pause()
    {
        _playerBase.Pause();
    }

    public void Resume()
    {
        _playerBase.Resume();
    }

    public void Skip()
    {
        _playerBase.Skip();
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

    #region New Implemented IPreviewPlayerController

    /// <summary>
    /// Sets the external path.
    /// </summary>
    /// <param name="externalPath">The path to the external folder.</param>
    public void PreviewPlayerController_SetExternalPath(string externalPath)
    {
        SetExternalPath(externalPath);
    }

    /// <summary>
    /// Sets the playlist.
    /// </summary>
    /// <param name="playlist">The name of the to loading playlist.</param>
    public void PreviewPlayerController_SetPlaylist(string playlist)
    {
        SetPlaylist(playlist);
    }

    /// <summary>
    /// Plays this instance.
    /// </summary>
    public void PreviewPlayerController_Play()
    {
        Play();
    }

    /// <summary>
    /// Stops this instance.
    /// </summary>
    public void PreviewPlayerController_Stop()
    {
        Stop();
    }

    /// <summary>
    /// Pauses this instance.
    /// </summary>
    public void PreviewPlayerController_Pause()
    {
        Pause();
    }

    /// <summary>
    /// Resumes this instance.
    /// </summary>
    public void PreviewPlayerController_Resume()
    {
        Resume();
    }

    /// <summary>
    /// Skips this instance.
    /// </summary>
    public void PreviewPlayerController_Skip()
    {
        Skip();
    }

    /// <summary>
    /// Loads this instance.
    /// </summary>
    public void PreviewPlayerController_Load()
    {
    }

    /// <summary>
    /// Unloads this instance.
    /// </summary>
    public void PreviewPlayerController_Unload()
    {
    }

    /// <summary>
    /// Reloads this instance.
    /// </summary>
    public void PreviewPlayerController_Reload()
    {
    }

    #endregion New Implemented IPreviewPlayerController

    #region Screenshot

    /// <summary>
    /// Captures the screen shot.
    /// </summary>
    /// <param name="size">Define the size.</param>
    public void CaptureScreenShot(string size)
    {
        // Expects "width;height", for example "1920;1080"; fewer parts or non-numeric text make
        // the indexing or Convert throw.
        string[] dimension = size.Split(new char[] { ';' });

        // Calculate new resolution => Adjust to  specified size.
        int width = System.Convert.ToInt32(dimension[0]);
        int height = System.Convert.ToInt32(dimension[1]);

        Camera[] cameras = Camera.allCameras;

        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        foreach (Camera camera in cameras)
        {
            // Each camera's own target is put back after rendering into rt, so normal output is
            // not affected.
            RenderTexture cur = camera.targetTexture;

            camera.targetTexture = rt;
            camera.Render();
            camera.targetTexture = cur;
        }

        // RenderTexture.active is saved and restored, because ReadPixels reads from whatever
        // texture is active.
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = rt;

        screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        screenShot.Apply();
        RenderTexture.active = currentRT;

        string base64Image = string.Empty;
        base64Image = System.Convert.ToBase64String(screenShot.EncodeToPNG());
        Application.ExternalEval("document.location.href='data:image/octet-stream;base64," + base64Image + "'");
    }

    #endregion Screenshot

    #region WorkdeskApi handling

    public void HandleMessage(PlayerStatusChangedMessage message)
    {
        // Stop is reported only on a change into STOPPED, not on a repeated STOPPED; ERROR is
        // always reported as stop.
        bool isBackendSendStopState = message.OldPlayerState != PlayerStatus.PlayerState.STOPPED && message.NewPlayerState == PlayerStatus.PlayerState.STOPPED;
        bool isBackendSendErrorState = message.NewPlayerState == PlayerStatus.PlayerState.ERROR;

        if (isBackendSendStopState || isBackendSendErrorState)
        {
            WorkdeskApiHelper.ReportPlayerStatus(
                "Player",
                "ReportPlayerStatusCallback",
                "stop"
            );
        }
        else if (message.OldPlayerState != PlayerStatus.PlayerState.PLAYING && message.NewPlayerState == PlayerStatus.PlayerState.PLAYING)
        {
            WorkdeskApiHelper.ReportPlayerStatus(
                "Player",
                "ReportPlayerStatusCallback",
                "playing"
            );
        }
    }

    public void SendVideoTexture()
    {
        StartCoroutine(SendVideoTexture_Deferred());
    }

    IEnumerator SendVideoTexture_Deferred()
    {
        // Waiting for end of frame makes the read take the fully rendered frame instead of one
        // still being drawn.
        yield return _waitForEndOfFrameObj;

        if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            if (LoadingScreenTexture != null)
            {
                // While loading, the captured loading texture is sent in place of the compositor
                // output.
                _tempTexture = LoadingScreenTexture;
                _rawTextureData = _tempTexture.GetRawTextureData();
            }
        }
        else
        {
            //'RenderTexture.active' is normally Display 1.

            RenderTexture activeRenderTexture = _screenCompositor.RtRenderToTexture;
            if (activeRenderTexture != null)
            {
                RenderTexture.active = activeRenderTexture;

                //Check if _tempTexture is available and the heights and width are matching
                if (_tempTexture == null || (_tempTexture.width != activeRenderTexture.width) || (_tempTexture.height != activeRenderTexture.height))
                {
                    //Log info
                    Debug.Log("PreviewPlayerController GetVideoTexture_Deferred creating tempTexture, rt height, rt width: " + activeRenderTexture.height + ", " + activeRenderTexture.width);
                    // Recreated only when the source size changes, so a steady source reuses one
                    // texture instead of allocating one per frame.
                    _tempTexture = new Texture2D(activeRenderTexture.width, activeRenderTexture.height, TextureFormat.RGB24, false, true);
                }

                // check is neccesary because source changes
                if (activeRenderTexture.width != _readTextureRect.width)
                {
                    _readTextureRect.width = activeRenderTexture.width;
                }

                // check is neccesary because source changes
                if (activeRenderTexture.height != _readTextureRect.height)
                {
                    _readTextureRect.height = activeRenderTexture.height;
                }

                //Write pixels to the tempTexture.
                _tempTexture.ReadPixels(_readTextureRect, 0, 0);

                _tempTexture.Apply();

                _rawTextureData = _tempTexture.GetRawTextureData();
            }
        }

        // Stays null until one capture has succeeded; after that, the last bytes are sent again
        // even when no new capture happened.
        if (_rawTextureData != null)
        {
            WorkdeskApiHelper.SendVideoTextureByteArray("Player", _rawTextureData, _rawTextureData.Length, _tempTexture.width, _tempTexture.height);
        }
        else
        {
            Debug.Log("Player PreviewPlayerController: _rawTextureData is null");
        }
    }

    public void ReportPlayerStatusCallback()
    {
        Debug.Log("Player ReportPlayerStatusCallback");
    }

    public void GetVideoTextureCallback()
    {
        Debug.Log("Player GetVideoTextureCallback");
    }
    #endregion WorkdeskApi handling
    #endregion Public Methods
}
