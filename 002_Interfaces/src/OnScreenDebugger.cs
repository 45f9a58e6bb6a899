using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a list of the scenes currently on screen, fed by entered and left messages, and draws
/// their debug infos in a window toggled with the D key.
/// </summary>
public class OnScreenDebugger : MonoBehaviour, ISubscriber<OnSceneEnteredMessage>, ISubscriber<OnSceneLeftMessage>
{
    /// <summary>
    /// List for all cuurently loaded scenes / on screen.
    /// </summary>
    private List<IScene> _sceneList;

    /// <summary>
    /// Used for display debug informations.
    /// </summary>
    private bool _hideOnScreenDebuggerWindow;

    /// <summary>
    /// Used to show informations in debug window.
    /// </summary>
    private Vector2 _scrollPosition;
    
    /// <summary>
    /// Initialize All fields and subscriber on this class.
    /// </summary>
    private void Start()
    {
        EventAggregator.Instance.Subscribe<OnSceneEnteredMessage>(this);
        EventAggregator.Instance.Subscribe<OnSceneLeftMessage>(this);
        // Subscribing comes before the list is created, so a message arriving in between would hit
        // a null list; both happen within Start.
        _sceneList = new List<IScene>();
        _scrollPosition = Vector2.zero;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            _hideOnScreenDebuggerWindow = !_hideOnScreenDebuggerWindow;
        }
    }

    private void OnGUI()
    {
        if (_hideOnScreenDebuggerWindow)
        {
            return;
        }

        // These settings change the shared GUI.skin, so every label drawn afterwards in the frame
        // takes the same size, colour and style.
        GUI.skin.label.fontSize = 14;
        GUI.skin.label.normal.textColor = Color.white;
        GUI.skin.label.fontStyle = FontStyle.Bold;

        var screenWidth = Screen.height;

        var launcherWidth = 320;
        var launcherHeight = 200;
        var offsetX = 10;
        // Centres the 200-pixel window vertically; with a height of 1080 the offset is (1080 -
        // 200) / 2 = 440.
        var offsetY = (screenWidth - launcherHeight) / 2;

        var windowRect = new Rect(offsetX, offsetY, launcherWidth, launcherHeight);
        GUILayout.Window(0, windowRect, UserForm, "Debug Infos");
    }

    /// <summary>
    /// UserForm used to display debug informations.
    /// </summary>
    /// <param name="windowID">The window id.</param>
    private void UserForm(int windowID)
    {
        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);

        _sceneList.ForEach(ShowDebugInfo);

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Check the given scene for implemented interface and show debug information.
    /// </summary>
    /// <param name="scene">The scene for which debug informatons will be shown.</param>
    private void ShowDebugInfo(IScene scene)
    {
        if (scene == null)
        {
            return;
        }

        var debugInfoProvider = scene as ISceneDebugInfoProvider;
        if (debugInfoProvider != null)
        {
            // The strings are built before layout starts so that each string gets one horizontal
            // row.
            var debugInfos = debugInfoProvider.CreateDebugInfos().Select(x => x.GetAsString()).ToList();

            GUILayout.BeginVertical();
            foreach (var debugInfo in debugInfos)
            {
                GUILayout.BeginHorizontal();
                // Each level indents by 10 pixels, so a scene at level 2 is shifted 20 pixels.
                GUILayout.Space(scene.Level * 10);
                GUILayout.Label(debugInfo);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// Handle the OnSceneEnteredMessage message.
    /// </summary>
    /// <param name="message">The message.</param>
    public void HandleMessage(OnSceneEnteredMessage message)
    {
        _sceneList.Add(message.Scene);
    }

    /// <summary>
    /// Handle the OnSceneLeftMessage message.
    /// </summary>
    /// <param name="message">The message.</param>
    public void HandleMessage(OnSceneLeftMessage message)
    {
        // Remove drops only the first matching entry; a scene entered twice needs two left
        // messages to disappear.
        _sceneList.Remove(message.Scene);
    }
}
