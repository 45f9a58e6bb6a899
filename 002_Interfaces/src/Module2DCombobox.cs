/*
 * Implements a drop-down list module. Init reads sizes, offsets, styles, font and an optional
 * fixed entry list from the XML node, converts them to pixels and loads them into a
 * RenderParamsCombobox. The layout engine draws that object on every Paint, and it calls back into
 * ButtonHandler and SetScrollValue. Entries are kept as raw strings in _values and as display
 * GUIContent cut to maxLetters. A chosen entry goes to an attached ValueComponent through
 * SetValueInVC, and UpdateValue carries values back the other way. The list opens and closes
 * through header clicks, ProcessInput, Activate/Deactivate, and a mouse-up that closes it a few
 * frames later unless the module itself was clicked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Module2DCombobox : Module2DInteraction, IValueComponentToModule, IUIFlowable, ISubscriber<MouseEventMessage>
{
    private RenderParamsCombobox _renderParams;
    private Vector2 _scrollValue;
    /// <summary>
    /// Display text for each entry, index-aligned with _values; entries longer than maxLetters are
    /// cut and end in "...".
    /// </summary>
    private readonly List<GUIContent> _entriesInList = new List<GUIContent>();
    /// <summary>
    /// Raw entry strings; these, not the display text, are translated in Paint, pushed to the
    /// ValueComponent and matched in UpdateValue and ChangeEntryStyle.
    /// </summary>
    private List<String> _values = new List<String>();

    private ValueComponent _valueComponent;
    private String _currentValue;

    /// <summary>
    /// -1 means nothing selected; ProcessInput steps from it, so "down" from -1 gives (−1+1) %
    /// count = 0 and "up" from -1 wraps to the last entry.
    /// </summary>
    private int _selectedIndex = -1;
    // boolean if a mouse Event has happened
    private bool _mouseEventHappened;

    /// <summary>
    /// Set by ButtonHandler; Paint uses it to tell a mouse-up on this combobox from one elsewhere,
    /// which closes the list.
    /// </summary>
    private bool _moduleClicked;
    /// <summary>
    /// Counts Paint calls since the last mouse-up; the open/close decision is taken once it is
    /// above 1.
    /// </summary>
    private int _waitFrame;

    /// <summary>
    /// Display length limit; int.MaxValue means entries are never cut. Init must read it before
    /// loading entries, because the cut happens while they are added.
    /// </summary>
    private int maxLetters = int.MaxValue;
    // for index select variable
    private string _indexVar = String.Empty;

    /// <summary>
    /// Every tag is optional and falls back to the defaults below; a tag that is present but does
    /// not yield a number raises ModuleException with the node's line.
    /// </summary>
    public override void Init(XMLNode node)
    {
        // Created before base.Init because the overrides in this class (SetStyle, SetColor2D,
        // SetLayer and others) all forward to _renderParams and need a target if the base
        // initialisation calls them.
        _renderParams = new RenderParamsCombobox(null, null, null, null);
        base.Init(node);

        string entryStyle = null;
        string iconStyle = null;
        string verticalStyle = null;
        // The 30x20 default is only partly used: x is replaced right away by the layout width, so
        // only the height of 20 survives when no entry size tags are given.
        var entrySize = new Vector2(30, 20);
        float textOffset = 0f;
        float entryOffset = 0f;
        float scrollBarOffset = 0f;
        float scrollBarWidth = 10f;

        entrySize.x = LayoutParams.GetWidth();

        if (XMLPropertyManager.getInstance.hasTag(node, "entrystyle"))
        {
            entryStyle = XMLPropertyManager.getInstance.GetString(node, "entrystyle");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "iconstyle"))
        {
            iconStyle = XMLPropertyManager.getInstance.GetString(node, "iconstyle");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "verticalstyle"))
        {
            verticalStyle = XMLPropertyManager.getInstance.GetString(node, "verticalstyle");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "maxletters"))
        {
            maxLetters = XMLPropertyManager.getInstance.GetInt(node, "maxletters");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "entryheight"))
        {
            string heightString = XMLPropertyManager.getInstance.GetString(node, "entryheight");
            string entryHeight = String.Empty;
            // A trailing "%" with a number before it means a share of this module's own "size"
            // height (CalcPercentageHeight); any other form goes to
            // ParseScreenHeightPercentageValue, whose result must still parse as an
            // invariant-culture float.
            if (IsPercentage(heightString))
            {
                entryHeight = CalcPercentageHeight(heightString);
            }
            else
            {
                entryHeight = ParseScreenHeightPercentageValue(heightString);
            }
            if (!float.TryParse(entryHeight, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entrySize.y))
            {
                throw new ModuleException("entryHeight " + heightString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "entrywidth"))
        {
            string widthString = XMLPropertyManager.getInstance.GetString(node, "entrywidth");
            string entryWidth = String.Empty;
            if (IsPercentage(widthString))
            {
                entryWidth = CalcPercentageWidth(widthString);
            }
            else
            {
                entryWidth = ParseScreenWidthPercentageValue(widthString);
            }
            if (!float.TryParse(entryWidth, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entrySize.x))
            {
                throw new ModuleException("entrywidth " + widthString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "textoffset"))
        {
            string textOffsetString = XMLPropertyManager.getInstance.GetString(node, "textoffset");
            // Text offset, scroll bar offset and scroll bar width are horizontal and use the width
            // conversion, while entry offset uses the height one; none of these four accept the
            // "%"-of-size form.
            string textOffsetStringPercentage = ParseScreenWidthPercentageValue(textOffsetString);
            if (!float.TryParse(textOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out textOffset))
            {
                throw new ModuleException("textOffset " + textOffsetString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "entryoffset"))
        {
            string entryOffsetString = XMLPropertyManager.getInstance.GetString(node, "entryoffset");
            string entryOffsetStringPercentage = ParseScreenHeightPercentageValue(entryOffsetString);
            if (!float.TryParse(entryOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entryOffset))
            {
                throw new ModuleException("entryOffset " + entryOffsetString + " not a number. Line: " + node.LineNumber);
            }
        }

        // Taken as given, with no parsing.
        if (XMLPropertyManager.getInstance.hasTag(node, "indexVariable"))
        {
            _indexVar = XMLPropertyManager.getInstance.GetString(node, "indexVariable");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollbaroffset"))
        {
            string scrollBarOffsetString = XMLPropertyManager.getInstance.GetString(node, "scrollbaroffset");
            string scrollBarOffsetStringPercentage = ParseScreenWidthPercentageValue(scrollBarOffsetString);
            if (!float.TryParse(scrollBarOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out scrollBarOffset))
            {
                throw new ModuleException("scrollBarOffset " + scrollBarOffsetString + " not a number. Line: " +
                                          node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollbarwidth"))
        {
            string scrollBarWidthString = XMLPropertyManager.getInstance.GetString(node, "scrollbarwidth");
            string scrollBarWidthStringPercentage = ParseScreenWidthPercentageValue(scrollBarWidthString);
            if (!float.TryParse(scrollBarWidthStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out scrollBarWidth))
            {
                throw new ModuleException("scrollBarWidth " + scrollBarWidthString + " not a number. Line: " +
                                          node.LineNumber);
            }
        }

        string fontSizeString = String.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "fontsize"))
        {
            fontSizeString = XMLPropertyManager.getInstance.GetString(node, "fontsize");
        }
        // SetFontSize and SetFont read their values back from _PropertyDictionary, so each Store
        // call must come first; an empty string is stored when the tag is absent.
        StoreFontSizeInProperties(fontSizeString);
        SetFontSize();
        string fontString = String.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "font"))
        {
            fontString = XMLPropertyManager.getInstance.GetString(node, "font");
        }
        StoreFontInProperties(fontString);
        SetFont();

        if (XMLPropertyManager.getInstance.hasTag(node, "Entries"))
        {
            XMLNode entryistNode = XMLPropertyManager.getInstance.GetNode(node, "Entries");
            if (entryistNode != null)
            {
                XMLNodeList nodeList = entryistNode.GetNodeList("entry");
                if (nodeList != null)
                {
                    foreach (XMLNode entry in nodeList)
                    {
                        String entryText = null;
                        String entryData = entry.GetValue("_text");
                        // Example: with maxletters 5, "Settings" is shown as "Setti..." while
                        // _values keeps "Settings".
                        if (entryData.Length > maxLetters)
                        {
                            entryText = entryData.Substring(0, maxLetters) + "...";
                        }
                        else
                        {
                            entryText = entryData;
                        }

                        _values.Add(entryData);
                        _entriesInList.Add(new GUIContent(entryText));
                    }
                }
            }
        }

        // Scroll Box section
        var viewRect = new Rect(0, 0, GetLayoutRect().width, entrySize.y * _entriesInList.Count + entryOffset * (_entriesInList.Count - 1));
        // The scroll content height is entry height times count plus one gap between each pair: 5
        // entries of 20 with an offset of 4 give 5*20 + 4*4 = 116. With no entries it works out to
        // -entryOffset.
        _renderParams.SetViewRect(viewRect);

        _renderParams.SetEntryStyle(entryStyle);
        _renderParams.SetIconStyle(iconStyle);
        _renderParams.SetScrollStyleVertical(verticalStyle);
        _renderParams.SetScrollPosition(_scrollValue);
        _renderParams.SetEntrySize(entrySize);
        _renderParams.SetTextOffset(textOffset);
        _renderParams.SetEntryList(_entriesInList);
        _renderParams.SetEntryOffset(entryOffset);
        _renderParams.SetScrollBarOffset(scrollBarOffset);
        _renderParams.SetScrollBarWidth(scrollBarWidth);

        // The render params call ButtonHandler with an entry index, or -1 for the header, and call
        // SetScrollValue when the list scrolls.
        _renderParams.SetButtonHandler(ButtonHandler);
        _renderParams.SetScrollViewHandler(SetScrollValue);
        // The enabled state comes from the "enabled" tag read by Module2DInteraction.Init, and the
        // list always starts closed.
        _renderParams.SetPhase(_enabled);
        var alphaBlend = (bool)_PropertyDictionary["alphaBlend"];
        _renderParams.SetAlphaBlend(alphaBlend);
        _renderParams.SetOpen(false);

        // Lets HandleMessage flag mouse-ups for the close-on-outside-click logic in Paint.
        EventAggregator.Instance.Subscribe<MouseEventMessage>(this);
    }

    /// <summary>
    /// Replaces the whole list at runtime using the same truncation as Init. It then recomputes the
    /// view height from the entry size and offset already held by the render params. _selectedIndex
    /// and the open state are left as they are.
    /// </summary>
    public void SetEntries(List<String> entries)
    {
        _values.Clear();
        _entriesInList.Clear();
        foreach (string entry in entries)
        {
            String entryText = null;
            if (entry.Length > maxLetters)
            {
                entryText = entry.Substring(0, maxLetters) + "...";
            }
            else
            {
                entryText = entry;
            }

            _values.Add(entry);
            _entriesInList.Add(new GUIContent(entryText));
        }

        var viewRect = new Rect(0, 0, GetLayoutRect().width, _renderParams.GetEntrySize().y * _entriesInList.Count + _renderParams.GetEntryOffset() * (_entriesInList.Count - 1));
        _renderParams.SetViewRect(viewRect);
        _renderParams.SetEntryList(_entriesInList);
    }

    public override void Paint(LayoutEngine layout)
    {
        // While inactive in the hierarchy nothing is painted, and the mouse-up countdown below
        // pauses as well.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        base.Paint(layout);

        // At the moment the current collection with strings is stored in a GuiContent list, to hand it to
        // the ScrollBox terminal. A more direct wrapper might be nessasary, which uses strings directly.
        List<GUIContent> entryList = new List<GUIContent>();
        // On every frame the render params get a new list built from the raw values passed through
        // StringDatabase, so the shown text follows the current translation; this list is not cut
        // to maxLetters.
        foreach (String s in _values)
        {
            entryList.Add(new GUIContent(StringDatabase.getInstance.GetDatabaseString(s)));
        }
        _renderParams.SetEntryList(entryList);

        layout.AddLayoutElement(Parent, LayoutName, "combobox", LayoutParams, _renderParams, OnLayoutInfo);
        if (_valueComponent != null)
        {
            _valueComponent.SetDataBaseValue();
        }

        // After a MOUSEUP, the first two Paint calls only count (_waitFrame 0→1→2). On the third,
        // if ButtonHandler ran in the meantime, the click was on this module and only the flags
        // are reset. Otherwise the click was elsewhere, and Deactivate closes the list. The delay
        // gives the render params frames in which to report a click before the decision.
        if (_mouseEventHappened)
        {
            if (_waitFrame > 1)
            {
                if (_moduleClicked)
                {
                    _moduleClicked = false;
                    // Same as setting false, since _moduleClicked was cleared on the line above.
                    _mouseEventHappened = _moduleClicked;
                    _waitFrame = 0;
                }
                else
                {
                    Deactivate();
                    _waitFrame = 0;
                    _mouseEventHappened = false;
                }
            }
            else
            {
                _waitFrame++;
            }
        }
    }

    public override void SetTexture(Texture tex, int id)
    {
        _renderParams.SetTexture(tex, id);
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

    // Virtual function defined in base class being overridden.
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

    /// <summary>
    /// Called by the render params and by ProcessInput. Index -1 is the header: it flips the open
    /// state and tells FocusManager whether input is inside this module. Any other index takes
    /// effect only while the list is open: the entry is toggled, its raw value goes to the
    /// ValueComponent, ClickHandler publishes the trigger, and the list closes. Both paths set
    /// _moduleClicked, so a pending mouse-up in Paint does not close the list again.
    /// </summary>
    public void ButtonHandler(int index)
    {
        _selectedIndex = index;
        _moduleClicked = true;
        // This write happens before the -1 check, so a header click also stores -1 in the
        // variable.
        if (_indexVar != String.Empty)
        {
            VariableDatabase.getInstance.SetValue(_indexVar, _selectedIndex);
        }

        bool open = _renderParams.GetOpen();
        if (index == -1)
        {
            _renderParams.SetOpen(!open);
            FocusManager.getInstance.InModule = !open;
            return;
        }

        if (open)
        {
            _renderParams.ToggleButtonValue(index);
            _currentValue = _values[index];
            SetValueInVC(_currentValue);
            ClickHandler();
            _renderParams.SetOpen(false);

        }
    }

    public void SetScrollValue(Vector2 value)
    {
        // Kept so OnScreenSizeChanged can hand the last scroll position back to the render params.
        _scrollValue = value;
        _renderParams.SetScrollPosition(_scrollValue);
    }

    public void SetValueInVC(object value)
    {
        if (_valueComponent != null)
        {
            _valueComponent.SetValue(value);
        }
    }

    /// <summary>
    /// This is the inbound path from the value component; non-string and null values are ignored.
    /// The selection label shows the translated text. The index and button states come from
    /// comparing the raw value with _values, so a value that is not among the entries gives index
    /// -1 and sets every button to false.
    /// </summary>
    public void UpdateValue(object value)
    {
        if (!(value is String))
        {
            return;
        }
        String saveValue = value as String;
        if (saveValue == null)
        {
            return;
        }

        String translate = StringDatabase.getInstance.GetDatabaseString(saveValue);
        _currentValue = translate;
        _renderParams.SetSelection(translate);
        _selectedIndex = _values.IndexOf(saveValue);
        VariableDatabase.getInstance.SetValue(_indexVar, _selectedIndex);

        for (int i = 0; i < _values.Count; i++)
        {
            if (_values[i].Equals(value))
            {
                _renderParams.SetButtonValue(i, true);
            }
            else
            {
                _renderParams.SetButtonValue(i, false);
            }
        }
    }

    public void SetValueComponent(ValueComponent comp)
    {
        _valueComponent = comp;
    }

    public String GetSceneName()
    {
        return _ReferingScene.Name;
    }

    public override void SetPhase(bool phase)
    {
        base.SetPhase(phase);
        _renderParams.SetPhase(phase);
    }

    public void ChangeEntryStyle(int index, string styleName)
    {
        _renderParams.ChangeEntryStyle(index, styleName);
    }

    /// <summary>
    /// Only the first entry whose raw value equals entryName is restyled; if nothing matches,
    /// nothing changes.
    /// </summary>
    public void ChangeEntryStyle(string entryName, string styleName)
    {
        int i = 0;
        foreach (string entry in _values)
        {
            if (entry.Equals(entryName))
            {
                ChangeEntryStyle(i, styleName);
                break;
            }
            i++;
        }
    }

    protected override void SetStyle(string style)
    {
        _renderParams.SetStyle(style);
    }

    protected void SetFont()
    {
        var fontStyle = (Font)_PropertyDictionary["font"];
        _renderParams.SetFont(fontStyle);
    }

    protected void SetFontSize()
    {
        int fontSize = (int)_PropertyDictionary["fontsize"];
        _renderParams.SetFontSize(fontSize);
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
    /// Opening and closing here is what Paint's outside-click logic and ProcessInput's "ok" rely on
    /// to close the list.
    /// </summary>
    public override void Activate()
    {
        base.Activate();
        _renderParams.SetOpen(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        _renderParams.SetOpen(false);
    }

    public override void SetLastBoxElement(bool last)
    {
        _renderParams.SetLastBoxElement(last);
    }

    public void HandleMessage(MouseEventMessage message)
    {
        // Only MOUSEUP counts; the flag is cleared again in Paint once the decision is made.
        if (message.EventType == "MOUSEUP")
        {
            _mouseEventHappened = true;
        }
    }

    /// <summary>
    /// True only when the string ends in "%" and the rest parses as an invariant-culture float,
    /// e.g. "50%" or "12.5%". For "50px" or a lone "%", the rest does not parse and the result is
    /// false.
    /// </summary>
    private bool IsPercentage(string str)
    {
        float size = 0;
        return str[str.Length - 1] == '%' &&
               float.TryParse(str.Substring(0, str.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out size);
    }

    /// <summary>
    /// Works out a percentage of the module's own width, taken from the first element of the "size"
    /// property. With a size width of 400, "50%" gives (400/100)*50 = 200. The result is returned
    /// as an invariant string so the caller parses it like any other value.
    /// </summary>
    private string CalcPercentageWidth(string pWidth)
    {
        var posAndSize = _PropertyDictionary["size"] as string[];
        var width = float.Parse(pWidth.Substring(0, pWidth.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture);
        float parentWidth = float.Parse(posAndSize[0], NumberStyles.Float, CultureInfo.InvariantCulture);
        return ((parentWidth / 100) * width).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same calculation as CalcPercentageWidth, using the second "size" element, the height.
    /// </summary>
    private string CalcPercentageHeight(string pHeight)
    {
        var posAndSize = _PropertyDictionary["size"] as string[];
        var height = float.Parse(pHeight.Substring(0, pHeight.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture);
        float parentHeight = float.Parse(posAndSize[1], NumberStyles.Float, CultureInfo.InvariantCulture);
        return ((parentHeight / 100) * height).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Keyboard-style navigation: "down" wraps forward, "up" wraps back, and "ok" applies the
    /// current index through ButtonHandler and closes the list. Example with 3 entries: from 2,
    /// "down" gives (2+1)%3 = 0; from 0, "up" gives -1, which wraps to 2. After the switch, any
    /// index in range becomes the selection and goes to the ValueComponent at once, so moving alone
    /// already changes the value.
    /// </summary>
    public void ProcessInput(String button)
    {
        int index = _selectedIndex;
        switch (button)
        {
            case "down":
                // With no entries the index stays as it was, and the range check below then skips
                // the update.
                index = (_values.Count > 0) ? (_selectedIndex + 1) % _values.Count : _selectedIndex;
                break;
            case "up":
                index = _selectedIndex - 1;
                index = (index < 0) ? _values.Count - 1 : index;
                break;
            case "ok":
                // ButtonHandler applies the entry only while the list is open, and for index -1 it
                // toggles the list instead; Deactivate then closes it in either case.
                ButtonHandler(index);
                Deactivate();
                break;
        }

        if (index >= 0 && index < _values.Count)
        {
            _selectedIndex = index;
            _renderParams.ToggleButtonValue(index);
            _currentValue = _values[index];
            SetValueInVC(_currentValue);
        }
    }

    /// <summary>
    /// Recomputes sizes from the stored node when the screen size changes. As in Init, percent
    /// forms for the entry size are handled here, but the content width is 0.
    /// </summary>
    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();

        // Uses the node stored by the base class. Styles, font, entries and the button handler are
        // kept from Init and not set again here.
        XMLNode node = _node;

        var entrySize = new Vector2(30, 20);
        float textOffset = 0f;
        float entryOffset = 0f;
        float scrollBarOffset = 0f;
        float scrollBarWidth = 10f;

        entrySize.x = LayoutParams.GetWidth();

        if (XMLPropertyManager.getInstance.hasTag(node, "entryheight"))
        {
            string heightString = XMLPropertyManager.getInstance.GetString(node, "entryheight");
            string entryHeight = String.Empty;
            if (IsPercentage(heightString))
            {
                entryHeight = CalcPercentageHeight(heightString);
            }
            else
            {
                entryHeight = ParseScreenHeightPercentageValue(heightString);
            }
            if (!float.TryParse(entryHeight, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entrySize.y))
            {
                throw new ModuleException("entryHeight " + heightString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "entrywidth"))
        {
            string widthString = XMLPropertyManager.getInstance.GetString(node, "entrywidth");
            string entryWidth = String.Empty;
            if (IsPercentage(widthString))
            {
                entryWidth = CalcPercentageWidth(widthString);
            }
            else
            {
                entryWidth = ParseScreenWidthPercentageValue(widthString);
            }
            if (!float.TryParse(entryWidth, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entrySize.x))
            {
                throw new ModuleException("entrywidth " + widthString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "textoffset"))
        {
            string textOffsetString = XMLPropertyManager.getInstance.GetString(node, "textoffset");
            string textOffsetStringPercentage = ParseScreenWidthPercentageValue(textOffsetString);
            if (!float.TryParse(textOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out textOffset))
            {
                throw new ModuleException("textOffset " + textOffsetString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "entryoffset"))
        {
            string entryOffsetString = XMLPropertyManager.getInstance.GetString(node, "entryoffset");
            string entryOffsetStringPercentage = ParseScreenHeightPercentageValue(entryOffsetString);
            if (!float.TryParse(entryOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out entryOffset))
            {
                throw new ModuleException("entryOffset " + entryOffsetString + " not a number. Line: " + node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollbaroffset"))
        {
            string scrollBarOffsetString = XMLPropertyManager.getInstance.GetString(node, "scrollbaroffset");
            string scrollBarOffsetStringPercentage = ParseScreenWidthPercentageValue(scrollBarOffsetString);
            if (!float.TryParse(scrollBarOffsetStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out scrollBarOffset))
            {
                throw new ModuleException("scrollBarOffset " + scrollBarOffsetString + " not a number. Line: " +
                                          node.LineNumber);
            }
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollbarwidth"))
        {
            string scrollBarWidthString = XMLPropertyManager.getInstance.GetString(node, "scrollbarwidth");
            string scrollBarWidthStringPercentage = ParseScreenWidthPercentageValue(scrollBarWidthString);
            if (!float.TryParse(scrollBarWidthStringPercentage, NumberStyles.Float, CultureInfo.InvariantCulture,
                out scrollBarWidth))
            {
                throw new ModuleException("scrollBarWidth " + scrollBarWidthString + " not a number. Line: " +
                                          node.LineNumber);
            }
        }

        // Scroll Box section
        var viewRect = new Rect(0, 0, 0, entrySize.y * _entriesInList.Count + entryOffset * (_entriesInList.Count - 1));
        _renderParams.SetViewRect(viewRect);

        // Restores the scroll position last reported through SetScrollValue.
        _renderParams.SetScrollPosition(_scrollValue);
        _renderParams.SetEntrySize(entrySize);
        _renderParams.SetTextOffset(textOffset);
        _renderParams.SetEntryList(_entriesInList);
        _renderParams.SetEntryOffset(entryOffset);
        _renderParams.SetScrollBarOffset(scrollBarOffset);
        _renderParams.SetScrollBarWidth(scrollBarWidth);

        _renderParams.SetScrollViewHandler(SetScrollValue);
        _renderParams.SetPhase(_enabled);
        // Any open list is closed after a resize.
        _renderParams.SetOpen(false);
    }
}
