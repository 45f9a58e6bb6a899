/*
 * Collects error messages from any thread and shows them one at a time in a centred IMGUI window.
 * OnGUI takes the next queued message only after OK has cleared the current one. The lock on
 * _pending guards the queue between callers and the GUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows errors of scene commands on screen, one window at a time, each closed with OK. Made on
/// first use; callers may report from worker threads.
/// </summary>
public class ErrorDisplay : MonoBehaviour
{
    private static ErrorDisplay _instance;
    private static readonly object _lock = new object();

    private readonly Queue<string> _pending = new Queue<string>();
    private string _current;
    private Rect _windowRect;

    public static ErrorDisplay Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<ErrorDisplay>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject("ErrorDisplay").AddComponent<ErrorDisplay>();
                }
                return _instance;
            }
        }
    }

    public void ShowErrorDisplay(Exception exception, IScene scene)
    {
        ShowErrorDisplay(exception != null ? exception.Message : "Unknown error", scene);
    }

    public void ShowErrorDisplay(string errorMessage, IScene scene)
    {
        // With a scene the text reads "Scene Intro: message" for a scene named Intro.
        string text = scene != null ? "Scene " + scene.Name + ": " + errorMessage : errorMessage;
        lock (_pending)
        {
            _pending.Enqueue(text);
        }
    }

    private void OnGUI()
    {
        if (_current == null)
        {
            lock (_pending)
            {
                if (_pending.Count == 0)
                {
                    return;
                }
                _current = _pending.Dequeue();
            }
            // Centred once per message: on 1920x1080 the window starts at (710, 440).
            _windowRect = new Rect((Screen.width / 2) - 250, (Screen.height / 2) - 100, 500, 200);
        }

        // Storing the returned Rect keeps the window where the user dragged it.
        _windowRect = GUI.Window(int.MaxValue - 1, _windowRect, DrawWindow, "Error");
    }

    private void DrawWindow(int windowID)
    {
        GUILayout.Label(_current);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("OK"))
        {
            // The next OnGUI can now take the next message.
            _current = null;
        }
    }
}
