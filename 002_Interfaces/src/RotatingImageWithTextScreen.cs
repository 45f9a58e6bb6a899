/*
 * Shows a full-screen loading overlay made of a black background, a text label and an indicator
 * image that spins around a pivot, fading in and out through a 1x1 colour texture stretched over
 * the screen. Callers set the indicator path, show time, fade time and position, then call Run,
 * which loads the image and calls Show. OnGUI then steps a small state machine. FadeIn lowers the
 * overlay alpha to zero. LoadingScreenShowTime waits out the show time and for SetLoadingFinished,
 * and FadeOut raises alpha back to one before hiding.
 */
using System;
using System.Collections;
using UnityEngine;
using ILoadingScreen = RENVINEX.Interfaces.LoadingScreen.ILoadingScreen;
using ILoadingScreenTextProvider = RENVINEX.Interfaces.LoadingScreen.ILoadingScreenTextProvider;

public class RotatingImageWithTextScreen : MonoBehaviour, ILoadingScreen, ILoadingScreenTextProvider
{
    /// <summary>
    /// Showing has no branch in OnGUI, so the screen is drawn with no fade overlay while
    /// LoadingScreenShowTime waits.
    /// </summary>
    enum State
    {
        None,
        FadeIn,
        FadeOut,
        Showing
    }

    const string _defaultLoadingIndicatorPath = "Images/LoadingTexture";

    /// <summary>
    /// Set when the indicator came through Resources.Load, so that OnDestroy unloads it.
    /// </summary>
    bool _usedLoaingIndicatorFromResources;

    State _state;

    Rect _loadingScreenRect;

    Texture2D _bgTexture2D;
    Texture2D _loadingIndicatorTexture2D;
    Texture2D _fadingTexture2D;

    GUIStyle _guiStyle;

    Vector3 _position;

    float _loadingScreenTimer;
    bool _timerExpired;
    bool _loadingFinished;

    string _loadingText;

    /// <summary>
    /// Starts fully opaque, so the first FadeIn call covers the screen in black.
    /// </summary>
    Color _fadingColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    float _fadingTime;
    float _fadingFactor;

    string _loadingScreenImagePath;

    Vector3 _loadingScreenIndicatorPosition;
    string _loadingScreenIndicatorPath;

    bool _allowHide = true;

    public void Show()
    {
        enabled = true;
        _loadingFinished = false;
        // The coroutine is started by name so that Hide can stop it with StopCoroutine and the
        // same string.
        StartCoroutine("UpdateLoadingAnimation");
        _state = State.FadeIn;
    }

    public void Hide()
    {
        // After AllowHide(false), Hide leaves the component enabled and the spinner running.
        if (_allowHide)
        {
            enabled = false;
            StopCoroutine("UpdateLoadingAnimation");
        }
    }

    public void AllowHide(bool allow)
    {
        _allowHide = allow;
    }

    public void UpdateText(string text)
    {
        _loadingText = text;
    }

    /// <summary>
    /// Becomes true once a fade-out reaches full opacity and stays true afterwards.
    /// </summary>
    public bool LoadingScreenTimerExpired()
    {
        return _timerExpired;
    }

    void Awake()
    {
        // Screen size is read once here, so the overlay covers the resolution that was current at
        // Awake.
        _loadingScreenRect = CalculateLoadingScreenRect();
    }

    public void Run()
    {
        Debug.Log("LoadingScreen");
        StartCoroutine(LoadLoadingScreen());
    }

    IEnumerator LoadLoadingScreen()
    {
        _bgTexture2D = new Texture2D(1, 1);
        _bgTexture2D.SetPixel(0, 0, Color.black);
        _bgTexture2D.Apply();

        _fadingTexture2D = _bgTexture2D;

        _loadingIndicatorTexture2D = null;

        // The indicator path must be set before Run, because CheckImageFilePath calls StartsWith
        // on it.
        string imageURL = CheckImageFilePath(_loadingScreenIndicatorPath);
        WWW wwwRequest = new WWW(imageURL);

        yield return wwwRequest;

        if (String.IsNullOrEmpty(wwwRequest.error)) {
            _loadingIndicatorTexture2D = wwwRequest.texture;
        }

        // When the web request fails, the same path is tried again as a Resources asset.
        if (_loadingIndicatorTexture2D == null) {
            _loadingIndicatorTexture2D = Resources.Load<Texture2D>(_loadingScreenIndicatorPath);
            _usedLoaingIndicatorFromResources = true;
        }

        // With no image, Show is never called, so the state stays None and DrawLoadingScreen draws
        // nothing.
        if (_loadingIndicatorTexture2D == null) {
            Debug.LogError("LoadingScreenError: Couldn't load the loadingscreen image from: " + _loadingScreenIndicatorPath);
            yield break;
        }

        // The indicator position (the screen centre unless set) is the rotation pivot; the GUI
        // style's negative content offset of half the texture size centres the image on that pivot.
        _position = _loadingScreenIndicatorPosition;
        _guiStyle = new GUIStyle();
        _guiStyle.contentOffset = new Vector2(-_loadingIndicatorTexture2D.width / 2, -_loadingIndicatorTexture2D.height / 2);
        _fadingFactor = CalculateFadingFactor(_fadingTime);

        Show();
    }

    void OnGUI()
    {
        DrawLoadingScreen();

        switch (_state)
        {
            case State.FadeIn:
                FadeIn();
                break;
            case State.FadeOut:
                FadeOut();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The check runs before the decrement, so the switch to Showing happens on the first call
    /// after alpha has reached zero or below; that call still draws the overlay once.
    /// </summary>
    void FadeIn()
    {
        GUI.DrawTexture(_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        if (_fadingColor.a <= 0f)
        {
            StartCoroutine(LoadingScreenShowTime());
            _state = State.Showing;
        }

        // A 1x1 texture is built once and refilled every frame to carry the current alpha.
        if (_fadingTexture2D == _bgTexture2D) _fadingTexture2D = new Texture2D(1, 1);
        _fadingTexture2D.SetPixel(0, 0, _fadingColor);
        _fadingTexture2D.Apply();

        _fadingColor.a -= _fadingFactor * Time.deltaTime;
    }

    void FadeOut()
    {
        GUI.DrawTexture(_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        // Only LoadingScreenShowTime sets FadeOut, and only after _loadingFinished is true, so
        // Hide runs as soon as alpha reaches 1. If hiding is not allowed, alpha keeps rising and
        // the overlay stays opaque.
        if (_fadingColor.a >= 1f)
        {
            _timerExpired = true;

            if (_loadingFinished)
            {
                Hide();
            }
        }

        if (_fadingTexture2D == _bgTexture2D) _fadingTexture2D = new Texture2D(1, 1);
        _fadingTexture2D.SetPixel(0, 0, _fadingColor);
        _fadingTexture2D.Apply();

        _fadingColor.a += _fadingFactor * Time.deltaTime;
    }

    void DrawLoadingScreen()
    {
        if (_loadingIndicatorTexture2D == null)
            return;

        GUI.DrawTexture(_loadingScreenRect, _bgTexture2D, ScaleMode.StretchToFill);

        // Text
        GUI.Label(new Rect(_loadingScreenRect.x + (_loadingScreenRect.width / 2),_loadingScreenRect.y + (_loadingScreenRect.height / 2),300,50), _loadingText);

        // Image

        Matrix4x4 svMat = GUI.matrix;
        // The matrix moves the origin to the pivot and applies the rotation that
        // UpdateLoadingAnimation advances; the saved matrix is restored afterwards so later GUI
        // calls are not rotated.
        Matrix4x4 matrix = Matrix4x4.TRS(_position, transform.localRotation, Vector3.one);
        GUI.matrix = matrix;
        GUI.Label(new Rect(0 , 0, _loadingIndicatorTexture2D.width, _loadingIndicatorTexture2D.height), _loadingIndicatorTexture2D, _guiStyle);
        GUI.matrix = svMat;
    }

    IEnumerator UpdateLoadingAnimation()
    {
        while (true)
        {
            // Turns 20 degrees per second around the z axis, whatever the frame rate.
            transform.Rotate(Vector3.forward * Time.deltaTime * 20);
            yield return null;
        }
    }

    IEnumerator LoadingScreenShowTime()
    {
        // The minimum show time comes first, so calling SetLoadingFinished early does not shorten
        // it.
        yield return new WaitForSeconds(_loadingScreenTimer);
        yield return new WaitForEndOfFrame();

        while (!_loadingFinished)
        {
            yield return null;
        }

        _state = State.FadeOut;
    }

    public void SetLoadingFinished()
    {
        _loadingFinished = true;
    }

    public void SetLoadingScreenImagePath(string path)
    {
        _loadingScreenImagePath = path;
    }

    public void SetLoadingScreenIndicatorPath(string path = "")
    {
        if (String.IsNullOrEmpty(path))
        {
            // A null or empty path selects the default, which has no StreamingAssets prefix and is
            // also tried through Resources.Load if the request fails.
            path = _defaultLoadingIndicatorPath;
        }

        _loadingScreenIndicatorPath = path;
    }

    public void SetLoadingScreenTime(float time)
    {
        _loadingScreenTimer = time;
    }

    public void SetLoadingScreenFadeTime(float time)
    {
        _fadingTime = time;
    }

    public void SetLoadingScreenIndicatorPosition(Vector2 position)
    {
        _loadingScreenIndicatorPosition = position;
    }

    /// <summary>
    /// Returns the alpha change per second. A fade time of 2 gives 0.5, so alpha goes from 1 to 0
    /// in 2 seconds. Zero returns 60, which ends a fade in about one frame at 60 frames per second
    /// and avoids dividing by zero.
    /// </summary>
    float CalculateFadingFactor(float fadingTime)
    {
        if (fadingTime == 0)
        {
            return 60f;
        }

        return 1f / fadingTime;
    }

    Rect CalculateLoadingScreenRect()
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }

    string CheckImageFilePath(string imageFilePath)
    {
        // On Android the "StreamingAssets/" prefix is replaced by Application.streamingAssetsPath.
        // Elsewhere Application.dataPath is put in front with the prefix kept, so
        // "StreamingAssets/a.png" becomes dataPath + "/StreamingAssets/a.png". Other paths reach
        // PathGenerator unchanged.
        if (imageFilePath.StartsWith("StreamingAssets"))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                imageFilePath = imageFilePath.Replace("StreamingAssets/", string.Empty);
                imageFilePath = Application.streamingAssetsPath + "/" + imageFilePath;
            }
            else
            {
                imageFilePath = Application.dataPath + "/" + imageFilePath;
            }
        }

        imageFilePath = PathGenerator.Instance.GetPathComplete(imageFilePath);

        return imageFilePath;
    }

    // Cleanup
    void OnDestroy()
    {
        // Destroy cannot be used in edit mode, and Application.isEditor is true in both edit and
        // play mode inside the editor, so the editor uses DestroyImmediate.
        if (Application.isEditor)
        {
            DestroyImmediate(_fadingTexture2D, true);
            DestroyImmediate(_bgTexture2D, true);
        }
        else
        {
            Destroy(_fadingTexture2D);
            Destroy(_bgTexture2D);
        }

        if (_usedLoaingIndicatorFromResources)
        {
            Resources.UnloadAsset(_loadingIndicatorTexture2D);
            _usedLoaingIndicatorFromResources = false;
        }

        transform.Rotate(Vector3.zero);
    }
}
