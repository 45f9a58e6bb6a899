/*
 * Measures frame rate and frame time in every Update and shows them in a small window near the
 * top-right corner. Update counts frames until a second of deltaTime has passed, then feeds that
 * count to the current, five-second average and maximum values. It also stores each frame's
 * real-time duration in milliseconds in a 60-slot ring buffer and averages the buffer. OnGUI only
 * reads these fields.
 */
using UnityEngine;

public class OnScreenFPS : MonoBehaviour
{
    private float _currentFPS = 0.0f;
    private float _avarageFPS = 0.0f;
    private float _maximalFPS = 0.0f;

    private float _fps = 0.0f;
    private float _fpsHelper = 0.0f;
    private float _timer = 0.0f;
    private float _timer2 = 0.0f;
    private Rect _windowRect;
    private string _qualityLevel;

    private float _lastTime = 0.0f;
    private float _ms = 0.0f;
    private int _msCount = 0;
    /// <summary>
    /// Ring buffer of the last 60 frame times; until it wraps once, unwritten slots stay 0 and
    /// still count toward _msAverage.
    /// </summary>
    private float[] _msArray = new float[60];
    private float _msAverage = 0.0f;

    private void Start()
    {
        _fps = 0.0f;
        _timer = 0.0f;
        _timer2 = 0.0f;

        InitializeWindowRect();
        GetQualityLevel();

        // Seeds the previous timestamp, so the first Update measures only the gap since Start.
        _lastTime = Time.realtimeSinceStartup * 1000.0f;
    }

    private void Update()
    {
        _fps++;
        _timer += Time.deltaTime;

        if (_timer >= 1.0f)
        {
            CalculateCurrentFPS(_fps);
            CalculateAvarageFPS(_fps);
            CalculateMaxFPS(_fps);

            // Subtracting one second instead of resetting to zero keeps the overshoot: a timer of
            // 1.02 carries 0.02 into the next second.
            _timer--;
            _fps = 0;
        }

        _ms = (Time.realtimeSinceStartup * 1000.0f) - _lastTime;
        _lastTime = Time.realtimeSinceStartup * 1000.0f;
        _msArray[_msCount] = _ms;
        _msCount++;
        if (_msCount == _msArray.Length)
        {
            _msCount = 0;
        }

        _msAverage = 0.0f;
        for (int x = 0; x < _msArray.Length; x++)
        {
            _msAverage += _msArray[x];
        }
        _msAverage /= _msArray.Length;
    }

    private void OnGUI()
    {
        GUILayout.Window(99, _windowRect, DoFPSWindow, "FPS");
    }

    private void DoFPSWindow(int windowID)
    {
        GUILayout.Label("Current FPS: " + _currentFPS.ToString("N1"));
        GUILayout.Label("Average FPS: " + _avarageFPS.ToString("N1"));
        GUILayout.Label("Maximal FPS: " + _maximalFPS.ToString("N1"));
        GUILayout.Label("Quality: " + _qualityLevel);
        GUILayout.Label("MS: " + _ms.ToString("N2"));
        GUILayout.Label("MS AVG: " + _msAverage.ToString("N2"));
    }

    private void CalculateCurrentFPS(float fps)
    {
        _currentFPS = fps;
    }

    private void CalculateAvarageFPS(float fps)
    {
        _fpsHelper += fps;
        _timer2++;

        // Averages five one-second counts; for example, 58, 60, 62, 60 and 60 sum to 300, which
        // gives 60.
        if (_timer2 >= 5.0f)
        {
            _avarageFPS = _fpsHelper / 5.0f;
            _timer2 -= 5.0f;
            _fpsHelper = 0.0f;
        }
    }

    private void CalculateMaxFPS(float fps)
    {
        if (fps > _maximalFPS)
        {
            _maximalFPS = fps;
        }
    }

    private void GetQualityLevel()
    {
        _qualityLevel = string.Empty;
        string[] names = QualitySettings.names;

        for (int i = 0; i < names.Length; ++i)
        {
            // Keeps the name whose index equals the active quality level; if no index matches, the
            // name stays empty.
            if (i.Equals(QualitySettings.GetQualityLevel()))
            {
                _qualityLevel = names[i];
            }
        }
    }

    private void InitializeFPSValueS()
    {
        _currentFPS = _avarageFPS = _maximalFPS = 0.0f;
    }

    private void InitializeWindowRect()
    {
        // Puts the 160-pixel-wide window 10 pixels from the right edge.
        _windowRect.x = Screen.width - 170.0f;
        _windowRect.y = 10.0f;
        _windowRect.width = 160.0f;
        _windowRect.height = 120.0f;
    }
}
