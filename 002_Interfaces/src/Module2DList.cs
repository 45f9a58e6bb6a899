/*
 * Builds a scrollable selection list from XML settings and drives its drawing through one
 * RenderParamsList object. Init reads sizes, offsets, font and entries from the node, computes the
 * scroll content height, and hands all of it to the render params along with two callbacks. Paint
 * then registers that object with the layout engine on every call. A click reported back through
 * ButtonHandler selects an entry and sends its full text to the attached value component, while
 * UpdateValue goes the other way and marks entries matching an incoming string. Most of the other
 * overrides just forward visual state to the render params.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A scrollable list of selectable entries whose chosen value is passed to a value component.
/// </summary>
public class Module2DList : Module2DInteraction, IValueComponentToModule {
    /// <summary>
    /// Holds all drawing state for the list; every override below writes into it, so it must exist
    /// before anything else touches the module.
    /// </summary>
    private RenderParamsList _renderParamsList;
    /// <summary>
    /// Full entry texts, index-aligned with _entriesInList; the renderer reports clicks by index,
    /// and this list turns that index back into the value.
    /// </summary>
    private List<string> _values = new List<string>();
    private bool _bIsFirstPaint = true;
    /// <summary>
    /// Labels actually drawn, which may be shortened versions of the matching _values entries.
    /// </summary>
    private readonly List<GUIContent> _entriesInList = new List<GUIContent>();

    /// <summary>
    /// A value of -1 marks a dimension as not configured; the width is filled in on the first paint
    /// if still -1.
    /// </summary>
    private Vector2 _entrySize = new Vector2(-1, -1);
    private Vector2 _scrollValue;

    private ValueComponent _valueComponent;
    /// <summary>
    /// Last value chosen by a click, always a full untruncated entry text.
    /// </summary>
    private string _currentValue;

    public override void Init(XMLNode node) {
        // Created before base.Init so that any forwarding override called during base
        // initialisation already has an object to write to.
        _renderParamsList = new RenderParamsList(null, null, null, null);

        base.Init(node);

        string entryStyle = null;
        string verticalStyle = null;
        // int.MaxValue means labels are never shortened unless maxletters is given.
        int maxLetters = int.MaxValue;
        float textXOffset = 0;
        float entryYOffset = 0;
        float scrollBarXOffset = 0;
        float scrollBarWidth = 10;
        var fontName = "ValviviaType-Normal";
        Font mainFont = null;
        float fontSize = 20;
        int activeFontSize = 20;
        
		#region Read Data
        if (XMLPropertyManager.getInstance.hasTag(node, "entrystyle")) {
            entryStyle = XMLPropertyManager.getInstance.GetString(node, "entrystyle");
        }
        if (XMLPropertyManager.getInstance.hasTag(node, "verticalstyle")) {
            verticalStyle = XMLPropertyManager.getInstance.GetString(node, "verticalstyle");
        }
        if (XMLPropertyManager.getInstance.hasTag(node, "maxletters")) {
            maxLetters = XMLPropertyManager.getInstance.GetInt(node, "maxletters");
        }
        
        if(XMLPropertyManager.getInstance.hasTag(node, "entryheight")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "entryheight");
            // Percentage notation is converted first, then parsed with the invariant culture so
            // "1.5" reads the same on any machine locale; a non-number throws with the XML line
            // number.
            string tmpString = ParseScreenHeightPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out _entrySize.y)) {
                throw new ModuleException("entryHeight " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }                
        if(XMLPropertyManager.getInstance.hasTag(node, "entrywidth")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "entrywidth");
            string tmpString = ParseScreenWidthPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out _entrySize.x)) {
                throw new ModuleException("entrywidth " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }        
        if(XMLPropertyManager.getInstance.hasTag(node, "textoffset")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "textoffset");
            string tmpString = ParseScreenWidthPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out textXOffset)) {
                throw new ModuleException("textOffset " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }
        if(XMLPropertyManager.getInstance.hasTag(node, "entryoffset")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "entryoffset");
            string tmpString = ParseScreenHeightPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out entryYOffset)) {
                throw new ModuleException("entryOffset " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }
        if(XMLPropertyManager.getInstance.hasTag(node, "scrollbaroffset")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "scrollbaroffset");
            string tmpString = ParseScreenWidthPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out scrollBarXOffset)) {
                throw new ModuleException("scrollBarOffset " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }
        if(XMLPropertyManager.getInstance.hasTag(node, "scrollbarwidth")){
            string tmp = XMLPropertyManager.getInstance.GetString(node, "scrollbarwidth");
            string tmpString = ParseScreenWidthPercentageValue(tmp);
            if (!float.TryParse(tmpString, NumberStyles.Float, CultureInfo.InvariantCulture, out scrollBarWidth)) {
                throw new ModuleException("scrollBarWidth " + tmp + " not a number. Line: " + node.LineNumber);
            }
        }
        
        if (XMLPropertyManager.getInstance.hasTag(node, "font")) {
            fontName = XMLPropertyManager.getInstance.GetString(node, "font");
        }
        // The font must be loaded through the preload manager before GetData can return it by
        // name.
        PreloadManager.Instance.LoadData("Fonts/" + fontName, "MediaFont", this, false);
        mainFont = (Font)PreloadManager.Instance.GetData(fontName);
        // The configured default size is only used as the base for em values below.
        if (ConfigManager.Instance.HasProperty("DefaultFontsize")) {
            fontSize = ConfigManager.Instance.GetFloat("DefaultFontsize");
        }
        if (XMLPropertyManager.getInstance.hasTag(node, "fontsize")) {
            string tmp = XMLPropertyManager.getInstance.GetString(node, "fontsize");
            //Check if string contains ** px or ** em
            bool isEmFormat = false;
            // An "em" suffix scales the base size, so a base of 20 with "1.5em" gives
            // RoundToInt(30) = 30, and "0.9em" gives 18; any other text is read as a plain float
            // and rounded.
            if (tmp.Length >= 2 && tmp.Substring(tmp.Length - "em".Length, "em".Length) == "em") {
                string tmpStringEm = tmp.Substring(0, tmp.Length - "em".Length);
                float emValue;
                if (!float.TryParse(tmpStringEm, NumberStyles.Float, CultureInfo.InvariantCulture, out emValue)) {
                    throw new ModuleException("Fontsize" + tmp + " not in correct Format. Line: " + node.LineNumber);
                }
                activeFontSize = Mathf.RoundToInt(fontSize * emValue);
                isEmFormat = true;
            }
            if (!isEmFormat) {
                activeFontSize = Mathf.RoundToInt(XMLPropertyManager.getInstance.GetFloat(node, "fontsize"));
            }
        }
        
        if (XMLPropertyManager.getInstance.hasTag(node, "Entries")) {
            var nodeEntries = XMLPropertyManager.getInstance.GetNode(node, "Entries");
            if (nodeEntries != null) {
                var registerNodes = nodeEntries.GetNodeList("entry");
                if (registerNodes != null) {
                    //create List entries
                    foreach (XMLNode list in registerNodes) {
                        string curEntryButton = null;
                        // Each entry's text comes from its "_text" value.
                        string curEntry = list.GetValue("_text");
                        // Long texts are cut for display only, so with maxletters 5 "Settings" is
                        // shown as "Setti..." but _values keeps "Settings".
                        if (curEntry.Length > maxLetters) {
                            curEntryButton = curEntry.Substring(0, maxLetters) + "...";
                        }
                        else {
                            curEntryButton = curEntry;
                        }
                        // Both lists are appended together so their indices stay aligned.
                        _values.Add(curEntry);
                        _entriesInList.Add(new GUIContent(curEntryButton));
                    }
                }
            }
        }
		#endregion
        
        // Content height is n entries plus n-1 gaps; for example, 4 entries of height 30 with
        // offset 5 give 4*30 + 5*3 = 135, and the width matches the layout rect.
        Rect viewRect = new Rect(0, 0, GetLayoutRect().width, _entrySize.y * _entriesInList.Count + entryYOffset * (_entriesInList.Count - 1));
        _renderParamsList.SetEntryStyle(entryStyle);
        _renderParamsList.SetScrollStyleVertical(verticalStyle);
        _renderParamsList.SetViewRect(viewRect);
        _renderParamsList.SetScrollPosition(_scrollValue);
        _renderParamsList.SetEntrySize(_entrySize);
        _renderParamsList.SetTextOffset(textXOffset);
        _renderParamsList.SetEntryList(_entriesInList);
        _renderParamsList.SetEntryOffset(entryYOffset);
        _renderParamsList.SetScrollBarOffset(scrollBarXOffset);
        _renderParamsList.SetScrollBarWidth(scrollBarWidth);
        _renderParamsList.SetFont(mainFont);
        _renderParamsList.SetFontSize(activeFontSize);
        // The renderer calls back into ButtonHandler with the clicked index and into
        // SetScrollValue with the new scroll position.
        _renderParamsList.SetButtonHandler(ButtonHandler);
        _renderParamsList.SetScrollViewHandler(SetScrollValue);
        _renderParamsList.SetPhase(_enabled);
        // The alpha blend flag comes from the base module's property dictionary as a boxed bool.
        bool isAlphaBlend = (bool) _PropertyDictionary["alphaBlend"];
        _renderParamsList.SetAlphaBlend(isAlphaBlend);
    }

    public override void Paint(LayoutEngine layout) {
        // Inactive objects skip everything, including layout registration and the value component
        // refresh.
        if(!gameObject.activeInHierarchy) return;
        
        base.Paint(layout);

        // Only on the first paint, and only when no entrywidth was set, entries take the module's
        // real width; later size changes do not update it.
        if (_bIsFirstPaint) {
            _bIsFirstPaint = false;
            if (_entrySize.x == -1) {
                _entrySize.x = SizeReal.x;
                _renderParamsList.SetEntrySize(_entrySize);
            }
        }
        // Registration happens on every paint, with the render params carrying the current
        // entries, scroll position and selection.
        layout.AddLayoutElement(Parent, LayoutName, "scrollList",
            LayoutParams, _renderParamsList, OnLayoutInfo);

        // The value component, when one is attached, is asked to refresh after each layout
        // registration.
        if (_valueComponent != null) {
            _valueComponent.SetDataBaseValue();
        }
    }

    public override void SetTexture(Texture tex, int id) {
        _renderParamsList.SetTexture(tex, id);
    }

    protected override void SetColor2D(Color color2D) {
        _renderParamsList.SetColor2D(color2D);
    }

    public override float GetAlpha() {
        return _renderParamsList.GetAlpha();
    }

    public override void SetAlpha(float alpha) {
        _renderParamsList.SetAlpha(alpha);
    }

    protected override void SetOffset(Transform trans) {
        _renderParamsList.SetOffset(trans);
    }

    public override void OnSetRenderPriority(int nRenderPriority) {
        _renderParamsList.SetRenderPriority(nRenderPriority);
    }
    
    protected override void SetTransformAnchor(int anchor) {
        _renderParamsList.SetTransformAnchor(anchor);
    }

    public override void SetLayer(int layer) {
        _renderParamsList.SetLayer(layer);
    }

    /* ***********************************************
     * ********************* Value ********************* 
     * ***********************************************
     */

    public void ButtonHandler(int index) {
        // The renderer's selection is toggled first, then the full text is stored and forwarded,
        // and only then is the generic click handling run.
        _renderParamsList.ToggleButtonValue(index);
        _currentValue = _values[index];
        SetValueInVC(_currentValue);
        ClickHandler(0);
    }
    
    /// <summary>
    /// Storing the position and pushing it back keeps the renderer drawing at the scroll offset it
    /// last reported.
    /// </summary>
    public void SetScrollValue(Vector2 value) {
        _scrollValue = value;
        _renderParamsList.SetScrollPosition(_scrollValue);
    }

    public void SetValueInVC(object value) {
        if (_valueComponent != null) {
            _valueComponent.SetValue(value);
        }
    }
    
    public void UpdateValue(object value) {
        // Non-string values are ignored; otherwise every entry equal to the value is selected and
        // all others are cleared, so no match clears all and duplicate texts are all selected.
        if (!(value is string)) return;
        for (int i = 0; i < _values.Count; ++i) {
            if (_values[i].Equals(value)) {
                _renderParamsList.SetButtonValue(i, true);
            }
            else {
                _renderParamsList.SetButtonValue(i, false);
            }
        }
    }

    /// <summary>
    /// Until this is called, clicks still select entries but no value is forwarded.
    /// </summary>
    public void SetValueComponent(ValueComponent comp) {
        _valueComponent = comp;
    }

    public string GetSceneName() {
        return _ReferingScene.Name;
    }
    public void ChangeEntryStyle(int index, string styleName){
        _renderParamsList.ChangeEntryStyle(index, styleName);
    }
    
    /// <summary>
    /// Matches the full entry text rather than the shortened label, styles only the first match,
    /// and does nothing if there is none.
    /// </summary>
    public void ChangeEntryStyle(string entryName, string styleName){
        int count = 0;
        foreach (string order in _values) {
            if (order.Equals(entryName)) {
                ChangeEntryStyle(count, styleName);
                return;
            }
            ++count;
        }
    }

    protected override void SetStyle(string style) {
        _renderParamsList.SetStyle(style);
    }

    public override void SetPhase(bool phase) {
        // Base and renderer phase are set together so the drawn list and the module agree on being
        // enabled.
        base.SetPhase(phase);
        _renderParamsList.SetPhase(phase);
    }
}
