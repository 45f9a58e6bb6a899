/*
 * Drives a two-state button that the layout engine draws as a "toggleButton" element. The current
 * state lives in _value and is mirrored into RenderParamsToggleButton on each change. A click, or
 * Activate, flips the state, updates the render params, and writes the new bool into the attached
 * ValueComponent if one is set; the base click handling runs after that. UpdateValue takes a value
 * coming the other way and does not write it back. Most other setters forward straight to the
 * render params without storing anything.
 */
using UnityEngine;


public class Module2DToggleButton : Module2DInteraction, IValueComponentToModule
{
	// internal values
    private bool _value;

    private string _text;
    private RenderParamsToggleButton _renderParams; 
    private ValueComponent _valueComponent;

    #region Public member methods

    public override void Init(XMLNode node)
    {
        // The members below use _renderParams without a null check, so it is created before
        // base.Init runs.
        _renderParams = new RenderParamsToggleButton(null, null, null);

        base.Init(node);

        if(XMLPropertyManager.getInstance.hasTag(node, "text"))
        {
            // _text stays null without the tag, and Paint then leaves the render-params text
            // alone.
            _text = XMLPropertyManager.getInstance.GetString(node, "text");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "value"))
        {
            _value = XMLPropertyManager.getInstance.GetBool(node, "value");
        }

        // This is necessary because the GUISTyle is not set when Module2dInteraction.Init() is executed
        // and therefore _renderParams.RefreshStyle() was called with GUIStyle.none as style parameter.
        _renderParams.SetGUIContent(new GUIContent(_text));
        _renderParams.SetHandler(ClickHandler);
        _renderParams.SetToggleButtonValue(_value);
        // The initial phase is taken from the inherited _enabled flag.
        _renderParams.SetPhase(_enabled);

        bool alphaBlend = (bool)_PropertyDictionary["alphaBlend"];
        _renderParams.SetAlphaBlend(alphaBlend);
    }

    // the own values (e.g. from ValueComponent)
    public void SetToggleButtonValue(bool value)
    {
        _value = value;
        _renderParams.SetToggleButtonValue(_value);
    }

	public bool GetToggleButtonValue() 
	{
		return _value;
	}

    public override void Paint(LayoutEngine layout)
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        base.Paint(layout);

        if( _text != null) 
			{
			// The stored text is treated as a StringDatabase key and resolved on every Paint. It
			// therefore replaces any text set through SetText at the next Paint.
			_renderParams.SetText(StringDatabase.getInstance.GetDatabaseString(_text));
        }

        layout.AddLayoutElement(Parent, LayoutName, "toggleButton", LayoutParams, _renderParams, OnLayoutInfo);
	}

    protected override void SetColor2D (Color color2D)
    {
        _renderParams.SetColor2D(color2D);
    }

    public override float GetAlpha()
    {
        return _renderParams.GetAlpha();
    }

    public override void SetAlpha(float alpha)
    {
        _renderParams.SetAlpha(alpha);
    }

	public override void SetText(string text)
	{
        _renderParams.SetText(text);
	}

    protected override void SetOffset(Transform trans)
    {
        _renderParams.SetOffset(trans);
    }

    public override void OnSetRenderPriority (int nRenderPriority)
    {
        _renderParams.SetRenderPriority(nRenderPriority);
    }

    protected override void SetTransformAnchor(int anchor)
    {
        _renderParams.SetTransformAnchor(anchor);
    }

    public override void SetLayer(int layer)
    {
        _renderParams.SetLayer(layer);
    }

	public override void ClickHandler(int userdata = 0)
	{
        // Example: false becomes true, the render params show true, the ValueComponent receives
        // true, and then the base handler runs. The userdata value is not passed on.
        _value = !_value;

        _renderParams.SetToggleButtonValue(_value);

        SetValueInVC(_value);

        base.ClickHandler();
    }

    public override void SetPhase(bool phase)
    {
        base.SetPhase(phase);
        _renderParams.SetPhase(phase);
    }

    /// <summary>
    /// Without a ValueComponent the toggle still changes locally.
    /// </summary>
    public void SetValueInVC(object value)
    {
        if (_valueComponent != null)
        {
            _valueComponent.SetValue(value);
        }
    }

    public void UpdateValue(object value)
    {
        // Values that are not bool, including null, are ignored.
        if (value is bool == false)
        {
            return;
        }
        _value = (bool)value;
        _renderParams.SetToggleButtonValue(_value);
    }

    public string GetSceneName()
    {
        return _ReferingScene.Name;
    }

    public override void SetTexture(Texture texture, int id)
    {
        _renderParams.SetTexture(texture, id);
    }

    public void SetValueComponent(ValueComponent comp)
    {
        _valueComponent = comp;
    }

    protected override void SetContentOffset(Vector2 contentOffset)
    {
        _renderParams.SetContentOffset(contentOffset);
    }

    protected override void SetStyle(string style)
    {
        _renderParams.SetStyle(style);
    }

    protected override void SetScaleMode()
    {
        ScaleMode scaleMode = (ScaleMode)_PropertyDictionary["scaleMode"];
        _renderParams.SetScaleMode(scaleMode);
    }

    public override void SetFocus()
    {
        base.SetFocus();
        _renderParams.SetFocus(true);
    }

    public override void RemoveFocus()
    {
        base.RemoveFocus();
        _renderParams.SetFocus(false);
    }

    /// <summary>
    /// Activation behaves exactly like a click.
    /// </summary>
    public override void Activate()
    {
        ClickHandler(0);
    }

    protected override void InitializeColorAndAlpha(XMLNode node)
    {
        // ToggleButton has additional attributes
        Color color = Color.white;
        // The colour defaults to opaque white. An alpha tag overrides only the colour's alpha, so
        // red with alpha 0.5 gives (1, 0, 0, 0.5).
        if (XMLPropertyManager.getInstance.hasTag(node, "color"))
        {
            color = XMLPropertyManager.getInstance.GetColor(node, "color");
        }
        if (XMLPropertyManager.getInstance.hasTag(node, "alpha"))
        {
            color.a = XMLPropertyManager.getInstance.GetFloat(node, "alpha");
        }
        // The colour is kept in the dictionary as well as sent to the render params, which this
        // class's SetColor2D does not do on its own.
        _PropertyDictionary.Add("color", color);
        SetColor2D(color);
    }

    public override void SetLastBoxElement(bool last)
    {
        _renderParams.SetLastBoxElement(last);
    }

    /// <summary>
    /// The type parameter hides the class name, and the as cast yields null for an incompatible
    /// type.
    /// </summary>
    public override RenderParamsButton GetRenderparams<RenderParamsButton>()
    {
        return _renderParams as RenderParamsButton;
    }

	#endregion
}
