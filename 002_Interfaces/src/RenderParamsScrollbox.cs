using UnityEngine;

/// <summary>
/// This class provides all get and set functions of the render parameters provided to the scroll box layouter.
/// </summary>
public class RenderParamsScrollbox : RenderParams
{
    private Rect _viewRect;
    private bool _scrollable;
    private string _scrollBarStyleVertical;
    private float _scrollBarOffset;
    private float _scrollBarWidth;
    private Vector2 _scrollPosition;
    private Vector2Delegate _scrollViewHandler;
    private KeyValuePairDelegate<string, Vector2> _layoutedPostionHandler;
    private Texture2D _normalVertical, _hoverVertical, _activeVertical, _sliderBarVertical, _background;
    private float _scrollViewHeight;
    private bool _closeView;

    /// <summary>
    /// Constructor that calls the parents constructor and sets typename to 'scrollbox.
    /// </summary>
    public RenderParamsScrollbox()
    {
        // This key is what the layouter matches on.
        m_strParamType = "scrollbox";
    }

    /// <summary>
    /// Sets the height of the scroll view.
    /// </summary>
    /// <param name="size">height of the scroll view</param>
    public void SetScrollViewHeight(float size)
    {
        _scrollViewHeight = size;
    }

    /// <summary>
    /// Gets the height of the scroll view.
    /// </summary>
    /// <returns>height of the scroll view</returns>
    public float GetScrollViewHeight()
    {
        return _scrollViewHeight;
    }

    /// <summary>
    /// Sets the position of the scroll view.
    /// </summary>
    /// <param name="position">Position of the scroll view</param>
    public void SetScrollBarPositions(Vector2 position)
    {
        // One Vector2 holds the offsets of both axes.
        _scrollPosition = position;
    }

    /// <summary>
    /// Gets the position of the scroll view.
    /// </summary>
    /// <returns>Position of the scroll view</returns>
    public Vector2 GetScrollBarPositions()
    {
        return _scrollPosition;
    }

    /// <summary>
    /// Sets the style of the vertical scroll view. 
    /// </summary>
    /// <param name="style">Style of the vertical scroll view</param>
    public void SetScrollBarStyleVertical(string style)
    {
        _scrollBarStyleVertical = style;
    }

    /// <summary>
    /// Gets the style of the vertical scroll view.
    /// </summary>
    /// <returns>Style of the vertical scroll view</returns>
    public string GetScrollBarStyleVertical()
    {
        return _scrollBarStyleVertical;
    }

    /// <summary>
    /// Sets the offset of the scroll view. 
    /// </summary>
    /// <param name="offset">Offset of the scroll position</param>
    public void SetScrollBarOffset(float offset)
    {
        _scrollBarOffset = offset;
    }

    /// <summary>
    /// Gets the offset of the scroll position.
    /// </summary>
    /// <returns>Offset of the scroll position</returns>
    public float GetScrollBarOffset()
    {
        return _scrollBarOffset;
    }

    /// <summary>
    /// Sets the handler that is called from the layouter when the user scrolls the scrollview.
    /// </summary>
    /// <param name="oHandler">Handler that returns information about the position of the scrollview after scrolling</param>
    public void SetScrollViewHandler(Vector2Delegate oHandler)
    {
        _scrollViewHandler = oHandler;
    }

    /// <summary>
    /// Gets the handler that returns information about the position of the scrollview after scrolling. 
    /// </summary>
    /// <returns>the handler that returns information about the position of the scrollview after scrolling. </returns>
    public Vector2Delegate GetScrollViewHandler()
    {
        return _scrollViewHandler;
    }

    /// <summary>
    /// Set the handler that is called when the layouter has the view arranged. Usually all height calculations are based on the current module.
    /// </summary>
    /// <param name="oHandler">Handler</param>
    public void SetLayoutedPositionHandler(KeyValuePairDelegate<string, Vector2> oHandler)
    {
        _layoutedPostionHandler = oHandler;
    }

    /// <summary>
    /// Gets the handler that is called when the layouter has the view arranged. You can then use all calculated values to e.g. size a window optimal. 
    /// </summary>
    /// <returns>Handler</returns>
    public KeyValuePairDelegate<string, Vector2> GetLayoutedPositionHandler()
    {
        return _layoutedPostionHandler;
    }

    /// <summary>
    /// Sets the textures that are used to renderer the backgrount and the scrollbar. The first parameter defines the textures slot.
    /// </summary>
    /// <param name="tex">Texture that is used by the layouter. Keep in mind that it has to be converted to Texture2D</param>
    /// <param name="id">Slot number, 1 = background, 2 = normal, 3 = hover, 4 = active, 5 = slider</param>
    public void SetTexture(Texture tex, int id)
    {
        // Ids outside 1 to 5 are ignored without any error. The "as" cast gives null when the
        // texture is not a Texture2D, which clears the slot.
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
        }
    }

    /// <summary>
    /// Gets the background of the scroll view.
    /// </summary>
    /// <returns>Background of the scroll view as Texture2D</returns>
    public Texture2D GetTextureBackground()
    {
        return _background;
    }

    /// <summary>
    /// Gets the texture of the scroll view for a normal state.
    /// </summary>
    /// <returns>Texture for the normal scroll view as Texture2D</returns>
    public Texture2D GetTextureNormalVertical()
    {
        return _normalVertical;
    }

    /// <summary>
    /// Gets the texture of the scroll view for a hover state.
    /// </summary>
    /// <returns>Texture for the hover state of the scroll view as Texture2D</returns>
    public Texture2D GetTextureHoverVertical()
    {
        return _hoverVertical;
    }

    /// <summary>
    /// Gets the texture of the scroll view for a active state.
    /// </summary>
    /// <returns>Texture for the active state of the scroll view as Texture2D</returns>
    public Texture2D GetTextureActiveVertical()
    {
        return _activeVertical;
    }

    /// <summary>
    /// Gets the texture of the scroll view for the Scrollbar Slider.
    /// </summary>
    /// <returns>Texture of the scroll view Scrollbar.</returns>
    public Texture2D GetTextureScrollBarVertical()
    {
        return _sliderBarVertical;
    }

    /// <summary>
    /// Sets whether the scroll view should be closed or not due to scrolling into the borders of the element.
    /// </summary>
    /// <param name="close">Should the scroll view be closed</param>
    public void SetCloseScrollView(bool close)
    {
        _closeView = close;
    }

    /// <summary>
    /// Gets whether the scroll view should be closed.
    /// </summary>
    /// <returns>true if the scroll view should be closed</returns>
    public bool GetCloseScrollView()
    {
        return _closeView;
    }
}
