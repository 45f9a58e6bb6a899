/*
 * Drives a progress bar from XML settings and value updates, keeping all drawing state in one
 * RenderParamsProgressbar that Paint hands to the layout engine as a "progressbar" element. Init
 * reads the optional style and background colour, UpdateValue and SetProgress set the fill, and
 * each visual setter override forwards to the render params.
 */
using System;
using UnityEngine;

public class Module2DProgressbar : Module2D, IValueComponentToModule
{
	private RenderParamsProgressbar _renderParams;

	private ValueComponent _valueComponent;

	protected string _style;

	public override void Init(XMLNode node)
	{
		// Created before base.Init so the forwarding overrides below have an object to write into
		// if the base initialisation calls them.
		_renderParams = new RenderParamsProgressbar();
		base.Init(node);
		if (XMLPropertyManager.getInstance.hasTag(node, "style"))
		{
			_style = XMLPropertyManager.getInstance.GetString(node, "style");
		}
		// Without a backgroundcolor tag the flag stays false, though white is still stored as the
		// colour.
		bool hasBackground = false;
		Color backgroundCol = Color.white;
		if (XMLPropertyManager.getInstance.hasTag(node, "backgroundcolor"))
		{
			backgroundCol = XMLPropertyManager.getInstance.GetColor(node, "backgroundcolor");
			hasBackground = true;
		}
		_renderParams.SetHasBackground(hasBackground);
		_renderParams.SetBackgroundColor(backgroundCol);
	}

	public void SetValueComponent(ValueComponent comp)
	{
		_valueComponent = comp;
	}

	public void SetValueInVC(object value)
	{
		if (_valueComponent != null)
		{
			_valueComponent.SetValue(value);
		}
	}

	public void UpdateValue(object value)
	{
		// Floats are taken as a 0 to 1 fraction and ints as a percentage, both capped at 1 but not
		// floored: 0.4f gives 0.4, 250 gives 1, and any other type is ignored.
		if (value is float)
		{
			float fValue = (float)value;
			if (fValue > 1f)
			{
				fValue = 1f;
			}
			_renderParams.SetProgress(fValue);
		}
		else if (value is int)
		{
			float fValue2 = Convert.ToSingle((int)value) / 100f;
			if (fValue2 > 1f)
			{
				fValue2 = 1f;
			}
			_renderParams.SetProgress(fValue2);
		}
	}

	public string GetSceneName()
	{
		return _ReferingScene.Name;
	}

	public override void Paint(LayoutEngine layout)
	{
		// Nothing is laid out while the object is inactive in the hierarchy or HasRight is false.
		if (base.gameObject.activeInHierarchy && HasRight())
		{
			base.Paint(layout);
			layout.AddLayoutElement(Parent, LayoutName, "progressbar", LayoutParams, _renderParams, OnLayoutInfo);
		}
	}

	protected override void SetColor2D(Color color2D)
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

	protected override void SetOffset(Transform trans)
	{
		_renderParams.SetOffset(trans);
	}

	public override void OnSetRenderPriority(int nRenderPriority)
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

	protected override void SetContentOffset(Vector2 contentOffset)
	{
		_renderParams.SetContentOffset(contentOffset);
	}

	public override void SetLastBoxElement(bool last)
	{
		_renderParams.SetLastBoxElement(last);
	}

	public void SetProgress(float progress)
	{
		_renderParams.SetProgress(progress);
	}
}
