/*
 * Shows one indicator image spinning at the centre of a black full-screen backdrop, faded in and
 * out through a black overlay. Awake fixes the screen rect from the Screen size. Run starts
 * LoadLoadingScreen, which builds the backdrop and fetches the indicator through WWW, falling back
 * to Resources. It then precomputes the centre point and a centring GUIStyle and calls Show. Show
 * enables the component, starts the named rotation coroutine and enters FadeIn, after which OnGUI
 * draws and steps the fade alpha. Once the overlay clears, LoadingScreenShowTime waits the
 * configured time and for SetLoadingFinished; FadeOut then darkens the screen and calls Hide.
 */
using System;
using UnityEngine;

public class RotatingImageScreen : MonoBehaviour, ILoadingScreen {
    private enum State {
        None,
        FadeIn,
        FadeOut,
        Showing
    }

    private const string _defaultLoadingIndicatorPath = "Images/LoadingTexture";

    /// <summary>
    /// True when the indicator came from Resources.Load, so OnDestroy unloads it and then clears
    /// the flag.
    /// </summary>
    private bool _usedLoaingIndicatorFromResources = false;

    private State _state;
    private Rect _loadingScreenRect;
    
    private Texture2D _bgTexture2D;
    private Texture2D _fadingTexture2D;
    private Texture2D _loadingIndicatorTexture2D;
    private Color _fadingColor = new Color (0, 0, 0, 1);
    private GUIStyle _guiStyle;
    /// <summary>
    /// Screen-space centre of the rect, used as the translation of the GUI matrix the indicator is
    /// drawn under.
    /// </summary>
    private Vector3 _position;

    private float _loadingScreenTimer;
    private bool _timerExpired;
    private bool _loadingFinished;
    private bool _allowHide = true;
    private float _fadingTime;
    private float _fadingFactor;

    private string _loadingScreenIndicatorPath;
    
    public void Show () {
        enabled = true;
        _loadingFinished = false;
        StartCoroutine ("UpdateLoadingAnimation");
        _state = State.FadeIn;
    }

    public void Hide () {
        if (_allowHide) {
            enabled = false;
            StopCoroutine ("UpdateLoadingAnimation");
        }
    }

    public void AllowHide (bool allow) {
        _allowHide = allow;
    }

    public bool LoadingScreenTimerExpired () {
        return _timerExpired;
    }

    void Awake () {
        // The rect is taken from the Screen size only once, so later resolution changes do not
        // move the backdrop or the spin centre.
        _loadingScreenRect = CalculateLoadingScreenRect ();
    }

    public void Run () {
        StartCoroutine (LoadLoadingScreen ());
    }

    System.Collections.IEnumerator LoadLoadingScreen () {

        _bgTexture2D = new Texture2D (1, 1);
        _bgTexture2D.SetPixel (0, 0, Color.black);
        _bgTexture2D.Apply ();

        // Starts as the opaque backdrop, so the first FadeIn call draws full black before the
        // separate 1x1 fade texture is made.
        _fadingTexture2D = _bgTexture2D;

        _loadingIndicatorTexture2D = null;
        string imageURL = CheckImageFilePath (_loadingScreenIndicatorPath);
        WWW wwwRequest = new WWW (imageURL);

        yield return wwwRequest;

        if (string.IsNullOrEmpty (wwwRequest.error)) {
            _loadingIndicatorTexture2D = wwwRequest.texture;
        }

        if (_loadingIndicatorTexture2D == null) {
            // When the download fails or yields no texture, the raw configured path is tried as a
            // Resources path.
            _loadingIndicatorTexture2D = Resources.Load<Texture2D> (_loadingScreenIndicatorPath);
            _usedLoaingIndicatorFromResources = true;
        }

        if (_loadingIndicatorTexture2D == null) {
            Debug.LogError ("LoadingScreenError: Couldn't load the loadingscreen image from: " + _loadingScreenIndicatorPath);
            yield break;
        }

        // Centre of the screen rect: at 1920x1080 this is (960, 540).
        _position = new Vector3(_loadingScreenRect.x + _loadingScreenRect.width / 2f, _loadingScreenRect.y + _loadingScreenRect.height / 2f);
        _guiStyle = new GUIStyle();
        // A negative half-size offset shifts the label so its centre, not its top-left corner,
        // sits at the matrix origin; integer division applies, e.g. width 101 gives -50.
        _guiStyle.contentOffset = new Vector2(-_loadingIndicatorTexture2D.width / 2, -_loadingIndicatorTexture2D.height / 2);
        _fadingFactor = CalculateFadingFactor (_fadingTime);
        // This coroutine enables drawing itself once the texture is ready.
        Show();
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
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        if (_fadingColor.a <= 0) {
            StartCoroutine (LoadingScreenShowTime ());
            _state = State.Showing;
        }

        if (_fadingTexture2D == null || _fadingTexture2D == _bgTexture2D) {
            _fadingTexture2D = new Texture2D (1, 1);
        }
        _fadingTexture2D.SetPixel (0, 0, _fadingColor);
        _fadingTexture2D.Apply ();

        // With the default zero fade time the factor is 60, so alpha goes from 1 to 0 in about
        // 1/60 s of game time.
        _fadingColor.a -= _fadingFactor * Time.deltaTime;
    }

    void FadeOut () {
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        if (_fadingColor.a >= 1) {
            _timerExpired = true;

            // Hide runs only if loading is still marked finished; Show clears that flag.
            if (_loadingFinished) {
                Hide ();
            }
        }

        if (_fadingTexture2D == null || _fadingTexture2D == _bgTexture2D) {
            _fadingTexture2D = new Texture2D (1, 1);
        }
        _fadingTexture2D.SetPixel (0, 0, _fadingColor);
        _fadingTexture2D.Apply ();

        _fadingColor.a += _fadingFactor * Time.deltaTime;
    }

    void DrawLoadingScreen() {

        // Before the texture loads, only the fade overlay can appear.
        if(_loadingIndicatorTexture2D == null) {
            return;
        }

        GUI.DrawTexture (_loadingScreenRect, _bgTexture2D, ScaleMode.StretchToFill);
        // The previous GUI matrix is saved and restored so the translation and rotation affect
        // only the indicator label, not the fade overlay drawn afterwards.
        Matrix4x4 guiMatrix = GUI.matrix;
        // Moves the origin to the screen centre and rotates by the transform's rotation, which
        // UpdateLoadingAnimation advances.
        Matrix4x4 matrix = Matrix4x4.TRS(_position, transform.localRotation, Vector3.one );
        GUI.matrix = matrix;

        // Drawn at the origin; the style's content offset moves it back by half its size so it
        // spins around its own centre.
        GUI.Label(new Rect (0, 0, _loadingIndicatorTexture2D.width, _loadingIndicatorTexture2D.height), _loadingIndicatorTexture2D, _guiStyle);
        GUI.matrix = guiMatrix;
    }

    System.Collections.IEnumerator UpdateLoadingAnimation () {
        while (true) {
            // Scaled by Time.deltaTime, so the spin is 20 degrees per second at any frame rate.
            transform.Rotate (Vector3.forward * Time.deltaTime * 20);
            yield return null;
        }
    }

    System.Collections.IEnumerator LoadingScreenShowTime () {
        yield return new WaitForSeconds (_loadingScreenTimer);
        yield return new WaitForEndOfFrame ();

        while (!_loadingFinished) {
            yield return null;
        }

        _state = State.FadeOut;
    }

    public void SetLoadingFinished () {
        _loadingFinished = true;
    }

    /// <summary>
    /// Empty: this screen draws no separate image, so the image path is ignored.
    /// </summary>
    public void SetLoadingScreenImagePath (string path) {
    }

    public void SetLoadingScreenIndicatorPath (string path = "") {
        // Null or empty selects the default Resources indicator path.
        if (String.IsNullOrEmpty (path)) {
            path = _defaultLoadingIndicatorPath;
        }

        _loadingScreenIndicatorPath = path;
    }

    public void SetLoadingScreenTime (float time) {
        _loadingScreenTimer = time;
    }

    public void SetLoadingScreenFadeTime (float time) {
        _fadingTime = time;
    }

    public void SetLoadingScreenIndicatorPosition (Vector2 position) {
    }

    private float CalculateFadingFactor (float fadingTime) {
        if (fadingTime == 0) {
            return 60.0f;
        }

        return 1.0f / fadingTime;
    }

    private Rect CalculateLoadingScreenRect () {
        return new Rect (0f, 0f, (float)Screen.width, (float)Screen.height);
    }

    private string CheckImageFilePath (string imageFilePath) {
        // "StreamingAssets/spin.png" becomes streamingAssetsPath + "/spin.png" on Android and
        // dataPath + "/StreamingAssets/spin.png" elsewhere; other paths only go through
        // PathGenerator. A null path throws here.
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

    void OnDestroy () {

        // The editor uses DestroyImmediate with allowDestroyingAssets true to remove the textures
        // at once; a player uses Destroy.
        if (Application.isEditor) {
            DestroyImmediate (_fadingTexture2D, true);
            DestroyImmediate (_bgTexture2D, true);
        } else {
            Destroy (_fadingTexture2D);
            Destroy (_bgTexture2D);
        }

        if(_usedLoaingIndicatorFromResources) {
            Resources.UnloadAsset (_loadingIndicatorTexture2D);
            _usedLoaingIndicatorFromResources = false;
        }

        transform.Rotate(Vector3.zero);
    }
}
