/*
 * Keeps one lazily created, shared set of named Style objects together with its own copy of the
 * player's GUISkin, taken from StartUpManager. Name lookups check the stored styles first and then
 * the skin. Storing a style does not add it to the skin; AddStyleToGUISkin does that as a separate
 * step. Screen size changes are passed on to every stored style.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StyleLibrary {
  private static StyleLibrary _instance;
  private Dictionary<string,Style> _styleLibraryDictionary;
  public GUISkin _guiSkin;

  private StyleLibrary() {
    _styleLibraryDictionary = new Dictionary<string, Style>();
    GUISkin initialSkin = StartUpManager.Instance.PlayerGUISkin;
    // Instantiate clones the skin, so edits to customStyles change this clone rather than
    // initialSkin.
    _guiSkin = (UnityEngine.GUISkin) UnityEngine.Object.Instantiate(initialSkin);
  }

  public static StyleLibrary Instance {
    get {
      if (_instance == null) {
        // The first access builds the library, so StartUpManager.Instance must already be
        // available at that point.
        _instance = new StyleLibrary();
      }
      return _instance;
    }
  }

  public void AddStyle(Style style, IScene scene) {
    // A style whose name is already stored replaces the earlier one.
    if(_styleLibraryDictionary.ContainsKey(style.StyleName)) {
      _styleLibraryDictionary[style.StyleName] = style;
    } else {
      _styleLibraryDictionary.Add(style.StyleName, style);
    }
  }

  public void AddStyleToGUISkin(Style style) {
    int oldStylesArrayLength = _guiSkin.customStyles.Length;
    // The array grows by one on each call; with 3 custom styles it becomes 4, and the new style
    // goes at index 3.
    GUIStyle[] newCustomStyles = new GUIStyle[oldStylesArrayLength + 1];
    _guiSkin.customStyles.CopyTo(newCustomStyles, 0);
    newCustomStyles[oldStylesArrayLength] = style.GUIStyle;
    _guiSkin.customStyles = newCustomStyles;
  }

  public Style GetStyle(string stylename) {
    Style style = null;
    _styleLibraryDictionary.TryGetValue(stylename, out style);
    return style;
  }

  public GUIStyle GetGUIStyle(string stylename) {
    GUIStyle style = null;

    // A stored style wins over a skin style of the same name; if neither is found, the result is
    // null.
    if (_styleLibraryDictionary.ContainsKey(stylename)) {
      style = _styleLibraryDictionary[stylename].GUIStyle;
    } else if (_guiSkin.FindStyle(stylename) != null) {
      style = _guiSkin.GetStyle(stylename);
    }

    return style;
  }

  public GUISkin GetGUISkin() {
    return _guiSkin;
  }

  public void OnScreenSizeChanged() {
    foreach (Style s in _styleLibraryDictionary.Values) {
      s.OnScreenSizeChanged();
    }
  }
}
