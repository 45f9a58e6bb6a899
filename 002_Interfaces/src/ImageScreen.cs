/*
 * Shows a full-screen image over a black backdrop and fades it in and out with a black overlay
 * drawn through IMGUI. Run starts a coroutine that downloads the configured image through WWW and,
 * on success, calls Show, which enables the component and enters FadeIn. OnGUI draws the image on
 * each call and steps the overlay alpha. Once the alpha reaches zero, LoadingScreenShowTime waits
 * the configured time and then for SetLoadingFinished before switching to FadeOut. When the
 * overlay is opaque again, the timer-expired flag is set and Hide disables the component if hiding
 * is allowed. The image path and fade time are read when Run's coroutine starts, so set them
 * first.
 */
using UnityEngine;

public class ImageScreen : MonoBehaviour, ILoadingScreen {
    private enum State {
        None,
        FadeIn,
        FadeOut,
        Showing
    }

    /// <summary>
    /// Starts at None, so OnGUI draws without fading until Show sets FadeIn; Showing is a resting
    /// state in which only the image is drawn.
    /// </summary>
    private State _state;

    private GUIStyle _guiStyle;
    private Rect _loadingScreenRect;
    private Texture2D _backgroundTexture;
    private Texture2D _loadingScreenTexture;
    private Texture2D _fadingTexture;
    /// <summary>
    /// Overlay alpha, starting at 1 (opaque black) so FadeIn begins fully covered; nothing resets
    /// it, so FadeOut continues from wherever FadeIn left it.
    /// </summary>
    private Color _fadingColor = new Color (0, 0, 0, 1);
    private ScaleMode _scaleMode;

    private float _loadingScreenTimer;
    private bool _timerExpired;
    private bool _loadingFinished;
    /// <summary>
    /// While false, Hide does nothing, so the component stays enabled and keeps drawing.
    /// </summary>
    private bool _allowHide = true;
    private float _fadingTime;
    private float _fadingFactor;
    private string _loadingScreenImagePath;

    public void Show () {
        _loadingScreenRect = CalculateLoadingScreenRect ();

        // Enabling the behaviour is what lets Unity call OnGUI; Hide turns it off again.
        enabled = true;
        _timerExpired = false;
        _loadingFinished = false;

        _state = State.FadeIn;
    }

    public void Hide () {
        if (_allowHide) {
            enabled = false;
        }
    }

    public void AllowHide (bool allow) {
        _allowHide = allow;
    }

    public bool LoadingScreenTimerExpired () {
        return _timerExpired;
    }

    void Awake () {
        _loadingScreenTexture = null;
        _loadingScreenTimer = 0.0f;
        InitializeTextures();
    }

    public void Run () {
        Debug.Log("LoadingScreen");
        StartCoroutine (LoadLoadingScreen ());
    }

    void OnGUI () {
        DrawLoadingScreen ();

        switch (_state) {
        case State.FadeIn:
            FadeIn ();
            break;
        case State.FadeOut:
            FadeOut ();
            break;
        }
    }

    void FadeIn () {
        // The overlay is drawn with the texture set on the previous call; on the very first call
        // this is still the opaque black backdrop texture.
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture, ScaleMode.StretchToFill, true);

        // Alpha is decremented once more after this check succeeds, so FadeOut starts slightly
        // below zero.
        if (_fadingColor.a <= 0) {
            StartCoroutine (LoadingScreenShowTime ());
            _state = State.Showing;
        }

        // The 1x1 texture that carries the current alpha is made once and then reused.
        if (_fadingTexture == _backgroundTexture) {
            _fadingTexture = new Texture2D (1, 1);
        }
        _fadingTexture.SetPixel (0, 0, _fadingColor);
        _fadingTexture.Apply ();

        // With a 2 s fade time the factor is 0.5, so at 30 fps alpha drops about 0.017 per call.
        _fadingColor.a -= _fadingFactor * Time.deltaTime;
    }

    void FadeOut () {
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture, ScaleMode.StretchToFill, true);

        if (_fadingColor.a >= 1) {
            // Reported through LoadingScreenTimerExpired once the screen is fully black again.
            _timerExpired = true;

            if (_loadingFinished) {
                Hide ();
            }
        }

        if (_fadingTexture == _backgroundTexture) {
            _fadingTexture = new Texture2D (1, 1);
        }
        _fadingTexture.SetPixel (0, 0, _fadingColor);
        _fadingTexture.Apply ();

        _fadingColor.a += _fadingFactor * Time.deltaTime;
    }

    void DrawLoadingScreen() {

        // Nothing is drawn until the download coroutine has set a texture.
        if(_loadingScreenTexture == null) {
            return;
        }

        // Drawn first so the image is layered over opaque black.
        GUI.DrawTexture (_loadingScreenRect, _backgroundTexture, ScaleMode.StretchToFill);
        GUI.DrawTexture(_loadingScreenRect, _loadingScreenTexture, _scaleMode);
    }

    void InitializeTextures () {

        _backgroundTexture = new Texture2D (1, 1);
        _backgroundTexture.SetPixel (0, 0, Color.black);
        _backgroundTexture.Apply ();

        _fadingTexture = _backgroundTexture;
    }

    Rect CalculateLoadingScreenRect () {
        return new Rect (0f, 0f, (float)Screen.width, (float)Screen.height);
    }

    System.Collections.IEnumerator LoadLoadingScreen () {

        // Computed here, so SetLoadingScreenFadeTime only takes effect if called before Run.
        _fadingFactor = CalculateFadingFactor (_fadingTime);
        string imageURL = CheckImageFilePath (_loadingScreenImagePath);

        WWW www = new WWW (imageURL);
        yield return www;

        // On failure the black texture stands in for the image and Show is not called, so the
        // component keeps whatever enabled state it had.
        if(!string.IsNullOrEmpty(www.error)) {
            Debug.LogError("LoadingScreenError: Couldn't load the loadingscreen image from: " + imageURL);
            _loadingScreenTexture = _backgroundTexture;

            _scaleMode = ScaleMode.StretchToFill;

            yield break;
        }

        _loadingScreenTexture = www.texture;
        // ScaleAndCrop fills the screen rect while keeping the image's aspect ratio, cropping the
        // overflow.
        _scaleMode = ScaleMode.ScaleAndCrop;

        Show ();
    }

    string CheckImageFilePath (string imageFilePath) {
        // Only paths starting with StreamingAssets are rewritten: "StreamingAssets/load.png"
        // becomes streamingAssetsPath + "/load.png" on Android and dataPath +
        // "/StreamingAssets/load.png" elsewhere. Replace removes every occurrence of
        // "StreamingAssets/", not only the prefix. A null path throws here.
        if (imageFilePath.StartsWith ("StreamingAssets")) {
            if (Application.platform == RuntimePlatform.Android) {
                imageFilePath = imageFilePath.Replace ("StreamingAssets/", string.Empty);
                imageFilePath = Application.streamingAssetsPath + "/" + imageFilePath;
            } else {
                imageFilePath = Application.dataPath + "/" + imageFilePath;
            }
        }

		imageFilePath = PathGenerator.Instance.GetPathComplete (imageFilePath);

        return imageFilePath;
    }

    System.Collections.IEnumerator LoadingScreenShowTime () {
        // Waits the configured seconds, then to the end of the frame, then polls each frame until
        // SetLoadingFinished is called; only then does the fade-out begin.
        yield return new WaitForSeconds (_loadingScreenTimer);
        yield return new WaitForEndOfFrame ();

        while (!_loadingFinished) {
            yield return null;
        }

        _state = State.FadeOut;
    }

    float CalculateFadingFactor (float fadingTime) {
        // A zero fade time gives 60 alpha per second, so a full fade takes about 1/60 s; otherwise
        // the factor is 1/fadingTime, e.g. 0.5 s gives 2.
        if (fadingTime == 0) {
            return 60.0f;
        }

        return 1.0f / fadingTime;
    }

    public void SetLoadingFinished () {
        _loadingFinished = true;
    }

    public void SetLoadingScreenImagePath (string path) {
        _loadingScreenImagePath = path;
    }

    /// <summary>
    /// Empty: this screen has no indicator, so the call has no effect.
    /// </summary>
    public void SetLoadingScreenIndicatorPath (string path) {
    }

    public void SetLoadingScreenTime (float time) {
        _loadingScreenTimer = time;
    }

    public void SetLoadingScreenFadeTime (float time) {
        _fadingTime = time;
    }

    public void SetLoadingScreenIndicatorPosition (Vector2 position) {
    }

    void OnDestroy () {

        // In the editor, DestroyImmediate with allowDestroyingAssets true removes the textures at
        // once; in a player, Destroy defers removal to the end of the frame.
        if (Application.isEditor) {
            DestroyImmediate (_backgroundTexture, true);
            DestroyImmediate (_fadingTexture, true);
            DestroyImmediate (_loadingScreenTexture, true);
        } else {
            Destroy (_backgroundTexture);
            Destroy (_fadingTexture);
            Destroy (_loadingScreenTexture);
        }
    }
}
