/*
 * Drives a 2D text label: its settings live as entries in the inherited _PropertyDictionary and
 * are mirrored into one RenderParamsLabel, which Paint hands to the layout engine on every call.
 * Settings come either from code defaults (Init(IScene), optionally overlaid by
 * InitWithDictionary) or from an XML node (Init(XMLNode)); each Initialize* helper adds its key
 * and pushes it to the label at once, and SetupModule re-pushes the whole set. Scrolling is shared
 * between GUIScrollHelper, which updates _swipeInfo during Paint, and the label, which reports its
 * measured text size, rect size and rect position back through callbacks and, when scrollable, new
 * scroll positions. ProcessInput steps that scroll position on key presses. The text can be saved
 * to and restored from a memento, and the settings can be written back out as XML.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using System.Text;

public class Module2DText : Module2DInteraction, IUIFlowable
{
    /// <summary>
    /// Every setter in this class mirrors its dictionary value into this object, and the getters
    /// read from it rather than from the dictionary. Both Init overloads create it before calling
    /// their base Init, because the overrides here (SetColor2D, SetAlpha, SetLayer, SetOffset and
    /// others) dereference it.
    /// </summary>
    private RenderParamsLabel _renderParamsLabel;
    //---------------
    private Vector2 _scrollValue;
    private Vector2 _scrollViewSize = Vector2.zero;
    /// <summary>
    /// Filled by the callbacks the label invokes once they are registered in Init(XMLNode); Paint
    /// copies them into _swipeInfo as click size, view position and area size.
    /// </summary>
    private Vector2 _recSize = Vector2.zero;
    private Vector2 _textSize = Vector2.zero;
    private Vector2 _recPosition = Vector2.zero;
    /// <summary>
    /// Distance per "up" or "down" press in ProcessInput: the font size of the XML style, or 10
    /// when the node names no style.
    /// </summary>
    private float _scrollStep;
    /// <summary>
    /// Passed by ref to GUIScrollHelper.UpdateScroller in Paint. SetScrollBarPositions also writes
    /// its vScrollPosition, so swipes and programmatic jumps share one position.
    /// </summary>
    private GUIScrollHelper.ScrollInfo _swipeInfo;
    
	/// <summary>
	/// Initializes a new instance of the <see cref="Module2DText"/> class.
	/// </summary>
	public Module2DText()
    {
	}
	
    /// <summary>
    /// Starts from the code defaults, then copies every entry of _referingDict into
    /// _PropertyDictionary, overwriting defaults and adding keys that have no default. It then runs
    /// SetupModule again so the merged values reach the label; Init(scene) has already pushed the
    /// defaults once. Values must keep the default's boxed type, e.g. an int under "fontsize".
    /// </summary>
    public void InitWithDictionary (IScene scene, Dictionary<string,object> _referingDict)
    {
        Init(scene);
        //take over referred dictionary
        _referingDict.Keys.ToList().ForEach(x => _PropertyDictionary[x] = _referingDict[x]);
        //do some setup work for this module       
        SetupModule();
        
    }
    #region Module methods
	
	/// <summary>
	/// Inits the module 
	/// </summary>
	/// <param name="scene">Parent scene</param>
	public override void Init (IScene scene)
    {
        _renderParamsLabel  = new RenderParamsLabel( string.Empty, 20, TextAnchor.UpperLeft, true, null, false);

        base.Init(scene);

        _swipeInfo = new GUIScrollHelper.ScrollInfo(Vector2.zero, false);


        // Loads the default font under its folder path, then fetches it by its short name. The
        // cast throws if the stored object is not a Font.
        PreloadManager.Instance.LoadData("Fonts/GarbeRix-Normal", "MediaFont", this, false);
        
        Font defaultFont = (Font)PreloadManager.Instance.GetData("GarbeRix-Normal");

        // add label specific default values
        _PropertyDictionary.Add("text", "Hallo Welt!");
        _PropertyDictionary.Add("font", defaultFont);
        // These defaults use Add, which throws if a key already exists. The types matter for later
        // unboxing casts: "fontsize" is an int and "DefaultFontsize" a float, so CreateTextXMLNode
        // writes 25 / 20f as "1.25em".
        _PropertyDictionary.Add("DefaultFontsize", 20f);
        _PropertyDictionary.Add("fontsize", 25);
        _PropertyDictionary.Add("textAlignment", TextAnchor.MiddleLeft);
        _PropertyDictionary.Add("wordwrap", false);
        _PropertyDictionary.Add("overflow", true);
        _PropertyDictionary.Add("scrollable", false);
        _PropertyDictionary.Add("scrollBarPositions", Vector2.zero);
        _PropertyDictionary.Add("scrollBarWidth", -1.0f);
        _PropertyDictionary.Add("scrollBarOffset", 0.0f);
        _PropertyDictionary.Add("scrollBarStyleHorizontal", string.Empty);
        _PropertyDictionary.Add("scrollBarStyleVertical", string.Empty);


        // int.MaxValue means SetText(string) never shortens text until a smaller limit is
        // configured.
        _PropertyDictionary.Add("maxletters", int.MaxValue);
        
        // do some setup work for this module       
        SetupModule();
    }
    
    /// <summary>
    /// Sets the module to be focu`ed
    /// </summary>
    public override void SetFocus()
    {
        base.SetFocus();
        _renderParamsLabel.SetFocus(true);
        // Gaining focus sends the scroll back to the top-left. This reset does nothing while the
        // module is disabled, because SetScrollBarPositions returns early.
        SetScrollBarPositions(new Vector2(0,0));
    }
    
    public override void RemoveFocus()
    {
        base.RemoveFocus();
        _renderParamsLabel.SetFocus(false);
        // Losing focus resets the scroll the same way, with the same no-op while disabled.
        SetScrollBarPositions(new Vector2(0,0));
        
    }

    /// <summary>
    /// Reads the optional "scrollable" flag from the node (default false), adds it and pushes it to
    /// the label. Because it uses Add, this can run only once per module.
    /// </summary>
    private void InitializeScrollable(XMLNode node)
    {
        bool scrollable = false;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollable"))
        {
            scrollable = XMLPropertyManager.getInstance.GetBool(node, "scrollable");
        }
        _PropertyDictionary.Add("scrollable", scrollable);
        SetScrollableInDictAndRenderParams();
    }

    /// <summary>
    /// Updates only the flag. The scroll view handler is registered in Init(XMLNode) and only when
    /// the module is scrollable at that moment, so turning scrolling on here does not register it.
    /// </summary>
    public void SetScrollable(bool scrollable)
    {
        _PropertyDictionary["scrollable"] = scrollable;
        SetScrollableInDictAndRenderParams();
    }

    protected void SetScrollableInDictAndRenderParams()
    {
        bool scrollable = (bool) _PropertyDictionary["scrollable"];
        _renderParamsLabel.SetScrollable(scrollable);
    }

    /// <summary>
    /// Init(XMLNode) calls this after InitializeScrollable to decide whether to register the scroll
    /// view handler.
    /// </summary>
    public virtual bool GetScrollable()
    {
        return _renderParamsLabel.GetScrollable();
    }

    private void InitializeScrollBarPositions(XMLNode node)
    {
        Vector2 scrollBarPositions = Vector2.zero;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollBarPositions"))
        {
            scrollBarPositions = XMLPropertyManager.getInstance.GetVector2(node, "scrollBarPositions");
        }
        _PropertyDictionary.Add("scrollBarPositions", scrollBarPositions);
        SetScrollBarPositionsInDictAndRenderParams();
    }
    
    /// <summary>
    /// Also serves as the label's scroll view handler. Writing into _swipeInfo is needed because
    /// Paint pushes _swipeInfo.vScrollPosition to the label on every call; without it, the next
    /// Paint would overwrite the new position with the old one.
    /// </summary>
    public void SetScrollBarPositions(Vector2 positions)
    {
        if (!_enabled)
            return;

        _PropertyDictionary["scrollBarPositions"] = positions;
        SetScrollBarPositionsInDictAndRenderParams();

        _swipeInfo.vScrollPosition = positions;
    }

    public void SetTextSize(Vector2 textSize)
    {
        _textSize = textSize;
    }

    public void SetRecSize(Vector2 recSize)
    {
        _recSize = recSize;
    }

    public void SetRecPosition(Vector2 recPos)
    {
        _recPosition = recPos;
    }

    protected void SetScrollBarPositionsInDictAndRenderParams()
    {
        Vector2 scrollBarPositions = (Vector2) _PropertyDictionary["scrollBarPositions"];
            _renderParamsLabel.SetScrollBarPositions(scrollBarPositions);
    }

    public virtual Vector2 GetScrollBarPositions()
    {
        return _renderParamsLabel.GetScrollBarPositions();
    }

    /// <summary>
    /// The raw string passes through ParseScreenWidthPercentageValue and is then parsed with the
    /// invariant culture, so "12.5" reads the same under every locale. A string that still fails to
    /// parse throws ModuleException with the node's line number. Without the tag the width stays
    /// -1.
    /// </summary>
    private void InitializeScrollBarWidth(XMLNode node)
    {
        float scrollBarWidth = -1.0f;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollBarWidth"))
        {
            string scrollBarWidthString = XMLPropertyManager.getInstance.GetString(node, "scrollBarWidth");
            string scrollBarWidthStringWithoutScreenWidthPercentage = ParseScreenWidthPercentageValue(scrollBarWidthString);
            if (!float.TryParse(scrollBarWidthStringWithoutScreenWidthPercentage, NumberStyles.Any, CultureInfo.InvariantCulture, out scrollBarWidth))
            {
                throw new ModuleException("scrollBarWidth " + scrollBarWidthString + " not a number. Line: " + node.LineNumber);
            }
        }
        _PropertyDictionary.Add("scrollBarWidth", scrollBarWidth);
        SetScrollBarWidthInDictAndRenderParams();
    }

    public void SetScrollBarWidth(float scrollBarWidth)
    {
        _PropertyDictionary["scrollBarWidth"] = scrollBarWidth;
        SetScrollBarWidthInDictAndRenderParams();
    }

    protected void SetScrollBarWidthInDictAndRenderParams()
    {
        float scrollBarWidth = (float) _PropertyDictionary["scrollBarWidth"];
        _renderParamsLabel.SetScrollBarWidth(scrollBarWidth);
    }

    public virtual float GetScrollBarWidth()
    {
        return _renderParamsLabel.GetScrollBarWidth();
    }
    
    /// <summary>
    /// Optional offset from the node, defaulting to 0; added once with Add and pushed to the label.
    /// </summary>
    private void InitializeScrollBarOffset(XMLNode node)
    {
        float scrollBarOffset = 0.0f;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollBarOffset"))
        {
            scrollBarOffset = XMLPropertyManager.getInstance.GetFloat(node, "scrollBarOffset");
        }
        _PropertyDictionary.Add("scrollBarOffset", scrollBarOffset);

        SetScrollBarOffsetInDictAndRenderParams();
    }

    public void SetScrollBarOffset(float scrollBarOffset)
    {
        _PropertyDictionary["scrollBarOffset"] = scrollBarOffset;
        SetScrollBarOffsetInDictAndRenderParams();
    }

    protected void SetScrollBarOffsetInDictAndRenderParams()
    {
        float scrollBarOffset = (float) _PropertyDictionary["scrollBarOffset"];
        _renderParamsLabel.SetScrollBarOffset(scrollBarOffset);
    }

    public virtual float GetScrollBarOffset()
    {
        return _renderParamsLabel.GetScrollBarOffset();
    }

    private void InitializeScrollBarStyleHorizontal(XMLNode node)
    {
        string scrollBarStyleHorizontal = string.Empty;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollBarStyleHorizontal"))
        {
            scrollBarStyleHorizontal = XMLPropertyManager.getInstance.GetString(node, "scrollBarStyleHorizontal");
        }
        _PropertyDictionary.Add("scrollBarStyleHorizontal", scrollBarStyleHorizontal);
        SetScrollBarStyleHorizontalInDictAndRenderParams();
    }

    /// <summary>
    /// Takes a float but stores its invariant-culture string, because the push method below casts
    /// the entry to string; 2.5f is stored as "2.5".
    /// </summary>
    public void SetScrollBarStyleHorizontal(float scrollBarStyleHorizontal)
    {
        _PropertyDictionary["scrollBarStyleHorizontal"] = scrollBarStyleHorizontal.ToString(CultureInfo.InvariantCulture);
        SetScrollBarStyleHorizontalInDictAndRenderParams();
    }

    protected void SetScrollBarStyleHorizontalInDictAndRenderParams()
    {
        string scrollBarStyleHorizontal = (string) _PropertyDictionary["scrollBarStyleHorizontal"];
        _renderParamsLabel.SetScrollBarStyleHorizontal(scrollBarStyleHorizontal);
    }

    public virtual string GetScrollBarStyleHorizontal()
    {
        return _renderParamsLabel.GetScrollBarStyleHorizontal();
    }

    private void InitializeScrollBarStyleVertical(XMLNode node)
    {
        string scrollBarStyleVertical = string.Empty;

        if (XMLPropertyManager.getInstance.hasTag(node, "scrollBarStyleVertical"))
        {
            scrollBarStyleVertical = XMLPropertyManager.getInstance.GetString(node, "scrollBarStyleVertical");
        }
        _PropertyDictionary.Add("scrollBarStyleVertical", scrollBarStyleVertical);
        SetScrollBarStyleVerticalInDictAndRenderParams();
    }

    /// <summary>
    /// Same float-to-string conversion as the horizontal style, so the string cast below succeeds.
    /// </summary>
    public void SetScrollBarStyleVertical(float scrollBarStyleVertical)
    {
        _PropertyDictionary["scrollBarStyleVertical"] = scrollBarStyleVertical.ToString(CultureInfo.InvariantCulture);
        SetScrollBarStyleVerticalInDictAndRenderParams();
    }

    protected void SetScrollBarStyleVerticalInDictAndRenderParams()
    {
        string scrollBarStyleVertical = (string) _PropertyDictionary["scrollBarStyleVertical"];
        _renderParamsLabel.SetScrollBarStyleVertical(scrollBarStyleVertical);
    }

    public virtual string GetScrollBarStyleVertical()
    {
        return _renderParamsLabel.GetScrollBarStyleVertical();
    }
	
    /// <summary>
    /// Inits the module by telling it to serach in the given XMLNode for its data
    /// </summary>
    /// <param name="node">XMLNode which acts as start point to loading data</param>
    public override void Init (XMLNode node)
    {
        // Same early creation as in Init(IScene). _swipeInfo starts with a zero scroll position.
        _renderParamsLabel = new RenderParamsLabel( string.Empty, 20, TextAnchor.UpperLeft, true, null, false);
        _swipeInfo = new GUIScrollHelper.ScrollInfo(Vector2.zero, false);



        base.Init(node);
        // Captured after base.Init(node), so it records whatever scale the base initialization
        // left on the transform.
        StartScale = transform.localScale;

        XMLPropertyManager l_xmlManager = XMLPropertyManager.getInstance;

        string l_style = string.Empty;
        GUIStyle l_guiStyle = null;

        // A style name that StyleLibrary does not know falls back to GUI.skin.label, whose font
        // size is then used. Only a node with no "style" tag gets the fixed step of 10.
        if (l_xmlManager.hasTag(node, "style"))
        {
            l_style = l_xmlManager.GetString(node, "style");
            
            l_guiStyle = StyleLibrary.Instance.GetGUIStyle(l_style);
            
            if (l_guiStyle == null)
            {
                l_guiStyle = GUI.skin.label;
            }
        }
        
        if (l_guiStyle == null)
        {
            _scrollStep = 10;
        }
        else
        {
            _scrollStep = l_guiStyle.fontSize;
        }
        // get attribute
        XMLPropertyAttributes l_attributes = l_xmlManager.GetAttributes(node, "text");

        // read text
        InitializeText( node );

        // read font
        InitializeFont( l_attributes );

        // read fontsize
        InitializeFontSize( l_attributes );

        // read alignment
        InitializeTextAlignment( l_attributes );

        // Font, size, alignment, word wrap and overflow come from the attributes of the node's
        // "text" tag, while the scroll settings below are read from the node itself. Every helper
        // uses Add, so any of these keys already present makes it throw.
        InitializeWordWrap( l_attributes );

        InitializeOverFlow(l_attributes);

        InitializeScrollable(node);
        InitializeScrollBarOffset(node);
        InitializeScrollBarPositions(node);
        InitializeScrollBarStyleHorizontal(node);
        InitializeScrollBarStyleVertical(node);
        InitializeScrollBarWidth(node);

		// Runs before InitializeMaxLetters, so "maxletters" is not yet in the dictionary at this
		// point.
		InitializeBTConnection( node );
		
        InitializeMaxLetters(node);

        // These must be set before the first Paint, which copies the reported measurements into
        // _swipeInfo.
        _renderParamsLabel.SetTextSizeHandler(this.SetTextSize);
        _renderParamsLabel.SetRecSizeHandler(this.SetRecSize);
        _renderParamsLabel.SetRecPositionHandler(this.SetRecPosition);

        // Expects "alphaBlend" to be in the dictionary already as a bool; otherwise the lookup or
        // the unboxing cast throws.
        bool alphaBlend = (bool) _PropertyDictionary["alphaBlend"];
        _renderParamsLabel.SetAlphaBlend( alphaBlend );
        //only if scrollable set it !!!
        if (GetScrollable())
        {
            // Lets the label report user scrolling back through SetScrollBarPositions, which keeps
            // the dictionary, label and _swipeInfo in step.
            _renderParamsLabel.SetScrollViewHandler(this.SetScrollBarPositions);
        }
    }
    
    /// <summary>
    /// The text is stored as read, without resolving it. Paint looks it up in StringDatabase on
    /// every call. InitializeMaxLetters runs later, so this text is not shortened.
    /// </summary>
    private void InitializeText(XMLNode node)
    {
        string l_text = XMLPropertyManager.getInstance.GetString(node, "text");
        
        // add text to dictionary
        _PropertyDictionary.Add("text", l_text);
        SetText();
    }
    
    /// <summary>
    /// Passes an empty name when the attribute is absent; SetFont then pushes whatever
    /// StoreFontInProperties left under "font".
    /// </summary>
    private void InitializeFont(XMLPropertyAttributes attributes)
    {
        string l_font = string.Empty;
        
        if (attributes.HasAttribute("font"))
        {
            l_font = attributes.GetString("font");
        }
        
        StoreFontInProperties(l_font);
        SetFont();
    }
    
    /// <summary>
    /// Also called again from OnScreenSizeChanged to recompute the size for the new screen.
    /// </summary>
    private void InitializeFontSize(XMLPropertyAttributes attributes)
    {
        string l_fontSize = string.Empty;
        
        if (attributes.HasAttribute("fontsize"))
        {
            l_fontSize = attributes.GetString("fontsize");
        }

        StoreFontSizeInProperties(l_fontSize);
        SetFontSize();
    }
    
    private void InitializeTextAlignment(XMLPropertyAttributes attributes)
    {
        // initialize with a default text anchor
        TextAnchor l_anchor = TextAnchor.UpperLeft;

        // set alignment of label
        if (attributes.HasAttribute("alignment"))
        {
            // The codes map to anchors as the cases show; for example, 34 gives MiddleCenter. Code
            // 67 and any unlisted code keep the UpperLeft default.
            int l_alignmentFromString = global::LayoutParams.GetAlignmentFromString(attributes.GetString("alignment"));
            // parse value
            switch(l_alignmentFromString) 
            {
                case 67:
                    break;
                case 17:
                    l_anchor = TextAnchor.UpperLeft;
                    break;
                case 18:
                    l_anchor = TextAnchor.UpperCenter;
                    break;
                case 20:
                    l_anchor = TextAnchor.UpperRight;
                    break;
                case 33:
                    l_anchor = TextAnchor.MiddleLeft;
                    break;
                case 34:
                    l_anchor = TextAnchor.MiddleCenter;
                    break;
                case 36:
                    l_anchor = TextAnchor.MiddleRight;
                    break;
                case 65:
                    l_anchor = TextAnchor.LowerLeft;
                    break;
                case 66:
                    l_anchor = TextAnchor.LowerCenter;
                    break;
                case 68:
                    l_anchor = TextAnchor.LowerRight;
                    break;
            }
        }
        _PropertyDictionary.Add("textAlignment", l_anchor);
        
        SetTextAlignment();
    }

    /// <summary>
    /// The XML path defaults word wrap to true, while Init(IScene) defaults it to false.
    /// </summary>
    private void InitializeWordWrap(XMLPropertyAttributes attributes)
    {
        // default value true
        bool l_wordWrap = true;

        if (attributes.HasAttribute("wordwrap"))
        {
            l_wordWrap = attributes.GetBool("wordwrap");
        }
        _PropertyDictionary.Add("wordwrap", l_wordWrap);
        SetWordWrap();
    }
    /// <summary>
    /// Overflow defaults to true in both the XML and the code-default paths.
    /// </summary>
    private void InitializeOverFlow(XMLPropertyAttributes attributes)
    {
        // default value true
        bool l_overflow = true;

        if (attributes.HasAttribute("overflow"))
        {
            l_overflow = attributes.GetBool("overflow");
        }
        _PropertyDictionary.Add("overflow", l_overflow);
        SetOverflow();
    }

    /**
     * initialize label as focused via keyboardlabel=true
     */
    private void InitializeBTConnection( XMLNode node ) {
        //keyboardlabel = true signals that this label should get the focus
        if (XMLPropertyManager.getInstance.hasTag(node, "keyboardlabel"))
        {
            // Only an explicit true registers this label with the virtual keyboard manager; false
            // or a missing tag changes nothing.
            bool keyboardlabel = XMLPropertyManager.getInstance.GetBool(node, "keyboardlabel");
            if (keyboardlabel) {
                // register as focused label of the virtual keyboard
                VirtualKeyboardManager.Instance.SetLabelFocused(this);
            }
        }
    }

    /// <summary>
    /// The limit is only stored, not pushed to the label; SetText(string) reads it. Any call to
    /// SetText(string) before this runs fails, because the lookup needs the key.
    /// </summary>
    private void InitializeMaxLetters(XMLNode node)
    {
        int maxLetters = int.MaxValue;
        if (XMLPropertyManager.getInstance.hasTag(node, "maxletters"))
        {
            maxLetters = XMLPropertyManager.getInstance.GetInt(node, "maxletters");
        }
        _PropertyDictionary.Add("maxletters", maxLetters);

    }

    /// <summary>
    /// Paints this module
    /// </summary>
    /// <param name="layout">The engine which paints</param>
    public override void Paint (LayoutEngine layout)
    {
        // An inactive game object skips the whole paint, so neither scrolling nor layout happens.
        if (!base.gameObject.activeInHierarchy)
        {
            return;
        }
        // The click size is set before UpdateScroller, but the view position and area size are set
        // after it. UpdateScroller therefore works with the values from the previous Paint.
        _swipeInfo.vClickSize = _recSize;
        
        if (_enabled)
        {
            // The scroller only advances while enabled. The position is still pushed below, so a
            // disabled label keeps its last scroll.
            GUIScrollHelper.Instance.UpdateScroller(ref _swipeInfo);
        }

        _renderParamsLabel.SetScrollBarPositions(_swipeInfo.vScrollPosition);

        base.Paint (layout);

        _swipeInfo.vViewPosition = _recPosition;
        _swipeInfo.vAreaSize = _textSize;

        // The dictionary text is used as a StringDatabase lookup on every Paint. The label
        // receives the resolved string, so GetText returns that rather than the stored value.
        _renderParamsLabel.SetText(StringDatabase.getInstance.GetDatabaseString((string)_PropertyDictionary["text"]));
        layout.AddLayoutElement(Parent, LayoutName, "label", LayoutParams, this._renderParamsLabel, this.OnLayoutInfo);
    }
    
    /// <summary>
    /// Receives the input.
    /// </summary>
    /// <param name="inputData">Input data.</param>
    /// <param name="identifier">Identifier.</param>
    public override void ReceiveInput (object inputData, string identifier)
    {
        // Only string input changes the text. It is stored as given, without the maxletters cut
        // that SetText(string) applies; any other input is ignored.
        if (inputData is string)
        {
            _PropertyDictionary["text"] = inputData as string;
            SetText();
        }
    }
    
    
    /// <summary>
    /// Sets the 2D color
    /// </summary>
    /// <param name="color2D">The color</param>
    protected override void SetColor2D(Color color2D)
    {
        _PropertyDictionary["color"] = color2D;
        SetColor();
    }

    /// <summary>
    /// Gets the current alpha value
    /// </summary>
    /// <returns>value between 0.0 and 1.0</returns>
    public override float GetAlpha()
    {
        return _renderParamsLabel.GetAlpha();
    }
    
    /// <summary>
    /// Sets the alpha value of the color
    /// </summary>
    /// <param name="alpha">Value between 0.0 and 1.0</param>
    public override void SetAlpha(float alpha)
    {
        // Updates both the dictionary and the label, unlike GetAlpha, which reads only the label.
        _PropertyDictionary["alpha"] = alpha;
        _renderParamsLabel.SetAlpha(alpha);
    }
    
    /// <summary>
    /// Sets the Label text
    /// </summary>
    /// <param name="text">value which displays this label</param>
    public override void SetText(string text)
    {
        // Keeps at most maxletters characters. With maxletters 5, "Hallo Welt!" (length 11)
        // becomes "Hallo"; when the limit is at least the length, the whole text is kept. A null
        // text throws on text.Length.
        var m_maxLetters = ((int)_PropertyDictionary["maxletters"]);
        _PropertyDictionary["text"] = text.Substring(0 , m_maxLetters > (text.Length)? text.Length: m_maxLetters);
        SetText();
    }
    
    /// <summary>
    /// Returns the label's text, which after a Paint is the StringDatabase-resolved string, not
    /// necessarily what was stored.
    /// </summary>
    public string GetText()
    {
        return this._renderParamsLabel.GetText();
    }

    public TextAnchor GetTextAlignment()
    {
        return this._renderParamsLabel.GetTextAlignment();
    }
    /// <summary>
    /// Creates a Memento of this instance
    /// </summary>
    /// <returns>IMemento which holds the complete state of this instance</returns>
    protected override IMemento CreateState()
    {
        // The memento type here carries the text. SetStateInternal and GetStateInternal add it on
        // top of the base state.
        return new ModuleTextOnGuiMemento();
    }
    
    /// <summary>
    /// Restores the state
    /// </summary>
    /// <param name="memento">Memento which holds the state to restor</param>
    protected override void SetStateInternal(IMemento memento)
    {
        // Base state is restored first. A memento of another type stops after that, leaving the
        // text unchanged.
        base.SetStateInternal(memento);
        
        ModuleTextOnGuiMemento l_memento = memento as ModuleTextOnGuiMemento;
        if (l_memento == null)
        {
            return;
        }
        // restore the state
        _PropertyDictionary["text"] = l_memento.Text;
        // Also set directly on the label so it shows at once; the next Paint replaces it with the
        // StringDatabase result.
        _renderParamsLabel.SetText(l_memento.Text);
    }

    /// <summary>
    /// Store the complete state of this module
    /// </summary>
    /// <param name="memento">memento.</param>
    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);

        ModuleTextOnGuiMemento l_memento = memento as ModuleTextOnGuiMemento;

        if (l_memento == null)
        {
            return;
        }
        // Saves the stored, unresolved text, so a restore goes through the StringDatabase lookup
        // again on Paint.
        l_memento.Text = (string)_PropertyDictionary["text"];
  }
    
    protected override void SetOffset(Transform trans)
    {
        // The transform is kept in the dictionary as well as handed to the label.
        _PropertyDictionary["offsetPosition"] = trans;
        
        _renderParamsLabel.SetOffset(trans);
    }
    
    public override void OnSetRenderPriority(int nRenderPriority)
    {
        _renderParamsLabel.SetRenderPriority(nRenderPriority);
    }
    
    protected override void SetTransformAnchor(int anchor)
    {
        // The dictionary keeps the string form of the anchor, while the label receives the raw
        // int.
        string stringAnchor =  global::LayoutParams.GetStringFromAlignment(anchor);

        _PropertyDictionary["transformAnchor"] = stringAnchor;
        _renderParamsLabel.SetTransformAnchor(anchor);
    }
    public virtual void SetWordWrap(bool bWordWrap)
    {
        _PropertyDictionary["wordwrap"] = bWordWrap;
        _renderParamsLabel.SetWordWrap(bWordWrap);
    }
    public virtual bool GetWordWrap()
    {
        return _renderParamsLabel.GetWordWrap();
    }
    public virtual void SetOverflow(bool bOverflow)
    {
        _PropertyDictionary["overflow"] = bOverflow;
        _renderParamsLabel.SetOverflow(bOverflow);
    }
    public virtual bool GetOverflow()
    {
        return _renderParamsLabel.GetOverflow();
    }
    public virtual int GetFontSize()
    {
        return _renderParamsLabel.GetFontSize();
    }
    public virtual Font GetFont()
    {
        return _renderParamsLabel.GetFont();
    }

    protected override void SetZPosition(int zPosition)
    {
        // The "position" entry is a string array whose index 2 holds z. The array is changed in
        // place, so the reassignment stores the same reference.
        string[] a = (string[])_PropertyDictionary["position"];
        a[2] = zPosition.ToString();
        _PropertyDictionary["position"] = a;
        this._renderParamsLabel.SetZPosition(zPosition);
    }

    public override void SetLayer (int layer)
    {
        _PropertyDictionary["layer"] = layer;
        _renderParamsLabel.SetLayer(layer);
    }
    
    /// <summary>
    /// These protected pushers copy one dictionary entry to the label. They throw if the key is
    /// missing or holds another boxed type.
    /// </summary>
    protected void SetFont()
    {
        Font l_font = (Font)_PropertyDictionary["font"];
        _renderParamsLabel.SetFont(l_font);
    }
    
    protected void SetFontSize()
    {
        // Unboxing requires an int: a float such as 25f stored under "fontsize" makes this cast
        // throw.
        int l_fontSize = (int)_PropertyDictionary["fontsize"];
        _renderParamsLabel.SetFontSize(l_fontSize);
    }
    
    protected void SetText()
    {
        string l_text = (string)_PropertyDictionary["text"];
        _renderParamsLabel.SetText(l_text);
    }
    
    protected void SetColor()
    {
        Color l_color = (Color)_PropertyDictionary["color"];
        _renderParamsLabel.SetColor2D(l_color);
    }

    /// <summary>
    /// The public overload takes a new anchor. The protected overload further down re-pushes the
    /// stored one.
    /// </summary>
    public virtual void SetTextAlignment(TextAnchor anchor)
    {
        _PropertyDictionary["textAlignment"] = anchor;
        _renderParamsLabel.SetTextAlignment(anchor);
    }
    
    protected void SetTextAlignment()
    {
        TextAnchor l_anchor = (TextAnchor)_PropertyDictionary["textAlignment"];
        _renderParamsLabel.SetTextAlignment(l_anchor);
    }

    protected void SetWordWrap()
    {
        bool l_wordWrap = (bool)_PropertyDictionary["wordwrap"];
        _renderParamsLabel.SetWordWrap(l_wordWrap);
    }

    protected void SetOverflow()
    {
        bool l_overflow = (bool)_PropertyDictionary["overflow"];
        _renderParamsLabel.SetOverflow(l_overflow);
    }

    /// <summary>
    /// Do any setup work which setups the whole module
    /// </summary>
    protected override void SetupModule()
    {
        // Each push reads its key from _PropertyDictionary, so every key used here, including
        // "color", must be present before this runs. Init(IScene) and InitWithDictionary call it
        // after filling the dictionary.
        base.SetupModule();

        // run setter methods which initialize this module
        SetText();
        SetColor();
        SetFont();
        SetFontSize();
        SetTextAlignment();
        SetWordWrap();
        SetOverflow();
        SetScrollableInDictAndRenderParams();
        SetScrollBarOffsetInDictAndRenderParams();
        SetScrollBarPositionsInDictAndRenderParams();
        SetScrollBarStyleHorizontalInDictAndRenderParams();
        SetScrollBarStyleVerticalInDictAndRenderParams();
        SetScrollBarWidthInDictAndRenderParams();
    }


    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        // _ModuleXmlNode is assigned and the text child is appended before base.GenerateXmlNode
        // runs, so the base call works on this node; the same node is returned.
        _ModuleXmlNode = CreateModuleXMLNode(document);
        _ModuleXmlNode.AppendChild(CreateTextXMLNode(document));
        base.GenerateXmlNode(document);
        return _ModuleXmlNode;
    }

    public virtual XmlNode CreateModuleXMLNode(XmlDocument document)
    {
        XmlNode moduleNode = document.CreateElement("Module");
        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "2D-text";
        moduleNode.Attributes.Append(typeAttr);
        XmlAttribute nameAttr = document.CreateAttribute("name");
        nameAttr.InnerText = this.name;
        moduleNode.Attributes.Append(nameAttr);
        // Written with bool.ToString, giving "True" or "False".
        bool isVisible = (bool)_PropertyDictionary["visible"];
        XmlAttribute visibleAttr = document.CreateAttribute("visible");
        visibleAttr.InnerText = isVisible.ToString();
        moduleNode.Attributes.Append(visibleAttr);
        return moduleNode;
    }

    public virtual XmlNode CreateTextXMLNode(XmlDocument document)
    {
        XmlNode textNode = document.CreateElement("text");

        textNode.InnerText = _PropertyDictionary["text"].ToString();

        if (_PropertyDictionary.ContainsKey("fontsize"))
        {
            XmlAttribute fontsizeAttr = document.CreateAttribute("fontsize");

            // Size is written relative to "DefaultFontsize": 30 with a default of 20f gives
            // "1.5em". Both entries must hold exactly an int and a float for these casts.
            float fontsize = (int)_PropertyDictionary["fontsize"];
            float fontsizeDefault = (float)_PropertyDictionary["DefaultFontsize"];
            fontsize = fontsize / fontsizeDefault;

            fontsizeAttr.InnerText = fontsize.ToString() + "em";

            textNode.Attributes.Append(fontsizeAttr);
        }

        if (_PropertyDictionary.ContainsKey("font"))
        {
            Font font = (Font)_PropertyDictionary["font"];

            XmlAttribute fontAttr = document.CreateAttribute("font");

            fontAttr.InnerText = font.name;

            textNode.Attributes.Append(fontAttr);
        }

        if (_PropertyDictionary.ContainsKey("alignment"))
        {
            TextAnchor textAlignment = (TextAnchor)_PropertyDictionary["textAlignment"];
            string alignment = String.Empty;
            // Maps the anchor back to the vertical|horizontal strings; an anchor outside the nine
            // cases leaves the attribute empty.
            switch (textAlignment)
            {

                case TextAnchor.UpperLeft:
                    alignment = "top|left";
                    break;
                case TextAnchor.UpperCenter:
                    alignment = "top|center";
                    break;
                case TextAnchor.UpperRight:
                    alignment = "top|right";
                    break;
                case TextAnchor.MiddleLeft:
                    alignment = "middle|left";
                    break;
                case TextAnchor.MiddleCenter:
                    alignment = "middle|center";
                    break;
                case TextAnchor.MiddleRight:
                    alignment = "middle|right";
                    break;
                case TextAnchor.LowerLeft:
                    alignment = "bottom|left";
                    break;
                case TextAnchor.LowerCenter:
                    alignment = "bottom|center";
                    break;
                case TextAnchor.LowerRight:
                    alignment = "bottom|right";
                    break;
            }

            XmlAttribute alignmentAttr = document.CreateAttribute("alignment");

            alignmentAttr.InnerText = alignment;


            textNode.Attributes.Append(alignmentAttr);
        }

        if (_PropertyDictionary.ContainsKey("wordwrap"))
        {
            bool wordWrap = (bool)_PropertyDictionary["wordwrap"];

            XmlAttribute wordwrapAttr = document.CreateAttribute("wordwrap");

            // Written with bool.ToString as "True" or "False"; overflow below uses the same form.
            wordwrapAttr.InnerText = wordWrap.ToString();


            textNode.Attributes.Append(wordwrapAttr);
        }

        if (_PropertyDictionary.ContainsKey("overflow"))
        {
            bool overflow = (bool)_PropertyDictionary["overflow"];

            XmlAttribute overflowAttr = document.CreateAttribute("overflow");

            overflowAttr.InnerText = overflow.ToString();


            textNode.Attributes.Append(overflowAttr);
        }

        return textNode;
    }
    #endregion

    protected override void SetStyle(string style)
    {
        _renderParamsLabel.SetStyle(style);
    }

    public override void SetLastBoxElement(bool last)
    {
        _renderParamsLabel.SetLastBoxElement(last);
    }

    /// <summary>
    /// Returns null when the label's render params are not a T.
    /// </summary>
    public override T GetRenderparams<T>()
    {
        return _renderParamsLabel as T;
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Clears the focus manager's in-module flag after the base deactivation.
        FocusManager.getInstance.InModule = false;
    }
    
    /// <summary>
    /// "down" adds _scrollStep to y and "up" subtracts it: with a step of 20 and y at 0, "down"
    /// gives 20 and a following "up" gives 0 again. No clamping happens here, and every change goes
    /// through SetScrollBarPositions, which ignores it while disabled. Any other button is ignored.
    /// </summary>
    public void ProcessInput(string button)
    {
        Vector2 scrollBarPos = GetScrollBarPositions();
        float labelTextSize = GetFontSize();
        switch (button)
        {
            case "down":
                scrollBarPos.y += _scrollStep;
                SetScrollBarPositions(scrollBarPos);
                break;
            case "up":
                scrollBarPos.y -= _scrollStep;
                SetScrollBarPositions(scrollBarPos);
                break;
            case "ok":
                SetScrollBarPositions(new Vector2(0, 0));
                // The reset comes before Deactivate; once _enabled is false, SetScrollBarPositions
                // has no effect.
                Deactivate();
                break;
            default:
                break;
        }
    }

    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();
        // Re-reads the "text" attributes from the stored node and recomputes only the font size;
        // all other settings stay as they are.
        XMLPropertyAttributes l_attributes = XMLPropertyManager.getInstance.GetAttributes(_node, "text");
        InitializeFontSize(l_attributes);
                
    }
}
