/*
 * Shows a centred 100-pixel button; each click hands the next name from a fixed list to one active
 * MediaMovie and wraps to the first name after the last. The IController methods are empty.
 */
using UnityEngine;

/// <summary>
/// URLSwitchController.
/// </summary>
public class URLSwitchController : MonoBehaviour, IController
{
    private int _arrayID = 0;

    private string[] _urlArray = new string[] { "black.mp4", "100679.ts", "100680.ts", "100687.ts", "100689.ts", "100691.ts", "100696.ts", "dptrailer.mp4" };

    #region Public Methods

    #region Implemented IController
    public void Load()
    {
    }

    public void Pause()
    {
    }

    public void Play()
    {
    }

    public void Reload()
    {
    }

    public void Resume()
    {
    }

    public void Stop()
    {
    }

    public void Unload()
    {
    }
    #endregion
    #endregion

    private void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width * 0.5f - 50.0f, Screen.height * 0.5f - 50.0f, 100, 100), "ChangeUrl"))
        {
            MediaMovie[] activeMovies = FindObjectsOfType<MediaMovie>();

            foreach (MediaMovie activeMovie in activeMovies)
            {
                // activeSelf reads only the object's own flag, not its parents'; the break limits
                // each click to one movie.
                if (activeMovie.gameObject.activeSelf)
                {
                    activeMovie.UpdateValue(_urlArray[_arrayID]);
                    // The index moves only after a movie was updated and resets to 0 at the array
                    // length, so it stays in range.
                    _arrayID++;
                    if (_arrayID == _urlArray.Length)
                    {
                        _arrayID = 0;
                    }
                    break;
                }
            }
        }
    }
}
