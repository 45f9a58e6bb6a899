/*
 * Shows a logo and a spinning indicator image centred over a black full-screen backdrop, with a
 * black overlay that fades in and out. Run starts LoadLoadingScreen, which builds the black
 * texture and then fetches the logo and the indicator in turn. Each comes first through WWW and
 * then from Resources, and the coroutine stops with an error if either is missing. It then lays
 * out rects from ResolutionManager and starts the rotation coroutine; Show must still be called to
 * enable drawing and begin FadeIn. The rotation is kept in the GameObject's transform, which OnGUI
 * reads as the indicator's angle.
 */
using System;
using UnityEngine;

public class ImageWithRotatingLoadingIndicator : MonoBehaviour, ILoadingScreen {
    private enum State {
        None,
        FadeIn,
        FadeOut,
        Showing
    }

    /// <summary>
    /// Resources paths, without extensions, used when the path setters receive null or empty.
    /// </summary>
    private const string _defaultIndicatorTexturePath = "Images/Icons/Player/LoadingIndicator2";
    private const string _defaultLogoTexturePath = "Images/Icons/Player/cc_logo_01";

    /// <summary>
    /// Set when a texture came from Resources.Load, so OnDestroy knows to call
    /// Resources.UnloadAsset on it.
    /// </summary>
    private bool _usedIndicatorTextureFromResources = false;
    private bool _usedLogoTextureFromResources = false;

    private State _state;
    private Rect _loadingScreenRect;
    private Rect _loadingTextureRect;
    private Rect _loadingIndicatorTextureRect;

    private Texture2D _bgTexture2D;
    private Texture2D _fadingTexture2D;
    private Texture2D _logoTexture2D;
    private Texture2D _indicatorTexture2D;
    private Color _fadingColor = new Color (0, 0, 0, 1);

    private float _loadingScreenTimer;
    private bool _timerExpired;
    private bool _loadingFinished;
    private bool _allowHide = true;
    private float _fadingTime;
    private float _fadingFactor;
    private float _angleSpeed;

    private string _loadingScreenImagePath;
    /// <summary>
    /// Screen position of the indicator's centre; only x and y matter once it is assigned to
    /// Rect.center, and it stays at (0,0), the top-left corner, unless set.
    /// </summary>
    private Vector3 _loadingScreenIndicatorPosition;
    private string _loadingScreenIndicatorPath;

	public void Show() {
        enabled = true;
        _loadingFinished = false;
        // Started by name so Hide can stop it with StopCoroutine using the same name.
        StartCoroutine ("UpdateLoadingAnimation");
        _state = State.FadeIn;
    }

	public void Hide() {
        if (_allowHide) {
            enabled = false;
            StopCoroutine ("UpdateLoadingAnimation");
        }
    }

	public void AllowHide(bool allow){
        _allowHide = allow;
    }

	public bool LoadingScreenTimerExpired() {
        return _timerExpired;
    }

    private void Awake () {
    }

	public void Run() {
        StartCoroutine (LoadLoadingScreen ());
    }

    private System.Collections.IEnumerator LoadLoadingScreen () {

        _bgTexture2D = new Texture2D (1, 1);
        _bgTexture2D.SetPixel (0, 0, Color.black);
        _bgTexture2D.Apply ();

        // The fade texture starts as the opaque backdrop, so the first FadeIn call draws full
        // black; FadeIn then swaps in its own 1x1 texture.
        _fadingTexture2D = _bgTexture2D;


        _logoTexture2D = null;
        string logoImageURL = CheckImageFilePath (_loadingScreenImagePath);
        WWW wwwRequestLogoImage = new WWW (logoImageURL);

        yield return wwwRequestLogoImage;

        // A download error leaves the logo null, which sends it to the Resources fallback below.
        if (string.IsNullOrEmpty (wwwRequestLogoImage.error)) {
            _logoTexture2D = wwwRequestLogoImage.texture;
        }

        if (_logoTexture2D == null) {
            // Uses the raw configured path, not the resolved URL, so this fallback only finds the
            // asset when that string is itself a Resources path.
            _logoTexture2D = Resources.Load<Texture2D> (_loadingScreenImagePath);
            // The flag is set even if the load returns null; the check below then ends the
            // coroutine.
            _usedLogoTextureFromResources = true;
        }

        if (_logoTexture2D == null) {
            Debug.LogError ("LoadingScreenError: Couldn't load the loadingscreen image from: " + _loadingScreenImagePath);
            yield break;
        }


        _indicatorTexture2D = null;
        string imageURL = CheckImageFilePath (_loadingScreenIndicatorPath);
        WWW wwwRequest = new WWW (imageURL);

        yield return wwwRequest;

        if (string.IsNullOrEmpty (wwwRequest.error)) {
            _indicatorTexture2D = wwwRequest.texture;
        }

        if (_indicatorTexture2D == null) {
            _indicatorTexture2D = Resources.Load<Texture2D> (_loadingScreenIndicatorPath);
            _usedIndicatorTextureFromResources = true;
        }

        if (_indicatorTexture2D == null) {
            Debug.LogError ("LoadingScreenError: Couldn't load the loadingscreen image from: " + _loadingScreenIndicatorPath);
            yield break;
        }

        // Rects are computed only after both textures exist, because their sizes come from the
        // texture dimensions.
        _loadingScreenRect = CalculateLoadingScreenRect ();
        _loadingTextureRect = CalculateLoadingTextureRect (_logoTexture2D);
        _loadingIndicatorTextureRect = CalculateLoadingTextureRect (_indicatorTexture2D);
        // Replaces the centred position from CalculateLoadingTextureRect while keeping the scaled
        // size.
        _loadingIndicatorTextureRect.center = _loadingScreenIndicatorPosition;
        // Read here, so SetLoadingScreenFadeTime only takes effect if called before Run.
        _fadingFactor = CalculateFadingFactor (_fadingTime);

        StartCoroutine ("UpdateLoadingAnimation");
    }

    private void OnGUI () {

        DrawLoadingScreen ();
        // RotateAroundPivot in DrawLoadingScreen leaves GUI.matrix rotated; resetting it keeps the
        // fade overlay upright and covering the whole screen.
        GUI.matrix = Matrix4x4.identity;

        switch (_state) {
        case State.FadeIn:
            FadeIn ();
            break;
        case State.FadeOut:
            FadeOut ();
            break;
        }
    }

    private void FadeIn () {
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        if (_fadingColor.a <= 0) {
            StartCoroutine (LoadingScreenShowTime ());
            _state = State.Showing;
        }

        if (_fadingTexture2D == null || _fadingTexture2D == _bgTexture2D)
            _fadingTexture2D = new Texture2D (1, 1);
        _fadingTexture2D.SetPixel (0, 0, _fadingColor);
        _fadingTexture2D.Apply ();

        _fadingColor.a -= _fadingFactor * Time.deltaTime;
    }

    private void FadeOut () {
        GUI.DrawTexture (_loadingScreenRect, _fadingTexture2D, ScaleMode.StretchToFill, true);

        if (_fadingColor.a >= 1) {
            _timerExpired = true;

            if (_loadingFinished) {
                Hide ();
            }
        }

        if (_fadingTexture2D == null || _fadingTexture2D == _bgTexture2D)
            _fadingTexture2D = new Texture2D (1, 1);
        _fadingTexture2D.SetPixel (0, 0, _fadingColor);
        _fadingTexture2D.Apply ();

        _fadingColor.a += _fadingFactor * Time.deltaTime;
    }

    private void DrawLoadingScreen () {

        // Until both textures load, every OnGUI call logs this error and draws nothing here,
        // though OnGUI still draws the fade overlay.
        if (_logoTexture2D == null || _indicatorTexture2D == null) {
            Debug.LogError (_logoTexture2D + " --- " + _indicatorTexture2D);
            return;
        }

        // Cleared so the rotation from the previous call does not build up, since
        // RotateAroundPivot multiplies into the current matrix.
        GUI.matrix = Matrix4x4.identity;

        GUI.DrawTexture (_loadingScreenRect, _bgTexture2D, ScaleMode.StretchToFill);
        GUI.DrawTexture (_loadingTextureRect, _logoTexture2D, ScaleMode.ScaleAndCrop);

        // The transform's z angle, advanced by UpdateLoadingAnimation, is the spin angle; only
        // what is drawn after this call is rotated.
        GUIUtility.RotateAroundPivot(transform.rotation.eulerAngles.z, _loadingIndicatorTextureRect.center);
        GUI.DrawTexture (_loadingIndicatorTextureRect, _indicatorTexture2D, ScaleMode.ScaleAndCrop);
    }

    private System.Collections.IEnumerator UpdateLoadingAnimation () {
        while (true) {
            // 2 degrees per frame, so the spin speed follows the frame rate: 120 degrees per
            // second at 60 fps.
            transform.Rotate (Vector3.forward * 2);
            yield return null;
        }
    }

    private System.Collections.IEnumerator LoadingScreenShowTime () {
        // Waits the configured seconds, then to the end of the frame, then each frame until
        // SetLoadingFinished; only then does the fade-out begin.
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

    public void SetLoadingScreenImagePath (string path = "") {
        // Null or empty falls back to the default Resources logo path, so a call without arguments
        // selects the built-in logo.
        if (String.IsNullOrEmpty (path)) {
            path = _defaultLogoTexturePath;
        }

        _loadingScreenImagePath = path;
    }

    public void SetLoadingScreenIndicatorPath (string path = "") {
        if (String.IsNullOrEmpty (path)) {
            path = _defaultIndicatorTexturePath;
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
        _loadingScreenIndicatorPosition = position;
    }

    /// <summary>
    /// A zero fade time maps to 60 alpha per second; otherwise the factor is 1/fadingTime, e.g.
    /// 0.25 s gives 4 per second.
    /// </summary>
    private float CalculateFadingFactor (float fadingTime) {
        if (fadingTime == 0) {
            return 60.0f;
        }

        return 1.0f / fadingTime;
    }

    private Rect CalculateLoadingScreenRect () {
        return new Rect (0f, 0f, (float)ResolutionManager.GetInstance().GetWidth(), (float)ResolutionManager.GetInstance().GetHeight());
    }

    private Rect CalculateLoadingTextureRect (Texture2D texture) {
        const int referenceHeight = 1080;
        // Textures are drawn at half their size when the height is 1080: the factor is 0.5 at 1080
        // and 720/1080/2 ≈ 0.333 at 720.
        float scaleFactor = ResolutionManager.GetInstance().GetHeight() / (float)referenceHeight / 2;

        float indicatorWidth = texture.width * scaleFactor;
        float indicatorHeight = texture.height * scaleFactor;

        // Centres the rect: at 1920x1080 a 512x512 texture gets size 256x256 and position (832,
        // 412).
        float indicatorPositionX = ResolutionManager.GetInstance().GetWidth() / 2 - indicatorWidth / 2;
        float indicatorPositionY = ResolutionManager.GetInstance().GetHeight() / 2 - indicatorHeight / 2;

        return new Rect (indicatorPositionX, indicatorPositionY, indicatorWidth, indicatorHeight);
    }

    private string CheckImageFilePath (string imageFilePath) {
        // Only StreamingAssets paths change, getting streamingAssetsPath on Android, with the
        // "StreamingAssets/" part removed, or dataPath elsewhere, before PathGenerator completes
        // the path. A null path throws at StartsWith.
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

    private void OnDestroy () {

        // Only the textures made with new Texture2D are destroyed here; Resources textures are
        // unloaded below, and downloaded logo or indicator textures are left as they are.
        if (Application.isEditor) {
            DestroyImmediate (_fadingTexture2D, true);
            DestroyImmediate (_bgTexture2D, true);
        } else {
            Destroy (_fadingTexture2D);
            Destroy (_bgTexture2D);
        }

        if (_usedLogoTextureFromResources) {
            Resources.UnloadAsset (_logoTexture2D);
        }

        if (_usedIndicatorTextureFromResources) {
            Resources.UnloadAsset (_indicatorTexture2D);
        }

        transform.Rotate(Vector3.zero);
    }
}
