/*
 * Fades the shared full-screen texture from half opacity down to clear over Duration seconds and
 * publishes SceneFadeInCompleteMessage when clear. Start positions the shared fade object under
 * this object and fills it with FadeColor, and Update drives the alpha each frame. OnDestroy
 * clears the alpha unless ManualStart was used.
 */
using UnityEngine;

public class SceneFadeInBehaviour : MonoBehaviour
{
    Color _alpha = new Color(0f, 0f, 0f, 0f);
    private GUITexture _texture2D;
    private readonly float _maxAlpha = 0.5f;
    private readonly float _minAlpha = 0f;
    private float _time = 0;
    private bool _startedManually;

    public float Duration { get; set; }
    public Color FadeColor { get; set; }
    public int Layer { get; set; }

    public void ManualStart()
    {
        // Start runs before the flag is set, so the first call does the full setup; any later call
        // to Start then only resets the timer.
        Start();
        _startedManually = true;
    }

    public void Start()
    {
        _time = 0;
        if (_startedManually)
            return;

        GameObject fadeObject = FadeImageManager.GetFadeObject();
        _texture2D = FadeImageManager.GetFadeTexture();
        fadeObject.transform.parent = transform;
        Vector3 point = new Vector3(0f, 0f, 500f);
        fadeObject.transform.position = point;
        fadeObject.transform.rotation = Quaternion.identity;
        fadeObject.transform.localScale = Vector3.zero;
        // The configured layer is an offset from ScreenLayer.FirstUnityUserLayer.
        int layer = ScreenLayer.FirstUnityUserLayer + Layer;
        fadeObject.layer = layer;

        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, FadeColor);
        texture.Apply();

        _texture2D.pixelInset = new Rect(0f, 0f, Screen.width + 1, Screen.height + 1);
        _texture2D.texture = texture;
        // Alpha 1 is shown only until the first Update, which sets it from the lerp starting at
        // 0.5.
        _alpha.a = 1f;
        _texture2D.color = _alpha;
    }

    private void Update()
    {
        if (_texture2D == null)
        {
            _texture2D = FadeImageManager.GetFadeTexture();
        }
        _time += Time.deltaTime;

        // Mathf.Lerp clamps the fraction to 0..1, e.g. Duration 2 gives 0.25 after one second and
        // 0 from two seconds on.
        _alpha.a = Mathf.Lerp(_maxAlpha, _minAlpha, _time / Duration);
        _texture2D.color = _alpha;

        if (_alpha.a <= _minAlpha)
        {
            SceneFadeInComplete();
        }
    }

    private void OnDestroy()
    {
        if (_texture2D == null)
        {
            _texture2D = FadeImageManager.GetFadeTexture();
        }

        if (!_startedManually)
        {
            _alpha.a = 0f;
            _texture2D.color = _alpha;
        }
    }

    private void SceneFadeInComplete()
    {
        _time = 0;
        EventAggregator.Instance.Publish(new SceneFadeInCompleteMessage());
    }
}
