/*
 * Wraps a RenderParamsButton as a button module. Init reads the text and repeat settings from XML
 * and wires clicks to ClickHandler. Each Paint resolves the text through the string database and
 * registers the button with the layout engine. The overrides pass styling, focus, alpha and
 * texture changes on to the renderer.
 */
using UnityEngine;

public class Module2DButton : Module2DInteraction
{
	private RenderParamsButton _renderParamsButton;
	private string _text;
	private bool _repeat;

	public Module2DButton()
	{
	}

	public override void Init(XMLNode node)
	{
		// Created before base.Init, since this class's overrides such as SetColor2D dereference
		// it.
		_renderParamsButton = new RenderParamsButton(null, null, null, false);
		base.Init(node);
		if (XMLPropertyManager.getInstance.hasTag(node, "text"))
		{
			_text = XMLPropertyManager.getInstance.GetString(node, "text");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "repeat"))
		{
			_repeat = XMLPropertyManager.getInstance.GetBool(node, "repeat");
		}
		_renderParamsButton.SetGUIContent(new GUIContent(_text));
		_renderParamsButton.SetHandler(new IntDelegate(ClickHandler));
		_renderParamsButton.SetRepeat(_repeat);
		_renderParamsButton.SetPhase(_enabled);
		bool alphaBlend = (bool)this._PropertyDictionary["alphaBlend"];
		_renderParamsButton.SetAlphaBlend(alphaBlend);
	}

	public override void Paint(LayoutEngine layout)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		if (!HasRight())
		{
			return;
		}
		base.Paint(layout);
		if (_text != null)
		{
			// _text is a database key looked up on every paint, so a key stored by SetText shows
			// up on the next paint.
			_renderParamsButton.SetText(StringDatabase.getInstance.GetDatabaseString(_text));
		}
		layout.AddLayoutElement(Parent, LayoutName, "button", LayoutParams, _renderParamsButton, OnLayoutInfo);
	}

	protected override void SetColor2D(Color color2D)
	{
		_renderParamsButton.SetColor2D(color2D);
	}

	public override float GetAlpha()
	{
		return _renderParamsButton.GetAlpha();
	}

	public override void SetAlpha(float alpha)
	{
		_renderParamsButton.SetAlpha(alpha);
	}

	public override void SetText(string text)
	{
		_text = text;
	}

	protected override void SetOffset(Transform trans)
	{
		_renderParamsButton.SetOffset(trans);
	}

	public override void OnSetRenderPriority(int nRenderPriority)
	{
		_renderParamsButton.SetRenderPriority(nRenderPriority);
	}

	protected override void SetTransformAnchor(int anchor)
	{
		_renderParamsButton.SetTransformAnchor(anchor);
	}

	public override void SetLayer(int layer)
	{
		_renderParamsButton.SetLayer(layer);
	}

	public override void SetPhase(bool phase)
	{
		base.SetPhase(phase);
		_renderParamsButton.SetPhase(phase);
	}

	public override void SetTexture(Texture texture, int id)
	{
		_renderParamsButton.SetTexture(texture, id);
	}

	protected override void SetContentOffset(Vector2 contentOffset)
	{
		_renderParamsButton.SetContentOffset(contentOffset);
	}

	protected override void SetStyle(string style)
	{
		_renderParamsButton.SetStyle(style);
	}

	protected override void SetScaleMode()
	{
		ScaleMode scaleMode = (ScaleMode)_PropertyDictionary["scaleMode"];
		_renderParamsButton.SetScaleMode(scaleMode);
	}

	public override void SetFocus()
	{
		base.SetFocus();
		_renderParamsButton.SetFocus(true);
	}

	public override void RemoveFocus()
	{
		base.RemoveFocus();
		_renderParamsButton.SetFocus(false);
	}

	public override void Activate()
	{
		ClickHandler(0);
	}

	protected override void InitializeColorAndAlpha(XMLNode node)
	{
		// Defaults to white; the "alpha" tag replaces only the alpha channel of whatever color was
		// read.
		Color color = Color.white;
		if (XMLPropertyManager.getInstance.hasTag(node, "color"))
		{
			color = XMLPropertyManager.getInstance.GetColor(node, "color");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "alpha"))
		{
			color.a = XMLPropertyManager.getInstance.GetFloat(node, "alpha");
		}
		// Dictionary.Add throws if "color" is already present, so this runs once per module.
		_PropertyDictionary.Add("color", color);
		SetColor2D(color);
	}

	public override void SetLastBoxElement(bool last)
	{
		_renderParamsButton.SetLastBoxElement(last);
	}

	/// <summary>
	/// The type parameter is named RenderParamsButton and hides the class of that name; the field
	/// is converted with as, giving null when it is not of the requested type.
	/// </summary>
	public override RenderParamsButton GetRenderparams<RenderParamsButton>()
	{
		return _renderParamsButton as RenderParamsButton;
	}
}
