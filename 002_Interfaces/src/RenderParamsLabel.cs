/*
 * Describes a text label: text, font, size, alignment, wrap and overflow, plus optional scrolling
 * settings, vertical scrollbar textures, and size and position delegates. It only stores values
 * for a renderer to read. Scrolling is off, and the handlers and textures stay null until they are
 * set.
 */
using UnityEngine;

public class RenderParamsLabel : RenderParams
{
	private string m_strText;
	private int m_nFontSize;
	private TextAnchor m_oTextAlignment;
	private bool m_bWordWrap;
	private bool m_bOverflow;
	private Font m_oFont;

    private Rect _viewRect;

    /// <summary>
    /// False by default, since the constructor never sets it.
    /// </summary>
    private bool _scrollable;
    private string _scrollBarStyleVertical;
    private string _scrollBarStyleHorizontal;
    private float _scrollBarOffset;
    private float _scrollBarWidth;
    private Vector2 _scrollPosition;

    /// <summary>
    /// These delegates are only stored; nothing in this class calls them.
    /// </summary>
    private Vector2Delegate _scrollViewHandler;
    private Vector2Delegate _RecSizeHandler;
    private Vector2Delegate _TextSizeHandler;
    private Vector2Delegate _RecPositionHandler;

    private Texture2D _normalVertical;
    private Texture2D _hoverVertical;
    private Texture2D _activeVertical;

    private Texture2D _sliderBarVertical;
    private Texture2D _background;

    /// <summary>
    /// Defaults give a size-20, upper-left, word-wrapped label with no overflow and a null font.
    /// Example: new RenderParamsLabel("Hi") yields exactly those values, with the text Hi.
    /// </summary>
    public RenderParamsLabel(string strText, int nFontSize = 20, TextAnchor oTextAlignment = TextAnchor.UpperLeft, bool bWordWrap = true, 
		Font oFont = null, bool bOverflow = false)
	{
		m_strParamType = "label";
		m_strText = strText;
		m_nFontSize = nFontSize;
		m_oTextAlignment = oTextAlignment;
		m_bWordWrap = bWordWrap;
		m_bOverflow = bOverflow;
		m_oFont = oFont;
	}

    public void SetScrollable(bool scrollable)
    {
        _scrollable = scrollable;
    }

    public bool GetScrollable()
    {
        return _scrollable;
    }

	/// <summary>
	/// Both axes of the scroll position sit in this one Vector2.
	/// </summary>
	public void SetScrollBarPositions(Vector2 position) 
	{
	    _scrollPosition = position;
	}
	
	public Vector2 GetScrollBarPositions() 
	{
	    return _scrollPosition;
	}

    public void SetScrollBarStyleVertical(string style)
    {
        _scrollBarStyleVertical = style;
    }

    public string GetScrollBarStyleVertical()
    {
        return _scrollBarStyleVertical;
    }

    public void SetScrollBarStyleHorizontal(string style)
    {
        _scrollBarStyleHorizontal = style;
    }

    public string GetScrollBarStyleHorizontal()
    {
        return _scrollBarStyleHorizontal;
    }

    public void SetScrollBarOffset(float offset)
    {
        _scrollBarOffset = offset;
    }

    public float GetScrollBarOffset()
    {
        return _scrollBarOffset;
    }

    public void SetScrollBarWidth(float width)
    {
        _scrollBarWidth = width;
    }

    public float GetScrollBarWidth()
    {
        return _scrollBarWidth;
    }

    public void SetScrollViewHandler(Vector2Delegate oHandler)
    {
        _scrollViewHandler = oHandler;
    }

    public Vector2Delegate GetScrollViewHandler()
    {
        return _scrollViewHandler;
    }

    public void SetRecSizeHandler(Vector2Delegate oHandler)
    {
        _RecSizeHandler = oHandler;
    }

    /// <summary>
    /// Returns the delegate stored by SetRecSizeHandler, not a size, so a caller must invoke it to
    /// get a value.
    /// </summary>
    public Vector2Delegate GetRecSize()
    {
        return _RecSizeHandler;
    }

    public void SetRecPositionHandler(Vector2Delegate oHandler)
    {
        _RecPositionHandler = oHandler;
    }

    /// <summary>
    /// Returns the delegate stored by SetRecPositionHandler, not a position.
    /// </summary>
    public Vector2Delegate GetRecPosition()
    {
        return _RecPositionHandler;
    }


    public void SetTextSizeHandler(Vector2Delegate oHandler)
    {
        _TextSizeHandler = oHandler;
    }

    /// <summary>
    /// Returns the delegate stored by SetTextSizeHandler, not a measured size.
    /// </summary>
    public Vector2Delegate GetTextSize()
    {
        return _TextSizeHandler;
    }

    /// <summary>
    /// This is not an override: the class derives from RenderParams, so only calls through a
    /// RenderParamsLabel reference reach it. Ids 1 to 5 fill the background and vertical scrollbar
    /// textures, and other ids do nothing. A texture that is not a Texture2D stores null.
    /// </summary>
    public void SetTexture(Texture tex, int id)
    {
        switch (id)
        {
            case 1:
                _background = tex as Texture2D;
                break;
            case 2:
                _normalVertical = tex as Texture2D;
                break;
            case 3:
                _hoverVertical = tex as Texture2D;
                break;
            case 4:
                _activeVertical = tex as Texture2D;
                break;
            case 5:
                _sliderBarVertical = tex as Texture2D;
                break;
            default:
                break;
        }
    }

    public Texture2D GetTextureBackground()
    {
        return _background;
    }

    public Texture2D GetTextureNormalVertical()
    {
        return _normalVertical;
    }

    public Texture2D GetTextureHoverVertical()
    {
        return _hoverVertical;
    }

    public Texture2D GetTextureActiveVertical()
    {
        return _activeVertical;
    }

    public Texture2D GetTextureScrollBarVertical()
    {
        return _sliderBarVertical;
    }

    
	/// <summary>
	/// A null font is accepted and stored as is.
	/// </summary>
	public void SetFont(Font oFont) 
	{
		m_oFont = oFont;
	}
	
	public Font GetFont() 
	{
		return m_oFont;
	}
	
	/// <summary>
	/// Replaces only the text, so font, size and alignment stay as they were.
	/// </summary>
	public void SetText(string text)
	{
		m_strText = text;
	}
	
	public void SetFontSize(int fontSize)
	{
		m_nFontSize = fontSize;
	}
	
	public void SetTextAlignment(TextAnchor oTextAlignment)
	{
		m_oTextAlignment = oTextAlignment;
	}
	
	public string GetText()
	{
		return m_strText;
	}
	
	public int GetFontSize()
	{
		return m_nFontSize;
	}	
	
	public TextAnchor GetTextAlignment()
	{
		return m_oTextAlignment;
	}
	
	public void SetWordWrap(bool bWordWrap)
	{
		m_bWordWrap = bWordWrap;
	}

	public bool GetWordWrap()
	{
		return m_bWordWrap;
	}	
	
	public void SetOverflow(bool bOverflow)
	{
		m_bOverflow = bOverflow;
	}
	
	public bool GetOverflow()
	{	
		return m_bOverflow;
	}
}
