/*
 * Draws an on-screen control overlay for a preview player with Unity's immediate-mode GUI and
 * forwards button presses to the PreviewPlayerController on the same GameObject. On each OnGUI
 * pass the buttons are chosen from the global PlayerStatus state: pause and skip while playing,
 * play and stop while paused, and play when stopped or idle. Starting or resuming playback hides
 * the overlay. A tap anywhere then brings it back, and a coroutine hides it again after
 * WaitTimeTillOff seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class PreviewPlayerHUD : MonoBehaviour
{
    /// <summary>
    /// Seconds the overlay stays visible after a tap brings it back.
    /// </summary>
    public float WaitTimeTillOff = 3f;

    GUISkin _skin;
    bool _showGUI = true;

    PreviewPlayerController _previewPlayerController;
    /// <summary>
    /// While set, nothing is drawn, not even the invisible tap catcher, so no tap can bring the
    /// overlay back.
    /// </summary>
    bool _isDisabled;

    public bool IsDisabled
    {
        get { return _isDisabled; }
        set { _isDisabled = value; }
    }

    void Start()
    {
        // Both components must sit on this GameObject; otherwise GetComponent returns null, and
        // the skin lookup or a later button handler throws.
        _previewPlayerController = GetComponent<PreviewPlayerController>();
        _skin = GetComponent<StartUpManager>().PlayerGUISkin;
    }

    void OnGUI()
    {
        if (_isDisabled)
        {
            return;
        }

        if (!_showGUI)
        {
            // An invisible button with an empty style covers the whole screen and catches the
            // first click or tap while the overlay is hidden.
            if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty, string.Empty))
            {
                _showGUI = true;
                StartCoroutine(CoDisableGUI());
            }
            return;
        }

        GUI.skin = _skin;
        // Lower depth values draw on top, so -501 places this overlay above GUI drawn by scripts
        // with a higher depth.
        GUI.depth = -501;

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        switch (PlayerStatus.GetPlayerState())
        {
            case PlayerStatus.PlayerState.PLAYING:
                OnPlayerPlayingGUI();
                break;
            case PlayerStatus.PlayerState.PAUSED:
                OnPlayerPausedGUI();
                break;
            case PlayerStatus.PlayerState.NONE:
            case PlayerStatus.PlayerState.STOPPED:
                OnPlayerStoppedGUI();
                break;
            default:
                break;
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    void OnPlayerPlayingGUI()
    {
        if (GUILayout.Button(String.Empty, "RENVINEX_button_ previewplayer_pause_01")) {
            _previewPlayerController.Pause();
        }

        if (GUILayout.Button(String.Empty, "RENVINEX_button_ previewplayer_skip_01")) {
            _previewPlayerController.Skip();
        }
    }

    void OnPlayerStoppedGUI()
    {
        if (GUILayout.Button(String.Empty, "RENVINEX_button_ previewplayer_play_01")) {
            _previewPlayerController.Play();
            _showGUI = false;
        }
    }

    void OnPlayerPausedGUI()
    {
        if (GUILayout.Button(String.Empty, "RENVINEX_button_ previewplayer_play_01")) {
            _previewPlayerController.Resume();
            _showGUI = false;
        }
        if (GUILayout.Button(String.Empty, "RENVINEX_button_ previewplayer_stop_01")) {
            _previewPlayerController.Stop();
        }
    }

    IEnumerator CoDisableGUI()
    {
        yield return new WaitForSeconds(WaitTimeTillOff);
        _showGUI = false;
    }
}
