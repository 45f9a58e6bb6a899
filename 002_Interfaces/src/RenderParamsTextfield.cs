using UnityEngine;

/// <summary>
/// This class holds all render relevant params for the textfield: the current text, the ghost text, the cursor settings, the masking for passwords
/// and whether the textfield already listens to key input.
/// </summary>
public class RenderParamsTextfield : RenderParamsInteractive
{
    private TextfieldDelegate _inputHandler; //delegate for the input of the textfield
    private Texture2D _normal, _hover, _active;
    
    //variables for the cursor
    private bool _cursor, _curserEnd;
    /// <summary>
    /// Default speed used until SetCursorSpeed is called.
    /// </summary>
    private float _cursorSpeed = 1.8f;
    private Color _cursorColor = Color.black;
    private int m_nFontSize;
    private Font m_oFont;
    private bool _isPassword, _activated;
    /// <summary>
    /// int.MaxValue means no limit, but the constructor always overwrites it with textLength.
    /// </summary>
    private int _textLength = int.MaxValue;
    /// <summary>
    /// Both start out empty, never null, until a setter passes null.
    /// </summary>
    private string _text = string.Empty, _emptyText = string.Empty;
    /// <summary>
    /// A space is the default mask, so masked characters show as blanks until another char is set.
    /// </summary>
    private char _maskChar = ' ';

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="oContent">Content of the Textfield.</param>
    /// <param name="oStyle">Style of the textfield.</param>
    /// <param name="inputHandler">Textfield has basic onValueChange string handler.</param>
    /// <param name="textLength">The maximum length of the string to be entered.</param>
    public RenderParamsTextfield(GUIContent oContent, string oStyle, TextfieldDelegate inputHandler, int textLength)
    {
        // The oContent and oStyle arguments are not stored by this constructor.
        m_strParamType = "textfield";
        _inputHandler = inputHandler;
        _textLength = textLength;
        // Starts inactive, so key input is ignored for the first frame until SetActivated(true) is
        // called.
        _activated = false;
    }

    /// <summary>
    /// Gets whether the textfield is marked as password or not (if yes it will show the last entered char and masks all the rest).
    /// </summary>
    /// <returns>_isPassword</returns>
    public bool GetIsPassword()
    {
        return _isPassword;
    }

    /// <summary>
    /// Sets whether the textfield is a password field or not. 
    /// </summary>
    /// <param name="isPassword">true if the textfield is a password field</param>
    public void SetIsPassword(bool isPassword)
    {
        _isPassword = isPassword;
    }

    /// <summary>
    /// Gets the char that is used to mask the text (e.g. ' ' or '*').
    /// </summary>
    /// <returns>_maskChar</returns>
    public char GetMaskChar()
    {
        return _maskChar;
    }

    /// <summary>
    /// Sets the char that is used to mask the text (e.g. ' ' or '*').
    /// </summary>
    /// <param name="maskChar">The character that is used as a mask.</param>
    public void SetMaskChar(char maskChar)
    {
        _maskChar = maskChar;
    }

    /// <summary>
    /// Sets whether the cursor should be dispayed on the end of the text, or keep the background and sets a cursor on the current insert position.
    /// </summary>
    /// <param name="cursor">Show cursor</param>
    public void SetCursor(bool cursor)
    {
        _cursor = cursor;
    }

    /// <summary>
    /// Returns whether the cursor is displayed after the end of the single. This further uses the cursorColor and if set, the cursorSpeed.
    /// </summary>
    /// <returns>Cursor set</returns>
    public bool GetCursor()
    {
        return _cursor;
    }

    /// <summary>
    /// Sets whether the cursor is drawn at the end of the text. On true, the last char is overwritten to simulate an insert.
    /// </summary>
    /// <param name="cursor">Cursor at end of text</param>
    public void SetCursorEnd(bool cursor)
    {
        // The field name is spelled "_curserEnd"; it backs the CursorEnd accessors.
        _curserEnd = cursor;
    }

    /// <summary>
    /// Gets whether the cursor is set to the end of the single.
    /// </summary>
    /// <returns>Cursor at end of text</returns>
    public bool GetCursorEnd()
    {
        return _curserEnd;
    }

    /// <summary>
    /// Sets the speed of the cursor. (Default = 1.8f)
    /// </summary>
    /// <param name="speed">Speed of the cursor.</param>
    public void SetCursorSpeed(float speed)
    {
        _cursorSpeed = speed;
    }

    /// <summary>
    /// Gets the speed of the cursor.
    /// </summary>
    /// <returns>Speed of the cursor.</returns>
    public float GetCursorSpeed()
    {
        return _cursorSpeed;
    }

    /// <summary>
    /// Sets the color of the cursor.
    /// </summary>
    /// <param name="color">Color of the cursor.</param>
    public void SetCursorColor(Color color)
    {
        _cursorColor = color;
    }

    /// <summary>
    /// Gets the color of the cursor. (Default is black.)
    /// </summary>
    /// <returns>Color of Cursor</returns>
    public Color GetCursorColor()
    {
        return _cursorColor;
    }

    /// <summary>
    /// Sets a text that is used as ghost text whenever the current content is empty. (Similar to "Type your username here", e.g. while login)
    /// </summary>
    /// <param name="text">Ghost textTest to be displayed when content is empty.</param>
    public void SetEmptyText(string text)
    {
        _emptyText = text;
    }

    /// <summary>
    /// Gets the ghost text that is displayed when no other text is entered.
    /// </summary>
    /// <returns>Current ghost text</returns>
    public string GetEmptyText()
    {
        return _emptyText;
    }

    /// <summary>
    /// Gets the currently entered text.
    /// </summary>
    /// <returns>_text</returns>
    public string GetText()
    {
        return _text;
    }

    /// <summary>
    /// Sets the currently entered text. This is only useful when setting new params after loading them from the search module (current search for the listbox).
    /// </summary>
    /// <param name="text">Text to set as current text</param>
    public void SetText(string text)
    {
        _text = text;
    }

    /// <summary>
    /// Set handler that is called when the text has changed.
    /// </summary>
    /// <param name="handler">Handler that is called when the text has changed.</param>
    public void SetHandler(TextfieldDelegate handler)
    {
        _inputHandler = handler;
    }

    /// <summary>
    /// Get the current handler.
    /// </summary>
    /// <returns>Textfield handler.</returns>
    public TextfieldDelegate GetHandler()
    {
        return _inputHandler;
    }

    /// <summary>
    /// Sets the maximum length for the entered string.
    /// </summary>
    /// <param name="length">Maximum string length.</param>
    public void SetTextLength(int length)
    {
        // Not checked against the current text, so lowering it does not shorten text already
        // entered.
        _textLength = length;
    }

    /// <summary>
    /// Gets the maximum string length.
    /// </summary>
    /// <returns>Maximum string length.</returns>
    public int GetTextLength()
    {
        return _textLength;
    }

    /// <summary>
    /// overrides the parent SetTexture, with lesser extensibility
    /// </summary>
    /// <param name="tex">texture</param>
    /// <param name="id">id</param>
    public override void SetTexture(Texture tex, int id)
    {
        // Ids 1 to 3 only; any other id is ignored.
        switch (id)
        {
            case 1:
                _normal = tex as Texture2D;
                break;
            case 2:
                _hover = tex as Texture2D;
                break;
            case 3:
                _active = tex as Texture2D;
                break;
        }
    }

    /// <summary>
    /// Gets the Texture (Normal) displayed in the background of the textfield.
    /// </summary>
    /// <returns>Texture in normal state</returns>
    public Texture2D GetTextureNormal()
    {
        return _normal;
    }

    /// <summary>
    /// Gets the Texture (Hover) displayed in the background of the textfield.
    /// </summary>
    /// <returns>Texture in hover state</returns>
    public Texture2D GetTextureHover()
    {
        return _hover;
    }

    /// <summary>
    /// Gets the Texture (Active) displayed in the background of the textfield.
    /// </summary>
    /// <returns>Texture in active state</returns>
    public Texture2D GetTextureActive()
    {
        return _active;
    }

    /// <summary>
    /// Sets the custom font that can be used for this particular textfield.
    /// </summary>
    /// <param name="oFont">Custom font for this textfield</param>
    public void SetFont(Font oFont)
    {
        m_oFont = oFont;
    }

    /// <summary>
    /// Gets the custom textfield font.
    /// </summary>
    /// <returns>FOnt of the textfield</returns>
    public Font GetFont()
    {
        return m_oFont;
    }

    /// <summary>
    /// Sets the font size for the textfield, if it shouldn't use the default style font size (e.g. for searching textfields in edit profiles)
    /// </summary>
    /// <param name="fontSize">Fontsize for the textfield</param>
    public void SetFontSize(int fontSize)
    {
        // Zero is the default when no font size is set.
        m_nFontSize = fontSize;
    }

    /// <summary>
    /// Gets the fontsize for the textfield.
    /// </summary>
    /// <returns>text size</returns>
    public int GetFontSize()
    {
        return m_nFontSize;
    }

    /// <summary>
    /// Sets whether the textbox is activated to listen to key input or not. Used to wait one frame after the textfield gets initialized.
    /// </summary>
    /// <param name="activate">Textbox is active</param>
    public void SetActivated(bool activate)
    {
        _activated = activate;
    }

    /// <summary>
    /// Gets whether the textbox is activated to listen to key input or not.
    /// </summary>
    /// <returns>_activated</returns>
    public bool IsActivated()
    {
        return _activated;
    }
}
