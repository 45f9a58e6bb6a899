/*
 * Describes a clickable button: its GUIContent, an int handler, a repeat flag, per-state textures
 * and a position delegate. The handler and the delegate are only stored here, for a renderer to
 * fetch and call.
 */
using UnityEngine;

public class RenderParamsButton : RenderParamsInteractive {
    /// <summary>
    /// Public field, so it may be swapped directly as well as through SetGUIContent.
    /// </summary>
    public GUIContent _content;
	private IntDelegate _handler;
	private bool _repeat;

	private Texture2D _normal;
    private Texture2D _hover;
    private Texture2D _active;
    private Texture2D _focus;
    
    private Vector2Delegate _positionDelegate;	

	/// <summary>
	/// oContent is stored as _content; oStyle is not stored.
	/// </summary>
	public RenderParamsButton(GUIContent oContent, string oStyle,
		IntDelegate oHandler, bool oRepeat = false) 
	{
		m_strParamType = "button";
		
		_content = oContent;
		_handler = oHandler;
		_repeat = oRepeat;
	}
	
	public GUIContent GetGUIContent() 
	{
		return _content;
	}
	
	public void SetGUIContent(GUIContent oContent) 
	{
		_content = oContent;
	}	
	
	/// <summary>
	/// Throws while _content is null.
	/// </summary>
	public string GetText() 
	{
		return _content.text;
	}
	
	/// <summary>
	/// Writes into the GUIContent object itself, so anything else holding the same content sees the
	/// new text. Throws when _content is null.
	/// </summary>
	public void SetText(string text) 
	{
		_content.text = text;
	}
	
	public void SetHandler(IntDelegate oHandler) 
	{
	    _handler = oHandler;
	}

	public IntDelegate GetHandler() 
	{
	    return _handler;
	}
	
	public void SetRepeat(bool oRepeat)
	{
		_repeat = oRepeat;
	}
	
	public bool GetRepeat() 
	{
		return _repeat;
	}

	/// <summary>
	/// Ids 1 to 4 fill the normal, hover, active and focus slots, and other ids do nothing. A
	/// texture that is not a Texture2D stores null through the as cast, which clears that slot.
	/// </summary>
	public override void SetTexture(Texture tex, int id)
    {
		switch(id) 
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
            case 4:
                _focus = tex as Texture2D;
                break;
			default:
			break;
		}
	}

	public Texture2D GetTextureNormal() 
	{
		return _normal;
	}
	
	public Texture2D GetTextureHover() 
	{
		return _hover;
	}
	
	public Texture2D GetTextureActive() 
	{
		return _active;
	}
    public Texture2D GetTextureFocus()
    {
        return _focus;
    }
	
	
	public void SetPositionDelegate(Vector2Delegate positionDelegate) {
		_positionDelegate = positionDelegate;
	}
	
	public Vector2Delegate GetPositionDelegate() {
		return _positionDelegate;
	}	
}
