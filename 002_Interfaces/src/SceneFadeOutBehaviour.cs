/*
 * Fades the shared full-screen texture from clear up to half opacity in FadeColor over Duration
 * seconds, then pins it at 0.5 and publishes SceneFadeOutCompleteMessage. Unlike the fade-in,
 * OnDestroy leaves the texture as it is, so the screen stays covered until something else clears
 * it.
 */
using UnityEngine;

public class SceneFadeOutBehaviour : MonoBehaviour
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
        Start();
        _startedManually = true;
    }

    public void Start()
    {
        _time = 0;
        if(_startedManually)
            return;
        GameObject fadeObject = FadeImageManager.GetFadeObject();
        _texture2D = FadeImageManager.GetFadeTexture();
        fadeObject.transform.parent = transform;
        Vector3 point = new Vector3(0f, 0f, 500f);
        fadeObject.transform.position = point;
        fadeObject.transform.rotation = Quaternion.identity;
        fadeObject.transform.localScale = Vector3.zero;
        int layer = ScreenLayer.FirstUnityUserLayer + Layer;
        fadeObject.layer = layer;

        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, FadeColor);
        texture.Apply();

        _texture2D.pixelInset = new Rect(0f, 0f, Screen.width + 1, Screen.height + 1);
        _texture2D.texture = texture;
        // Starts from FadeColor's own RGB with alpha 0, whereas the fade-in keeps black.
        _alpha = FadeColor;
        _alpha.a = 0f;
        _texture2D.color = _alpha;
    }

    private void Update()
    {
        if (_texture2D == null)
        {
            _texture2D = FadeImageManager.GetFadeTexture();
        }
        _time += Time.deltaTime;

        // For example, Duration 4 gives alpha 0.25 after two seconds and 0.5 from four seconds on,
        // the clamped end of Mathf.Lerp.
        _alpha.a = Mathf.Lerp(_minAlpha, _maxAlpha, _time / Duration);
        _texture2D.color = _alpha;

        if (_alpha.a >= _maxAlpha)
        {
            SceneFadeOutComplete();
        }
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// The timer is not reset here, so each Update after reaching 0.5 publishes the message again
    /// until the component is destroyed.
    /// </summary>
    private void SceneFadeOutComplete()
    {
        _alpha.a = _maxAlpha;
        _texture2D.color = _alpha;
        EventAggregator.Instance.Publish(new SceneFadeOutCompleteMessage());
    }
}
