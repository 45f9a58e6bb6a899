using UnityEngine;

/// <summary>
/// The class holds all relevant render parameters for selectable slider with two possible values the user may select from. 
/// </summary>
public class RenderParamsSlider : RenderParamsInteractive
{
    private SliderDelegate _oHandler;
    private BoolDelegate _boolHandler;
    private float _currentValue, _rightValue, _leftValue;
    private bool _activated, _dragging;
    private float _thumbWidth, _thumbHeight;
    private Texture2D _normal, _hover, _active, _sliderBar;

    /// <summary>
    /// Constructor that sets the paramType to slider and stores the given values and handlers.
    /// </summary>
    /// <param name="currentValue">Current value that is displayed by the slider Thumb.</param>
    /// <param name="minValue">The minimum value of the slider</param>
    /// <param name="maxValue">The maximum value of the slider</param>
    /// <param name="style">The GUIStyle name that is used to render the slider.</param>
    /// <param name="oHandler">Slider delegate that is called when dragging the thumb.</param>
    /// <param name="boolHandler">The Bool Delegate that is called e.g. when the user presses space to switch interpolation mode.</param>
    /// <param name="dragging">Determines whether the slider thumb should be allowed to be dragged by the mouse. If false, clicking the slider does not move the thumb.</param>
    public RenderParamsSlider(float currentValue, float minValue, float maxValue, string style, SliderDelegate oHandler, BoolDelegate boolHandler, bool dragging)
    {
        // Key that the layouter matches on.
        m_strParamType = "slider";
        _oHandler = oHandler;
        _boolHandler = boolHandler;
        _currentValue = currentValue;
        // minValue is stored as the right value and maxValue as the left value, so GetRightValue
        // returns the minimum passed to the constructor.
        _rightValue = minValue;
        _leftValue = maxValue;
        // A new slider always starts unfocused, whatever the caller intends.
        _activated = false;
        // False makes the thumb jump on a click instead of being dragged.
        _dragging = dragging;

    }

    /// <summary>
    /// Sets the current value that the thumb is displayed at.
    /// </summary>
    /// <param name="value">Value that is displayed by the thumb.</param>
    public void SetCurrentValue(float value)
    {
        _currentValue = value;
    }

    /// <summary>
    /// Gets the value that is curretly displayed by the thumb.
    /// </summary>
    /// <returns>Value that is displayed by the thumb.</returns>
    public float GetCurrentValue()
    {
        return _currentValue;
    }

    /// <summary>
    /// Sets whether the slider is focused or not.
    /// </summary>
    /// <param name="active">Slider is focused</param>
    public void SetActive(bool active)
    {
        _activated = active;
    }

    /// <summary>
    /// Gets whether the slider is focused or not.
    /// </summary>
    /// <returns>Slider is focused</returns>
    public bool GetActive()
    {
        return _activated;
    }

    /// <summary>
    /// Sets whether the thumb should be draggable.
    /// </summary>
    /// <param name="value">Indicator, whether the thumb should be draggable or not</param>
    public void SetDragging(bool value)
    {
        _dragging = value;
    }

    /// <summary>
    /// Gets whether the thumb is draggable or not.
    /// </summary>
    /// <returns>Indicator, whether the thumb should be draggable or not, false will lead to a non draggable thumb and a thumb only jumping when cliking on the slider bar.</returns>
    public bool GetDragging()
    {
        return _dragging;
    }

    /// <summary>
    /// Sets the bool handler. This handler is called additionally to the normal slider handler, because it sends a simple boolean value rather than a float. The layouter maps the values
    /// according to the number of steps. The bool handler is called e.g. when the user switches the thumb step mode by pressing space when the thumb is focused.
    /// </summary>
    /// <param name="boolHandler">Handler that can be called additionally to the slider handler</param>
    public void SetBoolHandler(BoolDelegate boolHandler)
    {
        _boolHandler = boolHandler;
    }

    /// <summary>
    /// Gets the bool handler that can be called additionally to the normal slider handler.
    /// </summary>
    /// <returns>Bool Hanlder (Usually switch interpolation mode)</returns>
    public BoolDelegate GetBoolHandler()
    {
        return _boolHandler;
    }

    /// <summary>
    /// Sets the right value for the slider. The thumb is moved the amount of the step distance, whenever the user presses keyUp.
    /// </summary>
    /// <param name="rightVal">Current value for steps to increase, when keyUp is pressed</param>
    public void SetRightValue(float rightVal)
    {
        // Overwrites the minimum given to the constructor, because it uses the same field.
        _rightValue = rightVal;
    }

    /// <summary>
    /// Gets the amount of steps that should be increased when keyUp is pressed when the slider is focused.
    /// </summary>
    /// <returns>_rightValue</returns>
    public float GetRightValue()
    {
        return _rightValue;
    }

    /// <summary>
    /// Sets the amount of steps for the left value. The left value is used when the user presses keyDown when the slider is focused.
    /// </summary>
    /// <param name="leftVal">Left value of the slider</param>
    public void SetLeftValue(float leftVal)
    {
        // Overwrites the maximum given to the constructor, because it uses the same field.
        _leftValue = leftVal;
    }

    /// <summary>
    /// Gets the left value of the slider.
    /// </summary>
    /// <returns>_leftValue</returns>
    public float GetLeftValue()
    {
        return _leftValue;
    }

    /// <summary>
    /// Sets the handler that can be called to recreate the render parameters for the slider. It is used to switch between linear and logarithmic value adjustment.
    /// </summary>
    /// <param name="oHandler">Handler to recreate render parameters</param>
    public void SetHandler(SliderDelegate oHandler)
    {
        this._oHandler = oHandler;
    }

    /// <summary>
    /// Gets the handler of this render params.
    /// </summary>
    /// <returns>Handler</returns>
    public SliderDelegate GetHandler()
    {
        return this._oHandler;
    }

    /// <summary>
    /// Sets the thumb width.
    /// </summary>
    /// <param name="thumbWidth">width of thumb</param>
    public void SetThumbWidth(float thumbWidth)
    {
        _thumbWidth = thumbWidth;
    }

    /// <summary>
    /// Gets the thumb width.
    /// </summary>
    /// <returns>width of thumb</returns>
    public float GetThumbWidth()
    {
        return _thumbWidth;
    }

    /// <summary>
    /// Sets the thumb height.
    /// </summary>
    /// <param name="thumbHeight">height of thumb</param>
    public void SetThumbHeight(float thumbHeight)
    {
        _thumbHeight = thumbHeight;
    }

    /// <summary>
    /// Gets the thumb height.
    /// </summary>
    /// <returns>height of thumb</returns>
    public float GetThumbHeight()
    {
        return _thumbHeight;
    }

    /// <summary>
    /// overrides the parent SetTexture, with lesser extensibility
    /// </summary>
    /// <param name="tex">texture</param>
    /// <param name="id">id</param>
    public override void SetTexture(Texture tex, int id)
    {
        // Ids run from 1 to 4 here, with a different slot layout from the scrollbox; other ids are
        // ignored, and a texture that is not a Texture2D clears its slot to null.
        switch (id)
        {
            case 1:
                _normal = tex as Texture2D;
                break;
            case 2:
                _hover = tex as Texture2D;
                break;
            case 3:
                _active = tex as Texture2D; break;
            case 4:
                _sliderBar = tex as Texture2D; break;
        }
    }

    /// <summary>
    /// Gets the texture for the slider thumb in normal state as Texture2D.
    /// </summary>
    /// <returns>Thumb slider</returns>
    public Texture2D GetTextureNormal()
    {
        return _normal;
    }

    /// <summary>
    /// Gets the texture for the slider thumb in hover state as Texture2D.
    /// </summary>
    /// <returns>Thumb slider</returns>
    public Texture2D GetTextureHover()
    {
        return _hover;
    }

    /// <summary>
    /// Gets the texture for the slider thumb in active state as Texture2D.
    /// </summary>
    /// <returns>Thumb slider</returns>
    public Texture2D GetTextureActive()
    {
        return _active;
    }

    /// <summary>
    /// Gets the texture for the slider bar, hte displayed area between left and right side of the slider.
    /// </summary>
    /// <returns>Background of the Slider</returns>
    public Texture2D GetTextureSlideBar()
    {
        return _sliderBar;
    }


}
