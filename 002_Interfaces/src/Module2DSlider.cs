/*
 * Implements a value slider whose range, start value and thumb size come from XML, with its
 * drawing state in one RenderParamsSlider that is added to the layout as a "slider" element. The
 * renderer reports drags through SetScrollValue and SetDraggingBool, and button input arrives
 * through ProcessInput, which also ends in SetScrollValue; that method updates the render params
 * and passes the value to the attached ValueComponent. Values coming the other way through
 * UpdateValue change only the displayed value. Focus, activation, phase and style changes are
 * mirrored into the render params.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Module2DSlider : Module2DInteraction, IValueComponentToModule, IUIFlowable
{
	private RenderParamsSlider _renderParamsSlider;

	private float _currentValue;

	private bool _isDragging;

	/// <summary>
	/// With no bounds in the XML the range runs from 0 to 100, and the value starts at 0.
	/// </summary>
	private float _leftValue;

	private float _rightValue = 100f;

	private bool _dragging;

	private float _thumbWidth;

	private float _thumbHeight;

	private ValueComponent _valueComponent;

	private string _inModule_event = "inModule_event";

	private List<string> _values = new List<string>();

	public override void Init(XMLNode node)
	{
		// Created before base.Init so the forwarding overrides have an object to write into if the
		// base initialisation calls them.
		_renderParamsSlider = new RenderParamsSlider(0f, 0f, 0f, null, null, null, false);
		base.Init(node);
		if (XMLPropertyManager.getInstance.hasTag(node, "rightValue"))
		{
			_rightValue = XMLPropertyManager.getInstance.GetFloat(node, "rightValue");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "leftValue"))
		{
			_leftValue = XMLPropertyManager.getInstance.GetFloat(node, "leftValue");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "initialValue"))
		{
			_currentValue = XMLPropertyManager.getInstance.GetFloat(node, "initialValue");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "thumbsize"))
		{
			// Each thumbsize component goes through the screen-width or screen-height percentage
			// parser and must then parse as an invariant-culture float; otherwise loading stops
			// with a ModuleException that names the XML line.
			string[] values = XMLPropertyManager.getInstance.GetVector2AsString(node, "thumbsize");
			string value = ParseScreenWidthPercentageValue(values[0]);
			string value2 = ParseScreenHeightPercentageValue(values[1]);
			if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _thumbWidth))
			{
				throw new ModuleException("ThumbSize X " + value + " not a number. Line: " + node.LineNumber);
			}
			if (!float.TryParse(value2, NumberStyles.Float, CultureInfo.InvariantCulture, out _thumbHeight))
			{
				throw new ModuleException("ThumbSize Y " + value2 + " not a number. Line: " + node.LineNumber);
			}
		}
		_renderParamsSlider.SetRightValue(_rightValue);
		_renderParamsSlider.SetLeftValue(_leftValue);
		_renderParamsSlider.SetCurrentValue(_currentValue);
		// The render params call back into SetScrollValue with dragged values and into
		// SetDraggingBool to report the drag state.
		_renderParamsSlider.SetHandler(SetScrollValue);
		_renderParamsSlider.SetBoolHandler(SetDraggingBool);
		_renderParamsSlider.SetPhase(_enabled);
		_renderParamsSlider.SetThumbWidth(_thumbWidth);
		_renderParamsSlider.SetThumbHeight(_thumbHeight);
		_renderParamsSlider.SetDragging(_dragging);
		bool alphaBlend = (bool)_PropertyDictionary["alphaBlend"];
		_renderParamsSlider.SetAlphaBlend(alphaBlend);
	}

	public override void Paint(LayoutEngine layout)
	{
		if (base.gameObject.activeInHierarchy)
		{
			base.Paint(layout);
			layout.AddLayoutElement(Parent, LayoutName, "slider", LayoutParams, _renderParamsSlider, OnLayoutInfo);
			// SetDataBaseValue is called on the attached value component on every paint of an
			// active slider.
			if (_valueComponent != null)
			{
				_valueComponent.SetDataBaseValue();
			}
		}
	}

	protected override void SetColor2D(Color color2D)
	{
		_renderParamsSlider.SetColor2D(color2D);
	}

	public override float GetAlpha()
	{
		return _renderParamsSlider.GetAlpha();
	}

	public override void SetAlpha(float alpha)
	{
		_renderParamsSlider.SetAlpha(alpha);
	}

	protected override void SetOffset(Transform trans)
	{
		_renderParamsSlider.SetOffset(trans);
	}

	public override void OnSetRenderPriority(int nRenderPriority)
	{
		_renderParamsSlider.SetRenderPriority(nRenderPriority);
	}

	protected override void SetTransformAnchor(int anchor)
	{
		_renderParamsSlider.SetTransformAnchor(anchor);
	}

	public override void SetLayer(int layer)
	{
		_renderParamsSlider.SetLayer(layer);
	}

	public void SetScrollValue(float value)
	{
		// ClickHandler runs first, then the value goes to the renderer and the value component; no
		// clamping happens here.
		ClickHandler(0);
		_currentValue = value;
		_renderParamsSlider.SetCurrentValue(_currentValue);
		SetValueInVC(_currentValue);
	}

	public void SetDraggingBool(bool value)
	{
		_isDragging = value;
		_renderParamsSlider.SetDragging(_isDragging);
	}

	public override void SetPhase(bool phase)
	{
		base.SetPhase(phase);
		_renderParamsSlider.SetPhase(phase);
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
		// An int is converted to float first; other types are ignored, and unlike ProcessInput the
		// value is not clamped to the range.
		if (value is int)
		{
			value = Convert.ChangeType(value, TypeCode.Single);
		}
		if (value is float)
		{
			_currentValue = (float)value;
			_renderParamsSlider.SetCurrentValue(_currentValue);
		}
	}

	public bool IsDragging()
	{
		// Reports _dragging, which only SetDragging changes; the renderer's drag state is kept
		// separately in _isDragging.
		return _dragging;
	}

	public void SetDragging(bool value)
	{
		_dragging = value;
	}

	public string GetSceneName()
	{
		return _ReferingScene.Name;
	}

	public override void SetTexture(Texture texture, int id)
	{
		_renderParamsSlider.SetTexture(texture, id);
	}

	public void SetValueComponent(ValueComponent comp)
	{
		_valueComponent = comp;
	}

	protected override void SetStyle(string style)
	{
		_renderParamsSlider.SetStyle(style);
	}

	public override void SetFocus()
	{
		base.SetFocus();
		_renderParamsSlider.SetFocus(focus: true);
	}

	public override void RemoveFocus()
	{
		base.RemoveFocus();
		_renderParamsSlider.SetFocus(focus: false);
	}

	public override void Activate()
	{
		base.Activate();
		_renderParamsSlider.SetActive(active: true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		_renderParamsSlider.SetActive(active: false);
	}

	public void ProcessInput(string button)
	{
		// Steps are fractions of the range: from 0 to 100 with a value of 50, up gives 60 and left
		// gives 45, while right from 98 gives 103, which is clamped to 100.
		float value = _currentValue;
		float total = _rightValue - _leftValue;
		switch (button)
		{
		case "down":
			value -= total * 0.1f;
			EventAggregator.Instance.Publish(new UIFlowMessage(GetSceneName(), base.name, "inmodule_down"));
			break;
		case "up":
			value += total * 0.1f;
			EventAggregator.Instance.Publish(new UIFlowMessage(GetSceneName(), base.name, "inmodule_up"));
			break;
		case "left":
			value -= total * 0.05f;
			EventAggregator.Instance.Publish(new UIFlowMessage(GetSceneName(), base.name, "inmodule_left"));
			break;
		case "right":
			value += total * 0.05f;
			EventAggregator.Instance.Publish(new UIFlowMessage(GetSceneName(), base.name, "inmodule_right"));
			break;
		// ok and back only deactivate, but the unchanged value is still written back and the
		// generic in-module event still published, as happens for any unrecognised button.
		case "ok":
			Deactivate();
			break;
		case "back":
			Deactivate();
			break;
		}
		if (value > _rightValue)
		{
			value = _rightValue;
		}
		if (value < _leftValue)
		{
			value = _leftValue;
		}
		SetScrollValue(value);
		EventAggregator.Instance.Publish(new UIFlowMessage(GetSceneName(), base.name, _inModule_event));
	}

	public override void OnScreenSizeChanged()
	{
		// Re-reads thumbsize after the base handling with the same rules as Init, so the sizes go
		// through the screen-relative parsers again; without the tag the stored sizes are re-sent
		// unchanged.
		XMLNode node = _node;
		base.OnScreenSizeChanged();
		if (XMLPropertyManager.getInstance.hasTag(node, "thumbsize"))
		{
			string[] values = XMLPropertyManager.getInstance.GetVector2AsString(node, "thumbsize");
			string value = ParseScreenWidthPercentageValue(values[0]);
			string value2 = ParseScreenHeightPercentageValue(values[1]);
			if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _thumbWidth))
			{
				throw new ModuleException("ThumbSize X " + value + " not a number. Line: " + node.LineNumber);
			}
			if (!float.TryParse(value2, NumberStyles.Float, CultureInfo.InvariantCulture, out _thumbHeight))
			{
				throw new ModuleException("ThumbSize Y " + value2 + " not a number. Line: " + node.LineNumber);
			}
		}
		_renderParamsSlider.SetThumbWidth(_thumbWidth);
		_renderParamsSlider.SetThumbHeight(_thumbHeight);
	}
}
