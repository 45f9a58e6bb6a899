/*
 * Describes a drop-down: a list of toggle-button entries built from GUIContent items, scroll-view
 * settings, vertical scrollbar textures, font settings, handlers, and open and selection state.
 * Entries exist only after SetEntryList, which rebuilds the list with the current entry style.
 * Texture ids 6 and 7 are passed on to each entry that exists at that moment, so call SetEntryList
 * before setting them. Index-based calls act on single entries by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderParamsCombobox : RenderParamsInteractive {

	private string _entryStyle;
	private string _iconStyle;
	
	private string _scrollStyleVertical;
	private string _scrollStyleHorizontal;
	
	private float _textOffset;
	
	private Font _font;
	private int _fontSize;
	
	private float _scrollBarOffset;
	private float _scrollBarWidth;
	private float _entryOffset;
	
	private Rect _viewRect;
	
	private IntDelegate _handler;
	private Vector2Delegate _scrollViewHandler;
	
	private Vector2 _entrySize;

	private Texture2D _normalVertical;
	private Texture2D _hoverVertical;
	private Texture2D _activeVertical;

	private Texture2D _sliderBarVertical;
	private Texture2D _background;
	
	private List<RenderParamsToggleButton> _listEntries = new List<RenderParamsToggleButton>();
	
	private Vector2 _scrollPosition;
	
	private bool _open;
	
	private string _selection;
	
	/// <summary>
	/// Starts closed, with an empty selection and no entries. The entry style given here is the one
	/// SetEntryList uses for each entry, unless SetEntryStyle changes it first.
	/// </summary>
	public RenderParamsCombobox(List<GUIContent> oContents, string oStyle,
		string oEntryStyle, IntDelegate oHandler) 
	{
		m_strParamType = "combobox";
		_entryStyle = oEntryStyle;
		_iconStyle = string.Empty;
		_handler = oHandler;
		_listEntries = new List<RenderParamsToggleButton>();
		_open = false;
		_selection = string.Empty;
	}
	
	/// <summary>
	/// Reaches only the entries present now, so entries created later by SetEntryList do not get
	/// this texture.
	/// </summary>
	public void SetTextureEntry(Texture tex, int id) 
	{
		_listEntries.ForEach(x => x.SetTexture(tex, id));
	}

	public void SetEntryStyle(string style) 
	{
		_entryStyle = style;
	}
	
	public string GetEntryStyleName() 
	{
		return _entryStyle;
	}
	
	public void SetIconStyle(string style) 
	{
		_iconStyle = style;
	}
	
	public string GetIconStyleName() 
	{
		return _iconStyle;
	}
	
		public void SetScrollStyleVertical(string style) 
	{
		_scrollStyleVertical = style;
	}
	
	public string GetScrollStyleVertical() 
	{
		return _scrollStyleVertical;
	}

	public void SetViewRect(Rect viewRect) 
	{
	    _viewRect = viewRect;
	}

	public Rect GetViewRect() 
	{
	    return _viewRect;
	}
	
	/// <summary>
	/// Clears first, which drops the earlier entries together with their toggle values and entry
	/// textures. Each new entry takes the entry style current at this call and a null handler.
	/// Throws when oContents is null.
	/// </summary>
	public void SetEntryList(List<GUIContent> oContents) 
	{
		_listEntries.Clear();
		oContents.ForEach(x => _listEntries.Add(new RenderParamsToggleButton(x, _entryStyle, null)));
	}

    /// <summary>
    /// Returns the live list, so changes a caller makes alter this combobox's entries.
    /// </summary>
    public List<RenderParamsToggleButton> GetEntryList()
	{
		return _listEntries;
	}
	
	/// <summary>
	/// Ids 1 to 5 fill the background and vertical scrollbar textures, and ids 6 and 7 go to every
	/// entry as ids 1 and 2. Other ids do nothing, and a texture that is not a Texture2D stores
	/// null.
	/// </summary>
	public override void SetTexture(Texture tex, int id) 
	{
		switch(id) 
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
		case 6:
			SetTextureEntry(tex, 1);
			break;
		case 7:
			SetTextureEntry(tex, 2);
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
	
	public void SetEntrySize(Vector2 size) 
	{
		_entrySize = size;
	}

	public Vector2 GetEntrySize() 
	{
		return _entrySize;
	}
	
	public void SetTextOffset(float offset) 
	{
		_textOffset = offset;
	}

	public float GetTextOffset() 
	{
		return _textOffset;
	}

	public void SetEntryOffset(float offset) 
	{
		_entryOffset = offset;
	}

	public float GetEntryOffset() 
	{
		return _entryOffset;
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

	public void SetFont(Font font) 
	{
		_font = font;
	}
	
	public Font GetFont() 
	{
		return _font;
	}

	public void SetFontSize(int fontSize) 
	{
		_fontSize = fontSize;
	}
	
	public int GetFontSize() 
	{
		return _fontSize;
	}
	
	public void SetButtonHandler(IntDelegate oHandler) 
	{
	    _handler = oHandler;
	}
	
	public IntDelegate GetButtonHandler() 
	{
	    return _handler;
	}
	
	public void SetScrollViewHandler(Vector2Delegate oHandler) 
	{
	    _scrollViewHandler = oHandler;
	}
	
	public Vector2Delegate GetScrollViewHandler() 
	{
	    return _scrollViewHandler;
	}
	
	public void SetScrollPosition(Vector2 value) 
	{
	    _scrollPosition = value;
	}
	
	public Vector2 GetScrollPosition() 
	{
	    return _scrollPosition;
	}

	/// <summary>
	/// Indexes at or past Count are ignored. A negative index reaches the list indexer, which
	/// throws.
	/// </summary>
	public void ChangeEntryStyle(int index, string entryStyle)
	{
		if(index >= _listEntries.Count) 
		{
			return;
		}
		
		_listEntries[index].SetStyle(entryStyle);
	}
	
	/// <summary>
	/// Reads the entry's value and stores its negation. Unlike ChangeEntryStyle it does no range
	/// check, so any out-of-range index throws.
	/// </summary>
	public void ToggleButtonValue(int index) 
	{
		RenderParamsToggleButton oRenderParamsToggleButton = _listEntries[index];
		bool value = oRenderParamsToggleButton.GetToggleButtonValue();
		oRenderParamsToggleButton.SetToggleButtonValue(!value);
	}

	/// <summary>
	/// Also unchecked, so the index must lie within the entry list.
	/// </summary>
	public void SetButtonValue(int index, bool value) 
	{
		RenderParamsToggleButton oRenderParamsToggleButton = _listEntries[index];

		oRenderParamsToggleButton.SetToggleButtonValue(value);
	}
	
	public void SetOpen(bool open) 
	{
		_open = open;
	}
	
	public bool GetOpen() 
	{
		return _open;
	}
	
	/// <summary>
	/// Stored as given; nothing in this class ties it to an entry.
	/// </summary>
	public void SetSelection(string selection) 
	{
		_selection = selection;
	}
	
	public string GetSelection() 
	{
		return _selection;
	}
}
