using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports a position or size, e.g. a scroll position or a measured text size.
/// </summary>
public delegate void Vector2Delegate(Vector2 value);

/// <summary>
/// Reports an index, e.g. the clicked list entry or table row.
/// </summary>
public delegate void IntDelegate(int value);

/// <summary>
/// Reports a flag, e.g. whether a slider thumb is being dragged.
/// </summary>
public delegate void BoolDelegate(bool value);

/// <summary>
/// Reports the new value of a slider.
/// </summary>
public delegate void SliderDelegate(float value);

/// <summary>
/// Reports the text of a textfield and whether it was changed.
/// </summary>
public delegate void TextfieldDelegate(string text, bool changed);

/// <summary>
/// Reports a keyed value, e.g. ("position", v) or ("scrollbar_width", v) from the layout.
/// </summary>
public delegate void KeyValuePairDelegate<K, V>(KeyValuePair<K, V> value);

/// <summary>
/// Reports the show that was clicked in the program table.
/// </summary>
public delegate void ShowInfoDelegate(ZenlaraEPG.ShowInfo showInfo);
