using UnityEngine;

/// <summary>
/// Shows one error line on screen for a few seconds. Made on first use.
/// </summary>
public class ErrorLabel : MonoBehaviour
{
    private const float ShowTime = 5f;

    private static ErrorLabel _instance;

    private string _text;
    private float _hideTime;

    public static ErrorLabel Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("ErrorLabel").AddComponent<ErrorLabel>();
            return _instance;
        }
    }

    public void Show(string text)
    {
        _text = text;
        _hideTime = Time.realtimeSinceStartup + ShowTime;
    }

    private void OnGUI()
    {
        if (_text != null && Time.realtimeSinceStartup < _hideTime)
            GUI.Label(new Rect(10, Screen.height - 50, Screen.width - 20, 40), _text);
    }
}
