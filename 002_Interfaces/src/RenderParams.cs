/*
 * Stores the display settings shared by the derived widget descriptions, through paired getters
 * and setters that do no checking or conversion. Derived constructors set the type tag, and every
 * other value keeps its default until set.
 */
using UnityEngine;

public class RenderParams
{
	/// <summary>
	/// Type tag read by GetParamType. Only derived constructors set it, so a plain RenderParams or
	/// RenderParamsInteractive reports null.
	/// </summary>
	protected string m_strParamType;
	
	protected int _RenderPriority;
	protected Transform _Offset;
	protected Color _Color;
	protected int _TransformAnchor;
	protected int _ZPosition;
	protected int _Layer;
	protected bool _AlphaBlend;
	protected bool _isYUVFormatted;
	protected Vector2 _contentOffset;

    private bool _focus;
	private bool _isDragging;

	private BoolDelegate _boolHandler;

    /// <summary>
    /// Public, so it can also be set directly and not only through SetStyle.
    /// </summary>
    public string _style;

    public ScaleMode _scaleMode;
	
	private bool _lastBoxElement;

    private int _tableIndex;
	
	/// <summary>
	/// Starts with a zero content offset and an empty style. Color is all channels zero, so alpha
	/// is 0 until SetColor2D or SetAlpha sets it.
	/// </summary>
	public RenderParams() 
	{
        _contentOffset = Vector2.zero;
		_style = string.Empty;
    }
    public void SetFocus(bool focus) 
    {
        _focus = focus;
    }

    public bool GetFocus()
    {
        return _focus;
    }

	public BoolDelegate GetBoolHandler() {
	    return _boolHandler;
	}
	
	public string GetParamType() 
	{
		return m_strParamType;
	}
	
	public void SetRenderPriority(int renderPriority) 
	{
		_RenderPriority = renderPriority;
	}
	
	public int GetRenderPriority() 
	{
		return _RenderPriority;
	}
	
	
	
	public void SetLayer(int layer) 
	{
		_Layer = layer;
	}
	
	public int GetLayer() 
	{
		return _Layer;
	}
	
	/// <summary>
	/// Stores the Transform reference itself, so later changes to that Transform show through
	/// GetOffset.
	/// </summary>
	public void SetOffset(Transform offset) 
	{
		_Offset = offset;	
	}
	
	public Transform GetOffset() 
	{
		return _Offset;	
	}
	
	public void SetColor2D(Color color2d)
	{
		_Color = color2d;	
	}
	
	public Color GetColor2D()
	{
		return _Color;	
	}

    /// <summary>
    /// Changes only the alpha of the stored color, in place, and a later SetColor2D replaces alpha
    /// as well. Example: color (1,0,0,1), then SetAlpha(0.5), gives (1,0,0,0.5).
    /// </summary>
    public void SetAlpha(float alpha)
    {
        _Color.a = alpha;
    }
    public float GetAlpha()
    {
        return _Color.a;
    }
	
	public void SetTransformAnchor(int Anchor)
	{
		_TransformAnchor = Anchor;	
	}
	
	public int GetTransformAnchor()
	{
		return _TransformAnchor;	
	}
	
	public void SetZPosition(int ZPosition)
	{
		_ZPosition = ZPosition;	
	}
	
	public int GetZPosition()
	{
		return _ZPosition;
	}
	
	public void SetAlphaBlend(bool alphaBlend)
	{
		_AlphaBlend = alphaBlend;	
	}
	
	public bool GetAlphaBlend()
	{
		return _AlphaBlend;
	}
	
	public void SetYUVFormat(bool isYUVFormatted)
	{
		_isYUVFormatted = isYUVFormatted;	
	}
	
	public bool GetYUVFormatted() 
	{
		return _isYUVFormatted;
	}
	
	public Vector2 GetContentOffset() 
	{
	    return _contentOffset;
	}
	
	public void SetContentOffset(Vector2 offset) 
	{
	    _contentOffset = offset;
	}

    public string GetStyle()
    {
        return _style;
    }

    public void SetStyle(string style)
    {
        _style = style;
    }

    public void SetScaleMode(ScaleMode scaleMode)
    {
        _scaleMode = scaleMode;
    }

    public ScaleMode GetScaleMode()
    {
        return _scaleMode;
    }
	
	public bool GetLastBoxElement() 
	{
	    return _lastBoxElement;
	}

    public void SetLastBoxElement(bool last) 
	{
	    _lastBoxElement = last;
	}

    public void SetTableIndex(int index)
    {
        _tableIndex = index;
    }

    public int GetTableIndex()
    {
        return _tableIndex;
    }
}
