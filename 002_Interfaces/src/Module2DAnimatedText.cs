/*
 * Shows text that ends in a growing run of animation characters and fills $var$ placeholders from
 * the variable database. Init reads the template text and the placeholder names once. Each Paint
 * rebuilds the text into the property dictionary before the base class draws it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Module2DAnimatedText : Module2DText
{
	private float _time;
	private string _originalText;
	private List<string> _variableList;
	private string _animationChar = ".";
	private int _animationCharCount = 3;
	private float _animationInterval = 1f;
	private string _currentAnimationString = string.Empty;

	public Module2DAnimatedText()
	{
	}

	public override void Init(XMLNode node)
	{
		base.Init(node);
		_originalText = _PropertyDictionary["text"] as string;
		InitializeVariables();
		InitializeAnimation(node);
	}

	private void InitializeAnimation(XMLNode node)
	{
		if (XMLPropertyManager.getInstance.hasTag(node, "animationcharacter"))
		{
			_animationChar = XMLPropertyManager.getInstance.GetString(node, "animationcharacter");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "animationcharactercount"))
		{
			_animationCharCount = XMLPropertyManager.getInstance.GetInt(node, "animationcharactercount");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "animationinterval"))
		{
			_animationInterval = XMLPropertyManager.getInstance.GetFloat(node, "animationinterval");
		}
	}

	private void InitializeVariables()
	{
		_variableList = new List<string>();
		// Placeholders are found only as space-separated words starting with "$var$", and the name
		// is the rest of the word, so "$var$score." yields the name "score." with the dot
		// included.
		string[] stringParts = _originalText.Split(' ');
		foreach (string stringPart in stringParts)
		{
			if (stringPart.StartsWith("$var$"))
			{
				string variableName = stringPart.Substring(5);
				_variableList.Add(variableName);
			}
		}
	}

	public override void Paint(LayoutEngine layout)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		// Time is counted only in frames where Paint runs with the object active.
		_time += Time.deltaTime;
		if (_time >= _animationInterval)
		{
			_time = 0;
			// With the defaults ".", 3 and 1 s, the suffix steps "", ".", "..", "..." and back to
			// "" once per second.
			if(_currentAnimationString.Length >= _animationCharCount)
			{
				_currentAnimationString = string.Empty;
			}
			else
			{
				_currentAnimationString = _currentAnimationString + _animationChar;
			}
		}

		// Always starts from the original template, so replaced values never build up across
		// frames.
		string newText = _originalText;
		foreach (string variableName in _variableList)
		{
			newText = newText.Replace("$var$" + variableName, VariableDatabase.getInstance.GetValue<string>(variableName));
		}
		_PropertyDictionary["text"] = newText + _currentAnimationString;
		base.Paint(layout);
	}
}
