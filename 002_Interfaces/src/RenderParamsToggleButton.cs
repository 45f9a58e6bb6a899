using UnityEngine;

/// <summary>
/// This class holds all relevant render params for the toggle button. The states (On/Off) are returned by a int delegate. The state can be changed by simply pressing keyRight or
/// keyLeft in the renderer.
/// </summary>
public class RenderParamsToggleButton : RenderParamsInteractive
{
    public GUIContent m_oContent;
    private IntDelegate _oHandler;
    private bool _value;
    private Texture2D _stateOn, _stateOff, _stateOnFocus, _stateOffFocus;


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="oContent">Text of the togglebutton (Text or texture).</param>
    /// <param name="oStyle">The style of the togglebutton.</param>
    /// <param name="oHandler">Handler that returns the new value (on/off) of the togglebutton.</param>
    /// <param name="value">Initial value of the togglebutton.</param>
    public RenderParamsToggleButton(GUIContent oContent, string oStyle, IntDelegate oHandler, bool value = false)
    {
        // oStyle is not stored here.
        m_strParamType = "toggleButton";
        m_oContent = oContent;
        _oHandler = oHandler;
        _value = value;
    }

    /// <summary>
    /// Gets the content of the togglebutton (Text or texture).
    /// </summary>
    /// <returns>Text resp. content of the togglebutton.</returns>
    public GUIContent GetGUIContent()
    {
        return m_oContent;
    }

    /// <summary>
    /// Sets the content of the togglebutton (Text or texture).
    /// </summary>
    /// <param name="oContent">Text resp. content of the togglebutton.</param>
    public void SetGUIContent(GUIContent oContent)
    {
        m_oContent = oContent;
    }

    /// <summary>
    /// Sets the value of the togglebutton.
    /// </summary>
    /// <param name="value">Value of the togglebutton.</param>
    public void SetToggleButtonValue(bool value)
    {
        _value = value;
    }

    /// <summary>
    /// Gets the value of the toggle button.
    /// </summary>
    /// <returns>Value of the togglebutton.</returns>
    public bool GetToggleButtonValue()
    {
        return _value;
    }

    /// <summary>
    /// Gets the text of the togglebutton.
    /// </summary>
    /// <returns>Text of togglebutton.</returns>
    public string GetText()
    {
        // Throws a NullReferenceException if the content was set to null.
        return m_oContent.text;
    }

    /// <summary>
    /// Sets the text of the togglebutton.
    /// </summary>
    /// <param name="text">Text of togglebutton.</param>
    public void SetText(string text)
    {
        // Changes the shared GUIContent object in place, so every holder of that object sees the
        // new text.
        m_oContent.text = text;
    }

    /// <summary>
    /// Set handler that is called when the button state changes.
    /// </summary>
    /// <param name="oHandler">Handler that is called when the button state changes.</param>
    public void SetHandler(IntDelegate oHandler)
    {
        this._oHandler = oHandler;
    }

    /// <summary>
    /// Get the handler.
    /// </summary>
    /// <returns>Handler</returns>
    public IntDelegate GetHandler()
    {
        return this._oHandler;
    }

    /// <summary>
    /// overrides the parent SetTexture, with lesser extensibility
    /// </summary>
    /// <param name="tex">texture</param>
    /// <param name="id">id</param>
    public override void SetTexture(Texture tex, int id)
    {
        // Ids 1 to 4 map to on, off, on with focus and off with focus; other ids are ignored.
        switch (id)
        {
            case 1:
                _stateOn = tex as Texture2D;
                break;
            case 2:
                _stateOff = tex as Texture2D;
                break;
            case 3:
                _stateOnFocus = tex as Texture2D;
                break;
            case 4:
                _stateOffFocus = tex as Texture2D;
                break;
        }
    }

    /// <summary>
    /// Gets the texture for the state on without focus as Texture2D.
    /// </summary>
    /// <returns>Texture state on without focus</returns>
    public Texture2D GetTextureStateOn()
    {
        return _stateOn;
    }

    /// <summary>
    /// Gets the texture for the state off without focus as Texture2D.
    /// </summary>
    /// <returns>Texture state off without focus</returns>
    public Texture2D GetTextureStateOff()
    {
        return _stateOff;
    }

    /// <summary>
    /// Gets the texture for the state on with focus as Texture2D.
    /// </summary>
    /// <returns>Texture state on with focus</returns>
    public Texture2D GetTextureStateOnFocus()
    {
        return _stateOnFocus;
    }

    /// <summary>
    /// Gets the texture for the state off with focus as Texture2D.
    /// </summary>
    /// <returns>Texture state off with focus</returns>
    public Texture2D GetTextureStateOffFocus()
    {
        return _stateOffFocus;
    }
}
