using UnityEngine;

/// <summary>
/// The class holds all relevant render parameters for a progress bar. It is currently used to display the
/// download and unzip state of the software updater.
/// </summary>
public class RenderParamsProgressbar : RenderParams
{
    private Color _backgroundColor;
    /// <summary>
    /// _enabled starts out true, so GetPhase returns true until SetPhase is called.
    /// </summary>
    private bool _hasBackground, _enabled = true;
    private float _progress;
    /// <summary>
    /// Public and also reachable through Get/SetGUIStyleName, so it can be written from both
    /// places.
    /// </summary>
    public string m_oStyle;

    /// <summary>
    /// Constructor that sets the paramType to progressbar.
    /// </summary>
    public RenderParamsProgressbar()
    {
        m_strParamType = "progressbar";
    }

    /// <summary>
    /// Gets whether the layouter should draw a texture in the background of the bar.
    /// </summary>
    /// <returns>true if the layouter should draw a texture in the background</returns>
    public bool GetHasBackground()
    {
        return _hasBackground;
    }

    /// <summary>
    /// Sets whether the layouter should draw a texture in the background of the bar.
    /// </summary>
    /// <param name="hasBackground">true if the layouter should draw a texture in the background</param>
    public void SetHasBackground(bool hasBackground)
    {
        _hasBackground = hasBackground;
    }

    /// <summary>
    /// Sets the color of the background box that is drawn when HasBackground is true.
    /// </summary>
    /// <param name="color">color of the background box that is drawn when HasBackground is set to true.</param>
    public void SetBackgroundColor(Color color)
    {
        _backgroundColor = color;
    }

    /// <summary>
    /// Gets the color of the background box that may be drawn when HasBackground is true.
    /// </summary>
    /// <returns>color of the background box that may be drawn when HasBackground is true</returns>
    public Color GetBackgroundColor()
    {
        return _backgroundColor;
    }

    /// <summary>
    /// Sets the current progress (between 0 and 1) for the progress bar.
    /// </summary>
    /// <param name="progress">Current progress for the whole bar (up to 1)</param>
    public void SetProgress(float progress)
    {
        // Not clamped; values outside 0 to 1 reach the layouter as they are.
        _progress = progress;
    }

    /// <summary>
    /// Gets the current progress of the progress bar.
    /// </summary>
    /// <returns>Current progress of the progress bar</returns>
    public float GetProgress()
    {
        return _progress;
    }

    /// <summary>
    /// Returns the name of the GUIStyle
    /// </summary>
    /// <returns>m_oStyle</returns>
    public string GetGUIStyleName()
    {
        return m_oStyle;
    }

    /// <summary>
    /// Sets the name of the GUIStyle
    /// </summary>
    public void SetGUIStyleName(string oStyle)
    {
        m_oStyle = oStyle;
    }

    /// <summary>
    /// Only sets the _enabled flag; the meaning of phase is left to the layouter.
    /// </summary>
    public void SetPhase(bool phase)
    {
        _enabled = phase;
    }

    public bool GetPhase()
    {
        return _enabled;
    }
}
