/*
 * Builds and maintains the layout and display properties of a 2D element. All values live in
 * _PropertyDictionary. Init(IScene) seeds fixed defaults, and Init(XMLNode) reads each property
 * from the XML node through XMLPropertyManager. Both end in CreateLayout, which turns size,
 * position, alignment, positioning and margins into a new LayoutParams. Sizes, positions, margins
 * and content offsets may end in 's', which means a percentage of the layer texture size; those
 * values become whole pixels when parsed. On the first Paint, PostInitSizeProperty fills in a
 * missing pixel size from the parent, and the ow flag re-arms that step after OnScreenSizeChanged.
 * State round-trips through Module2dMemento, and GenerateXmlNode writes the stored values back as
 * XML.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Module 2d will serve as the base class for all 2d elements to be inherited from.
/// </summary>
public class Module2D : Module
{
    #region Member Variables
    /// <summary>
    /// Owning table and this element's index in it. Both are stored by SetTableParent and
    /// SetTableIndex; SetTableIndex also forwards the index to the render params when there are
    /// any.
    /// </summary>
    protected Module2DTable _tableParent;
    protected int _tableIndex;

    /// <summary>
    /// Replaced by a new instance on every CreateLayout call, built from the dictionary values.
    /// Changes made through UpdateX, UpdateY, UpdateWidth or UpdateHeight only last until the next
    /// rebuild.
    /// </summary>
    protected LayoutParams LayoutParams;
    /// <summary>
    /// Built as scene name, "_", module name, then _postfix. For example, scene "Menu", name
    /// "Title" and postfix "_2" give "Menu_Title_2".
    /// </summary>
    protected string LayoutName;
    /// <summary>
    /// Kept so that every later CreateLayout call rebuilds LayoutName with the same suffix set by
    /// SetLayoutNamePostfix.
    /// </summary>
    protected string _postfix = string.Empty;

    protected string Parent = string.Empty;
    
    /// <summary>
    /// One-shot flag. While it is true, the next OnLayoutInfo moves the element according to the
    /// "offset" alignment and then clears the flag. It is set by InitializeOffset, SetLayoutOffset,
    /// SetHasStartOffset and memento restore.
    /// </summary>
    private bool _hasStartOffset = false;
    /// <summary>
    /// Last rectangle handed to OnLayoutInfo. GetLayoutRect returns it, and the left and top start
    /// offsets are computed from it.
    /// </summary>
    private Rect _LayoutRect;
    /// <summary>
    /// Pending flag for PostInitSizeProperty. It is true from construction and again after
    /// OnScreenSizeChanged, and the first Paint that sees it clears it.
    /// </summary>
    protected bool ow = true;
    #endregion

    #region public methods

    #region Initialize Module2D

    // Overriden Initialize
    public override void Init(IScene scene)
    {
        // Set references
        base.Init(scene);

        // Set to default attribute values
        string[] size = new string[2]{"100","100"};
        string[] position = new string[3]{"0","0","0"};

        // Size, position and margins are stored as strings, as in the XML path, because
        // CreateLayout casts these keys to string and string[] whatever the init path was.
        _PropertyDictionary.Add("size", size);
        _PropertyDictionary.Add("alignment", "top|left");
        _PropertyDictionary.Add("position", position);
        _PropertyDictionary.Add("positioning", "relative");
        _PropertyDictionary.Add("offset", string.Empty);
        // Left null on this path, so GenerateXmlNode writes no offsetPosition node for a module
        // set up this way.
        _PropertyDictionary.Add("offsetPosition", null);
        _PropertyDictionary.Add("renderPriority", 999);
        _PropertyDictionary.Add("color", Color.white);
        _PropertyDictionary.Add("alpha", 1.0f);
        _PropertyDictionary.Add("rotation", Vector3.zero);

        _PropertyDictionary.Add("transformAnchor", "left|top");

        _PropertyDictionary.Add("marginLeft", "0");
        _PropertyDictionary.Add("marginTop", "0");
        _PropertyDictionary.Add("marginRight", "0");
        _PropertyDictionary.Add("marginBottom", "0");

        _PropertyDictionary.Add("alphaBlend", true);
        _PropertyDictionary.Add("style", string.Empty);
        _PropertyDictionary.Add("scaleMode",ScaleMode.StretchToFill);

        // "layer" is not added here; base.Init must already have stored an int under that key.
        int layer = (int)_PropertyDictionary["layer"];
        SetLayer(layer);

        // Reads back the 999 stored just above and passes it to the OnSetRenderPriority hook.
        int renderPriority = (int)_PropertyDictionary["renderPriority"];
        SetRenderPriority(renderPriority);

        // set color
        Color color = (Color)_PropertyDictionary["color"];
        SetColor2D(color);

        // set offset
        SetOffset(transform);
 
        //Content Offset
        Vector2 contentOffset = Vector2.zero;
        // Content offset is added after SetOffset. CreateLayout below reads only size, position,
        // alignment, positioning and margins, and all of those are already stored.
        _PropertyDictionary.Add("contentoffset", contentOffset);
        SetContentOffset(contentOffset);

        // Build the layoutparams
        CreateLayout();
    }

    // Reinitialize function used by overloaded override functions for setting common variables
    public override void Init(XMLNode node)
    {
        // Init base item
        base.Init(node);

        // Set the Layer
        InitializeLayer();

        // set the size of module
        InitializeSize(node);

        // Set the alignment
        InitializeAlignment(node);

        // Set position of objects
        InitializePosition(node);

        // set the position to relative or absolute
        InitializePositioning(node);

        // load the offset attribute if exist
        InitializeOffset(node);

        // Set the position to relative or absolute
        InitializeOffsetPosition(node);

        // set the renderpriority of object
        InitializeRenderPriority(node);

        // rotate this object
        InitializeRotation(node);

        // Set the rotation anchor
        InitializeTransformAnchor(node);

        // set the margins
        InitializeMargins(node);

        // set alphablending
        InitializeAlphaBlend(node);

        // The step order in this method matters. InitializeLayer comes first because the size,
        // position, margin and content offset parsers read "layer" to convert 's' values.
        // CreateLayout comes last because it reads the keys these steps write. This step stores
        // the "formatYUV" flag, which defaults to false.
        InitializeYUVFormat(node);


        //Content Offset
        InitializeContentOffset(node);

        // Set the style
        InitializeStyle(node);

        // Set the Color and Alpha
        InitializeColorAndAlpha(node);

        // Load and set scaling mode
        InitializeScaleMode(node);

        // Build the layoutparams
        CreateLayout();
    }
    

    // load the layer parameter
    private void InitializeLayer()
    {
        // Set the layer for this element
        int layer = (int)_PropertyDictionary["layer"];
        // Reserves the layer with the compositor as a 2D layer before the SetLayer hook receives
        // it.
        ScreenCompositor.GetInstance().RequestLayer(layer, ScreenLayerType.layer2d);
        SetLayer(layer);
    }

    // load the size parameter
    protected void InitializeSize(XMLNode node)
    {
        // Empty strings mean no size was given. Both SizeReal and SizeScreenPercentage then report
        // -1 for that axis.
        string strSizeX = string.Empty;
        string strSizeY = string.Empty;
        string[] sizeReal = new string[2] { string.Empty, string.Empty };// holds real pixel sizes
        string[] sizePcent = new string[2] { string.Empty, string.Empty };// holds screen percentage values

        if (XMLPropertyManager.getInstance.hasTag(node, "size"))
        {
            string[] size = XMLPropertyManager.getInstance.GetVector2AsString(node, "size");
            // The width parser turns an 's' value into pixels of the layer texture width and
            // returns other text unchanged, including a '%' suffix. An empty result means the x
            // text was empty or its 's' number did not parse.
            strSizeX = ParseScreenWidthPercentageValue(size[0]);
            if (strSizeX == string.Empty)
            {
                throw new ModuleException("<size> <x> not in correct format. Line: " + node.LineNumber);
            }

            strSizeY = ParseScreenHeightPercentageValue(size[1]);
            if (strSizeY == string.Empty)
            {
                throw new ModuleException("<size> <y> not in correct format. Line: " + node.LineNumber);
            }

            // find out if it is a screen percentage or not and store in the proper attribute
            char[] fOatest = new char[2] { strSizeX[strSizeX.Length - 1], strSizeY[strSizeY.Length - 1] };
            // After conversion, a trailing '%' is the only percentage marker left. "50%" goes into
            // the percentage slot with "-1" as the real size. "960" (from "50s" on a 1920-wide
            // layer) goes into the real slot with "-1%" as the percentage. PostInitSizeProperty
            // later resolves the -1.
            if (fOatest[0] == '%')
            {
                sizePcent[0] = strSizeX;
                sizeReal[0] = "-1";
            }
            else
            {
                sizePcent[0] = "-1%";
                sizeReal[0] = strSizeX;
            }
            if (fOatest[1] == '%')
            {
                sizePcent[1] = strSizeY;
                sizeReal[1] = "-1";
            }
            else
            {
                sizePcent[1] = "-1%";
                sizeReal[1] = strSizeY;
            }

        }

        // "size" holds the converted strings that LayoutParams receives. Assigning by indexer lets
        // OnScreenSizeChanged run this method again.
        _PropertyDictionary["size"] = new string[2] { strSizeX, strSizeY };
        _PropertyDictionary["sizescreenpercentage"] = sizePcent;
        _PropertyDictionary["sizereal"] = sizeReal;
    }

    /// <summary>
    /// Drops the last character, the '%', and parses the rest. Both "-1%" and an empty slot give
    /// -1, meaning unknown. Text that does not parse gives 0, because TryParse writes 0 on failure.
    /// </summary>
    public Vector2 SizeScreenPercentage
    {
        get
        {
            string[] size = _PropertyDictionary["sizescreenpercentage"] as string[];
            Vector2 retVal = new Vector2(-1.0f, -1.0f);
            if (size[0].Length > 0)
            {
                float.TryParse(size[0].Substring(0, size[0].Length - 1), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out retVal.x);
            }

            if (size[1].Length > 0)
            {
                float.TryParse(size[1].Substring(0, size[1].Length - 1), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out retVal.y);
            }

            return retVal;
        }
    }

    /// <summary>
    /// Parses each whole string with the invariant culture. An empty slot stays -1, and the stored
    /// "-1" also parses to -1, so both mean no pixel size.
    /// </summary>
    public Vector2 SizeReal
    {
        get
        {
            string[] size = _PropertyDictionary["sizereal"] as string[];
            Vector2 retVal = new Vector2(-1.0f, -1.0f);
            if (size[0].Length > 0)
            {
                float.TryParse(size[0], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out retVal.x);
            }

            if (size[1].Length > 0)
            {
                float.TryParse(size[1], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out retVal.y);
            }

            return retVal;
        }
    }

    // load the alignment parameter
    private void InitializeAlignment(XMLNode node)
    {
        // Empty when absent, which replaces the "top|left" default from Init(IScene).
        // GenerateXmlNode skips an empty alignment.
        string alignment = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "alignment"))
        {
            alignment = XMLPropertyManager.getInstance.GetString(node, "alignment");
        }
        _PropertyDictionary["alignment"] = alignment;
    }

    // load the position parameter
    protected void InitializePosition(XMLNode node)
    {
        // Stored unconverted. CreatePosition turns 's' values into pixels only at layout time, so
        // a rebuild after a screen size change uses the new layer size. GenerateXmlNode also
        // writes the original text.
        string[] position = new string[3] { string.Empty, string.Empty, string.Empty };
        bool position_z = false;
        if (XMLPropertyManager.getInstance.hasTag(node, "position"))
        {
            position = XMLPropertyManager.getInstance.GetVector3AsString(node, "position");
            // Check for errors
            if (position[0] == string.Empty)
            {
                throw new ModuleException("<position> <x> not in correct format. Line: " + node.LineNumber);
            }

            if (position[1] == string.Empty)
            {
                throw new ModuleException("<position> <y> not in correct format. Line: " + node.LineNumber);
            }

            // z is optional but must be a plain integer when present. It goes only to the
            // SetZPosition hook and not into LayoutParams.
            if (position[2].Length > 0)
            {
                position_z = true;
                int dummyCheck;
                if (!int.TryParse(position[2], out dummyCheck))
                {
                    throw new ModuleException("<position> <z> not in correct format. Line: " + node.LineNumber);
                }
            }
        }
        _PropertyDictionary["position"] = position;
        if (position_z == true)
        {
            int zPosition = Convert.ToInt32(position[2]);
            SetZPosition(zPosition);
        }
    }

    // load the positioning parameter
    private void InitializePositioning(XMLNode node)
    {
        string positioning = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "positioning"))
        {
            positioning = XMLPropertyManager.getInstance.GetString(node, "positioning");
        }
        _PropertyDictionary.Add("positioning", positioning);
    }

    // load the offset parameter
    private void InitializeOffset(XMLNode node)
    {
        string offset = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "offset"))
        {
            offset = XMLPropertyManager.getInstance.GetString(node, "offset");
            // Marks that the element should start at an offset. OnLayoutInfo applies it once the
            // layout rect is known.
            _hasStartOffset = true;
        }
        else
        {
            _hasStartOffset = false;
        }

        _PropertyDictionary.Add("offset", offset);
    }


    // load the offset position
    private void InitializeOffsetPosition(XMLNode node)
    {
        Vector2 offsetPosition = Vector2.zero;
        if (XMLPropertyManager.getInstance.hasTag(node, "offsetPosition"))
        {
            offsetPosition = XMLPropertyManager.getInstance.GetVector2(node, "offsetPosition");

            // Only x and y are replaced; the z of the current local position is kept.
            Vector3 position = transform.localPosition;
            position.x = offsetPosition.x;
            position.y = offsetPosition.y;

            transform.localPosition = position;
        }

        // Stores the Transform itself rather than the parsed Vector2. CreateOffsetPositionNode
        // therefore writes the local position the element has when XML is generated.
        _PropertyDictionary.Add("offsetPosition", transform);
        SetOffset(transform);
 
    }

    // load the renderpriority parameter
    private void InitializeRenderPriority(XMLNode node)
    {
        // Defaults to 0 here, while Init(IScene) uses 999. The XML tag is read in lower case.
        int renderPriority = 0;
        if (XMLPropertyManager.getInstance.hasTag(node, "renderpriority"))
        {
            renderPriority = XMLPropertyManager.getInstance.GetInt(node, "renderpriority");
        }

        _PropertyDictionary.Add("renderPriority", renderPriority);
        SetRenderPriority(renderPriority);
    }

    // load the color parameter
    protected virtual void InitializeColorAndAlpha(XMLNode node)
    {
        Color color = Color.white;

        if (XMLPropertyManager.getInstance.hasTag(node, "color"))
        {
            color = XMLPropertyManager.getInstance.GetColor(node, "color");
        }

        // load the alpha value
        if (XMLPropertyManager.getInstance.hasTag(node, "alpha"))
        {
            // When present, "alpha" replaces the alpha channel of the chosen color. For example,
            // white with alpha 0.5 gives (1, 1, 1, 0.5).
            color.a = XMLPropertyManager.getInstance.GetFloat(node, "alpha");
        }

        _PropertyDictionary.Add("color", color);
        SetColor2D(color);
    }

    // load the rotation parameter
    private void InitializeRotation(XMLNode node)
    {
        Vector3 rotation = Vector3.zero;

        if (XMLPropertyManager.getInstance.hasTag(node, "rotation"))
        {
            // Only the z component is kept, so the element turns only within its own plane.
            rotation = XMLPropertyManager.getInstance.GetVector3(node, "rotation");
            rotation.x = 0;
            rotation.y = 0;
        }

        // Rotate adds to the current rotation. The stored value is the resulting absolute euler
        // angles, which SetRotation later assigns as local euler angles.
        gameObject.transform.Rotate(rotation);

        _PropertyDictionary.Add("rotation", gameObject.transform.rotation.eulerAngles);
        
    }


    // load the transform anchor parameter
    private void InitializeTransformAnchor(XMLNode node)
    {
        string transformAnchor = "top|left";
        if (XMLPropertyManager.getInstance.hasTag(node, "transformAnchor"))
        {
            transformAnchor = XMLPropertyManager.getInstance.GetString(node, "transformAnchor");
        }

        // Turned into alignment bit flags for the SetTransformAnchor hook; the string is what gets
        // stored and written to XML.
        int anchor = LayoutParams.GetAlignmentFromString(transformAnchor);

        _PropertyDictionary.Add("transformAnchor", transformAnchor);
        SetTransformAnchor(anchor);
    }

    protected void InitializeMargins(XMLNode node)
    {
        string marginLeft = string.Empty;
        string marginRight = string.Empty;
        string marginTop = string.Empty;
        string marginBottom = string.Empty;

        // Left and right margins are converted against the layer width, and top and bottom against
        // the height. For example, "5s" as a top margin on a 1080-high layer gives 1080*5/100+0.5
        // = 54.5, which truncates to 54.
        if (XMLPropertyManager.getInstance.hasTag(node, "marginleft"))
        {
            marginLeft = ParseScreenWidthPercentageValue(XMLPropertyManager.getInstance.GetString(node, "marginleft"));
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "margintop"))
        {
            marginTop = ParseScreenHeightPercentageValue(XMLPropertyManager.getInstance.GetString(node, "margintop"));
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "marginright"))
        {
            marginRight = ParseScreenWidthPercentageValue(XMLPropertyManager.getInstance.GetString(node, "marginright"));
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "marginbottom"))
        {
            marginBottom = ParseScreenHeightPercentageValue(XMLPropertyManager.getInstance.GetString(node, "marginbottom"));
        }

        // Absent margins are stored as empty strings, not "0". GetMarginTop and GetMarginBottom
        // return them as stored. Indexer assignment keeps this step safe to repeat from
        // OnScreenSizeChanged.
        _PropertyDictionary["marginLeft"] = marginLeft;
        _PropertyDictionary["marginTop"] = marginTop;
        _PropertyDictionary["marginRight"] = marginRight;
        _PropertyDictionary["marginBottom"] = marginBottom;
    }

    // load the alphablending parameter
    private void InitializeAlphaBlend(XMLNode node)
    {
        bool alphaBlend = true;

        if (XMLPropertyManager.getInstance.hasTag(node, "alphaBlend"))
        {
            alphaBlend = XMLPropertyManager.getInstance.GetBool(node, "alphaBlend");
        }

        // Defaults to true; GetBlending returns this value.
        _PropertyDictionary.Add("alphaBlend", alphaBlend);
    }

    // load YUV format parameter
    private void InitializeYUVFormat(XMLNode node)
    {
        bool formatYUV = false;
        if (XMLPropertyManager.getInstance.hasTag(node, "formatYUV"))
        {
            formatYUV = XMLPropertyManager.getInstance.GetBool(node, "formatYUV");
        }

        _PropertyDictionary.Add("formatYUV", formatYUV);
    }


    private void PostInitSizeProperty()
    {
        // Each axis has either a pixel value or a percentage, with -1 in the other slot. This
        // fills a missing pixel value from the percentage of a reference size. The reference is
        // the SizeReal of a Module2D on the parent transform, or else the layer texture size.
        // Nothing is done when the transform has no parent.
        Vector2 sizereal = SizeReal;
        Vector2 sizepercent = SizeScreenPercentage;
        if (sizereal.x == -1.0f || sizereal.y == -1.0f || sizepercent.x == -1.0f || sizepercent.y == -1.0f)
        {
            Transform parent = transform.parent;
            if (parent != null)
            {
                Module2D parentModule = parent.gameObject.GetComponent<Module2D>();

                if (parentModule != null)
                {
                    Vector2 parentSize = parentModule.SizeReal;
                    if (sizepercent.x != -1.0f)
                    {
                        // For example, 25% of a parent 800 px wide gives 25/100*800 = 200, rounded
                        // to the nearest integer.
                        sizereal.x = sizereal.x == -1.0f ? Mathf.RoundToInt(sizepercent.x / 100.0f * parentSize.x) : sizereal.x;
                    }
                    else
                    {
                        // The derived percentage stays local; only "sizereal" is written back
                        // below.
                        sizepercent.x = sizepercent.x == -1.0f ? sizereal.x / parentSize.x * 100.0f : sizepercent.x;
                    }

                    if (sizepercent.y != -1.0f)
                    {
                        sizereal.y = sizereal.y == -1.0f ? Mathf.RoundToInt(sizepercent.y / 100.0f * parentSize.y) : sizereal.y;
                    }
                    else
                    {
                        sizepercent.y = sizepercent.y == -1.0f ? sizereal.y / parentSize.y * 100.0f : sizepercent.y;
                    }
                    // Written back as strings, the form SizeReal parses.
                    _PropertyDictionary["sizereal"] = new string[2] { sizereal.x.ToString(), sizereal.y.ToString() };
                }
                else
                {
                    // With no Module2D on the parent, the layer texture size is the reference, and
                    // the same per-axis formulas apply.
                    int nLayer = (int)_PropertyDictionary["layer"];
                    Vector2 parentSize = ScreenCompositor.GetInstance().GetLayerTextureSize(nLayer);
                    if (sizepercent.x != -1.0f)
                    {
                        sizereal.x = sizereal.x == -1.0f ? Mathf.RoundToInt(sizepercent.x / 100.0f * parentSize.x) : sizereal.x;
                    }
                    else
                    {
                        sizepercent.x = sizepercent.x == -1.0f ? sizereal.x / parentSize.x * 100.0f : sizepercent.x;
                    }

                    if (sizepercent.y != -1.0f)
                    {
                        sizereal.y = sizereal.y == -1.0f ? Mathf.RoundToInt(sizepercent.y / 100.0f * parentSize.y) : sizereal.y;
                    }
                    else
                    {
                        sizepercent.y = sizepercent.y == -1.0f ? sizereal.y / parentSize.y * 100.0f : sizepercent.y;
                    }

                    _PropertyDictionary["sizereal"] = new string[2] { sizereal.x.ToString(), sizereal.y.ToString() };
                }
            }
        }
    }
    #endregion

    // Set/Get local layout parameters, this is used by the layout builder to get all the
    // information it needs to display the object correctly
    protected void CreateLayout()
    {
        // Rebuilt on each call with the current _postfix, so SetLayoutNamePostfix carries over to
        // later rebuilds.
        LayoutName = _ReferingScene.Name + "_" + name + _postfix;
        // size
        string[]  size = (string[]) _PropertyDictionary["size"];

        
        // Position
        string[] position = CreatePosition();

        // Alignment
        string alignment = (string)_PropertyDictionary["alignment"];

        //Positioning
        string positioning = (string) _PropertyDictionary["positioning"];


        string marginLeft =     (string)_PropertyDictionary["marginLeft"];
        string marginRight =     (string) _PropertyDictionary["marginRight"];
        string marginTop =      (string) _PropertyDictionary["marginTop"];
        string marginBottom =   (string) _PropertyDictionary["marginBottom"];


        try
        {
            // Any exception from the LayoutParams constructor is rethrown as ModuleException with
            // only its message and the module's line number.
            LayoutParams = new LayoutParams(size[0], size[1], alignment, position[0], position[1], positioning, marginLeft, marginTop, marginRight, marginBottom);
        }
        catch (Exception e)
        {
            throw new ModuleException(e.Message + ". Line: " + _LineNumber);
        }
    }



    private string[] CreatePosition()
    {
        string[] position = (string[])_PropertyDictionary["position"];
        // The clone keeps the stored position text unchanged. Only the copy's x and y are
        // converted; z is passed through as stored.
        string[] result = (string[])position.Clone();

        result[0] = ParseScreenWidthPercentageValue(result[0]);
        result[1] = ParseScreenHeightPercentageValue(result[1]);
        return result;
    }

    public virtual Vector3 GetPos()
    {
        return transform.localPosition;
    }

    /// <summary>
    /// Returns null here; only an overriding class supplies a texture.
    /// </summary>
    public virtual Texture GetTexture()
    {
        return null;
    }



    /// <summary>
    /// Stores the priority first, then notifies the OnSetRenderPriority hook, which does nothing in
    /// this class.
    /// </summary>
    public void SetRenderPriority(int renderPriority)
    {
        _PropertyDictionary["renderPriority"] = renderPriority;
        OnSetRenderPriority(renderPriority);
    }

    public int GetRenderPriority()
    {
        return (int)_PropertyDictionary["renderPriority"];
    }

    public virtual void OnSetRenderPriority(int renderPriority)
    {
    }

    public virtual void SetText(string sText)
    {
    }

    /// <summary>
    /// Supplies the memento type that SetStateInternal and GetStateInternal cast to. A memento of
    /// any other type makes both return right after the base call.
    /// </summary>
    protected override IMemento CreateState()
    {
        return new Module2dMemento();
    }

    protected override void SetStateInternal(IMemento memento)
    {
        base.SetStateInternal(memento);

        Module2dMemento state = memento as Module2dMemento;

        if (state == null)
        {
            return;
        }

        // set position/scale etc.
        this.gameObject.transform.position = state.Position;
        // World position and rotation are restored, not local ones, matching what GetStateInternal
        // records. Scale is local.
        this.gameObject.transform.rotation = state.Rotation;
        this.gameObject.transform.localScale = state.Scale;

        // Change render parameters
        RenderParams renderparams = GetRenderparams<RenderParams>();
        // GetRenderparams returns null in this class, so this branch runs only when a subclass
        // overrides it.
        if (renderparams != null)
        {
            renderparams.SetRenderPriority(state.RenderPriority);
            renderparams.SetAlpha(state.Alpha);
        }

        // Restoring true re-arms the start offset for the next OnLayoutInfo call.
        _hasStartOffset = state.RequestStartOffset;
    }

    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);

        Module2dMemento state = memento as Module2dMemento;

        if (state == null)
        {
            return;
        }
        state.Position = this.gameObject.transform.position;
        state.Scale = this.gameObject.transform.localScale;
        state.Rotation = this.gameObject.transform.rotation;

        state.Alpha = GetAlpha();
        state.RenderPriority = GetRenderPriority();

        // Captures the pending start offset flag so that SetStateInternal can re-arm it.
        state.RequestStartOffset = _hasStartOffset;

    }

    /// <summary>
    /// Empty hooks for subclasses. SetOffset, SetColor2D and SetTransformAnchor receive values
    /// after they are stored in the dictionary.
    /// </summary>
    protected virtual void SetOffset(Transform trans)
    {
    }
    protected virtual void SetColor2D(Color color2D)
    {
    }

    protected virtual void SetTransformAnchor(int anchor)
    {
    }

    public void SetParent(string parent)
    {
        Parent = parent;
    }

    /// <summary>
    /// * Override this function so that it won't add the uigeometry to the layer
    /// </summary>
    protected virtual void SetZPosition(int zPosition)
    {
    }

    /// <summary>
    /// Called with the rect computed for this element. The start offset is written as a new vector,
    /// so the local position's z becomes 0 whenever the offset is applied.
    /// </summary>
    public virtual void OnLayoutInfo(Rect layoutRect)
    {
        _LayoutRect = layoutRect;

        if (_hasStartOffset)
        {
            string tmpOffset = (string)_PropertyDictionary["offset"];
            int alignment = LayoutParams.GetAlignmentFromString(tmpOffset);
            Vector3 off = new Vector3(0, 0, 0);

            // Right takes priority over left on x, and bottom over top on y. The negative
            // branches move the element back by the rect's far edge, which is width plus x, or
            // height plus y.
            if ((alignment & LayoutObject.ALIGN_RIGHT) != 0)
            {
                // For example, on a 1920-wide screen the element moves to x 1920.
                off.x = Screen.width;
            }
            else if ((alignment & LayoutObject.ALIGN_LEFT) != 0)
            {
                // For example, a rect at x 100 with width 300 gives x -400.
                off.x = -(GetLayoutRect().width + GetLayoutRect().x);
            }
            if ((alignment & LayoutObject.ALIGN_BOTTOM) != 0)
            {
                off.y = Screen.height;
            }
            else if ((alignment & LayoutObject.ALIGN_TOP) != 0)
            {
                off.y = -(GetLayoutRect().height + GetLayoutRect().y);
            }
            transform.localPosition = off;
            // Cleared so that later layout passes leave the position alone.
            _hasStartOffset = false;
        }
    }

    public Rect GetLayoutRect()
    {
        return _LayoutRect;
    }


    public bool GetBlending()
    {
        return (bool)_PropertyDictionary["alphaBlend"];
    }

    /// <summary>
    /// PostInitSizeProperty runs once each time ow is armed, before the base paint.
    /// </summary>
    public override void Paint(LayoutEngine layout)
    {
        if (ow)
        {
            ow = false;
            PostInitSizeProperty();
        }

        base.Paint(layout);
    }


    /// <summary>
    /// Parse given strValue, which may be in percentage format.
    /// Returns the parsed value, if the parsed value is in percentage,
    /// the value will be the percentage of current screen width
    /// </summary>
    protected string ParseScreenWidthPercentageValue(string strValue)
    {
        // Converts against the layer texture width, not Screen.width.
        int nLayer = (int)_PropertyDictionary["layer"];
        int nScreenWidth = (int)ScreenCompositor.GetInstance().GetLayerTextureSize(nLayer).x;
        return GetScreenPercentageValue(strValue, nScreenWidth);
    }

    /// <summary>
    /// Parse given strValue, which may be in percentage format.
    /// Returns the parsed value, if the parsed value is in percentage,
    /// the value will be the percentage of current screen height
    /// </summary>
    protected string ParseScreenHeightPercentageValue(string strValue)
    {
        int nLayer = (int)_PropertyDictionary["layer"];
        int nScreenHeight = (int)ScreenCompositor.GetInstance().GetLayerTextureSize(nLayer).y;
        return GetScreenPercentageValue(strValue, nScreenHeight);
    }

    /// <summary>
    /// Only a trailing 's' marks a percentage here. Values ending in '%', plain numbers and empty
    /// strings come back unchanged. For example, "33s" with 1280 gives 422.4+0.5 = 422.9, which
    /// becomes "422".
    /// </summary>
    private string GetScreenPercentageValue(string strValue, int nScreenValue)
    {
        if (strValue.Length > 0 && strValue[strValue.Length - 1] == 's')
        {
            string strNum = strValue.Substring(0, strValue.Length - 1);
            float fValue;
            
            if (!float.TryParse(strNum, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
            {
                // An empty result signals a bad number. InitializeSize throws on it, while margins
                // store it as is.
                return string.Empty;
            }
            // Adding 0.5 and casting rounds positive values half up. The cast truncates toward
            // zero, so "-10s" with 1280 gives -127.5, which becomes -127.
            strValue = ((int)(nScreenValue * fValue / 100.0f + 0.5f)).ToString();
        }
        return strValue;
    }

    private string CreateScreenPercentageValue(string strValue, int screenValue)
    {
        return strValue;
    }


    public override void RemoveComponent(string componentName)
    {
        base.RemoveComponent(componentName);
    }

    #endregion

    public virtual void SetFlipMode(bool flip)
    {
    }
    
    public virtual void SetLayer(int layer)
    {
    }

    /// <summary>
    /// Sets the local position directly, without touching LayoutParams or the dictionary.
    /// </summary>
    public virtual void SetGroupPosition(Vector3 groupPosition)
    {
        transform.localPosition = groupPosition;
    }


    protected void SetLayoutRect()
    {
    }

    /// <summary>
    /// Rebuilds the whole LayoutParams. SetAlignment, SetPosition, SetPositioning and SetMargin do
    /// the same.
    /// </summary>
    protected void SetSize()
    {
        // Build the layoutparams
        CreateLayout();
    }

    protected void SetAlignment()
    {
        // Build the layoutparams
        CreateLayout();
    }

    /// <summary>
    /// A non-empty offset arms the one-shot start offset. Otherwise the element goes back to its
    /// local origin.
    /// </summary>
    protected void SetLayoutOffset()
    {
        if ((string)_PropertyDictionary["offset"] != string.Empty)
        {
            _hasStartOffset = true;
        }
        else
        {
            transform.localPosition = Vector3.zero;
            _hasStartOffset = false;
        }
    }

    protected void SetPosition()
    {
        CreateLayout();
    }

    protected void SetRealPosition()
    {
    }

    protected void SetPositioning()
    {
        CreateLayout();
    }

    /// <summary>
    /// Pushes the stored value to the hook without writing the dictionary, unlike
    /// SetRenderPriority(int).
    /// </summary>
    protected void SetRenderPriority()
    {
        int rp = (int)_PropertyDictionary["renderPriority"];
        OnSetRenderPriority(rp);
    }

    protected void SetRotation()
    {
        Vector3 rotation = (Vector3)_PropertyDictionary["rotation"];
        // Assigns absolute local euler angles, so repeated calls do not add up the way Rotate does
        // in InitializeRotation.
        gameObject.transform.localEulerAngles = rotation;
    }

    protected virtual void SetTransformAnchor()
    {
        string transformAnchor = (string)_PropertyDictionary["transformAnchor"];
        int anchor = LayoutParams.GetAlignmentFromString(transformAnchor);
        SetTransformAnchor(anchor);
    }

    protected void SetMargin()
    {
        CreateLayout();
    }

    protected void SetAlphaBlend()
    {
    }

    protected void SetLayoutParams()
    {
    }

    /// <summary>
    /// Applies the stored properties one after another. Five of these steps rebuild LayoutParams,
    /// so the layout from SetMargin, the last of them, is the one that remains.
    /// </summary>
    protected override void SetupModule()
    {
        base.SetupModule();

        SetLayoutRect();

        SetSize();

        SetAlignment();

        SetLayoutOffset();

        SetPosition();

        SetRealPosition();

        SetPositioning();

        SetRenderPriority();

        SetRotation();

        SetTransformAnchor();

        SetMargin();

        SetAlphaBlend();

        SetScaleMode();
    }

    /// <summary>
    /// Can only be called before CreateLayout is called.
    /// </summary>
    /// <param name="postfix"></param>
    public virtual void SetLayoutNamePostfix(string postfix)
    {
        // Only the name is rebuilt here; any existing LayoutParams is left as it is.
        _postfix = postfix;
        LayoutName = _ReferingScene.Name + "_" + name + _postfix;
    }

    /// <summary>
    /// Returns null when no XML node is held. Otherwise it appends one child per stored property,
    /// then passes the node to base.GenerateXmlNode and keeps what that returns.
    /// </summary>
    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        if (_ModuleXmlNode == null)
        {
            return null;
        }
        if (_PropertyDictionary.ContainsKey("size"))
        {
            _ModuleXmlNode.AppendChild(CreateSizeNode(document));
        }
        if (_PropertyDictionary.ContainsKey("position"))
        {
            _ModuleXmlNode.AppendChild(CreatePositionNode(document));
        }
        if (_PropertyDictionary.ContainsKey("positioning"))
        {
            _ModuleXmlNode.AppendChild(CreatePositioningNode(document));
        }
        if (_PropertyDictionary.ContainsKey("alignment"))
        {
            string alignment = (string)_PropertyDictionary["alignment"];
            if (!string.IsNullOrEmpty(alignment))
            {
                _ModuleXmlNode.AppendChild(CreateAlignmentNode(document));
            }
        }
        if (_PropertyDictionary.ContainsKey("color"))
        {
            _ModuleXmlNode.AppendChild(CreateColorNode(document));
            // Alpha gets its own node because CreateColorNode writes only r, g and b.
            _ModuleXmlNode.AppendChild(CreateAlphaNode(document));
        }
        if (_PropertyDictionary.ContainsKey("renderPriority"))
        {
            _ModuleXmlNode.AppendChild(CreateRenderPriorityNode(document));
        }
        if (_PropertyDictionary.ContainsKey("offset"))
        {
            string offset = (string)_PropertyDictionary["offset"];
            if (!string.IsNullOrEmpty(offset))
            {
                _ModuleXmlNode.AppendChild(CreateOffsetNode(document));
            }
        }
        if (_PropertyDictionary.ContainsKey("offsetPosition"))
        {
            // Null after Init(IScene), so this node is written only after the XML path has stored
            // the transform.
            Transform offsetPosition = (Transform)_PropertyDictionary["offsetPosition"];
            if(offsetPosition != null)
            {
                _ModuleXmlNode.AppendChild(CreateOffsetPositionNode(document));
            }
        }
        if (_PropertyDictionary.ContainsKey("transformAnchor"))
        {
            if (_PropertyDictionary["transformAnchor"] != null)
            {
                _ModuleXmlNode.AppendChild(CreateTransformAnchorNode(document));
            }
        }

        _ModuleXmlNode = base.GenerateXmlNode(document);

        return _ModuleXmlNode;
    }

    private XmlNode CreateSizeNode(XmlDocument document)
    {
        string[] size = (string[])_PropertyDictionary["size"];
        XmlNode nodeX = document.CreateElement("x");
        // Writes the converted strings: an 's' size comes back in pixels, while a '%' size keeps
        // its suffix.
        nodeX.InnerText = size[0];
        XmlNode nodeY = document.CreateElement("y");
        nodeY.InnerText = size[1];
        XmlNode retval = document.CreateElement("size");
        retval.AppendChild(nodeX);
        retval.AppendChild(nodeY);
        return retval;
    }

    private XmlNode CreateOffsetNode(XmlDocument document)
    {
        string offset = (string)_PropertyDictionary["offset"];
        XmlNode retval = document.CreateElement("offset");
        retval.InnerText = offset;
        return retval;
    }

    private XmlNode CreateOffsetPositionNode(XmlDocument document)
    {
        Transform offsetPosition = (Transform)_PropertyDictionary["offsetPosition"];
        XmlNode nodeX = document.CreateElement("x");
        // Written with the current culture's float formatting.
        nodeX.InnerText = offsetPosition.localPosition.x.ToString();
        XmlNode nodeY = document.CreateElement("y");
        nodeY.InnerText = offsetPosition.localPosition.y.ToString();
        XmlNode retval = document.CreateElement("offsetPosition");
        retval.AppendChild(nodeX);
        retval.AppendChild(nodeY);
        return retval;
    }

    private XmlNode CreateAlphaNode(XmlDocument document)
    {
        float fAlpha = ((Color)_PropertyDictionary["color"]).a;
        XmlNode retval = document.CreateElement("alpha");
        // "N2" gives two decimals, for example 0.5 becomes "0.50", using the current culture.
        retval.InnerText = fAlpha.ToString("N2");
        return retval;
    }

    private XmlNode CreatePositionNode(XmlDocument document)
    {
        string[] position = (string[])_PropertyDictionary["position"];
        XmlNode nodeX = document.CreateElement("x");
        nodeX.InnerText = position[0];
        XmlNode nodeY = document.CreateElement("y");
        nodeY.InnerText = position[1];
        XmlNode nodeZ = document.CreateElement("z");
        // z is empty when the XML gave none, and is then written as an empty element.
        nodeZ.InnerText = position[2];
        XmlNode retval = document.CreateElement("position");
        retval.AppendChild(nodeX);
        retval.AppendChild(nodeY);
        retval.AppendChild(nodeZ);
        return retval;
    }

    private XmlNode CreatePositioningNode(XmlDocument document)
    {
        string positioning = (string)_PropertyDictionary["positioning"];
        XmlNode retval = document.CreateElement("positioning");
        retval.InnerText = positioning;
        return retval;
    }

    private XmlNode CreateAlignmentNode(XmlDocument document)
    {
        string alignment = (string)_PropertyDictionary["alignment"];
        XmlNode retval = document.CreateElement("alignment");
        retval.InnerText = alignment;
        return retval;
    }

    private XmlNode CreateColorNode(XmlDocument document)
    {
        var fColor = (Color)_PropertyDictionary["color"];
        // Channels joined by semicolons, for example white becomes "1;1;1".
        var color = fColor.r.ToString() + ";" + fColor.g.ToString() + ";" + fColor.b.ToString();
        XmlNode retval = document.CreateElement("color");
        retval.InnerText = color;
        return retval;
    }

    private XmlNode CreateRenderPriorityNode(XmlDocument document)
    {
        int renderpriority = (int)_PropertyDictionary["renderPriority"];
        XmlNode retval = document.CreateElement("renderPriority");
        retval.InnerText = renderpriority.ToString();
        return retval;
    }

    private XmlNode CreateRotationNode(XmlDocument document)
    {
        XmlNode retval = document.CreateElement("Rotation");
        retval.InnerText = string.Empty;
        return retval;
    }

    private XmlNode CreateTransformAnchorNode(XmlDocument document)
    {
        string transformAnchor = (string)_PropertyDictionary["transformAnchor"];
        XmlNode retval = document.CreateElement("transformAnchor");
        retval.InnerText = transformAnchor;
        return retval;
    }

    private XmlNode CreateAlphaBlendNode(XmlDocument document)
    {
        bool alphaBlend = (bool)_PropertyDictionary["alphaBlend"];
        XmlNode retval = document.CreateElement("alphaBlend");
        retval.InnerText = alphaBlend.ToString();
        return retval;
    }

    /// <summary>
    /// Deals with overlays that have starting an offset
    /// </summary>
    /// <param name="hasOffset"></param>
    public void SetHasStartOffset(bool hasOffset)
    {
        // Arms or cancels the one-shot offset that OnLayoutInfo applies.
        _hasStartOffset = hasOffset;
    }

    // load the offset parameter
    protected void InitializeContentOffset(XMLNode node)
    {
        // With no tag, both parts stay empty and the offset resolves to (0, 0).
        string[] offset = new string[2] { string.Empty, string.Empty };
        if (XMLPropertyManager.getInstance.hasTag(node, "contentoffset"))
        {
            offset = XMLPropertyManager.getInstance.GetVector2AsString(node, "contentoffset");
            // Check for errors
            if (offset[0] == string.Empty)
            {
                throw new ModuleException("<contentoffset> <x> not in correct format. Line: " + node.LineNumber);
            }

            if (offset[1] == string.Empty)
            {
                throw new ModuleException("<contentoffset> <y> not in correct format. Line: " + node.LineNumber);
            }
        }

        Vector2 offsetResult;
        string strValue;
        int nPixel = 0;
        // After 's' conversion, only whole numbers pass int.TryParse. A '%' value or a decimal
        // pixel value throws.
        strValue = ParseScreenWidthPercentageValue(offset[0]);
        if (strValue != string.Empty
            && !int.TryParse(strValue, out nPixel))
        {
            throw new ModuleException("<contentoffset> <x=" + strValue + "> not in correct format. Line: " + node.LineNumber);
        }
        // nPixel is still 0 when the converted text is empty.
        offsetResult.x = nPixel;

        strValue = ParseScreenHeightPercentageValue(offset[1]);
        if (strValue != string.Empty
            && !int.TryParse(strValue, out nPixel))
        {
            throw new ModuleException("<contentoffset> <y=" + strValue + "> not in correct format. Line: " + node.LineNumber);
        }
        offsetResult.y = nPixel;
        
        // Assigned by indexer so that OnScreenSizeChanged can run this step again; the
        // SetContentOffset hook then gets the pixel vector.
        _PropertyDictionary["contentoffset"] = offsetResult;
        SetContentOffset(offsetResult);
    }

    protected virtual void SetContentOffset(Vector2 contentOffset)
    {
    }

    /// <summary>
    /// The default font size comes from the config key "DefaultFontsize", or 20 when that key is
    /// absent, and is stored under the same key. An "em" value scales it, plain numbers are
    /// rounded, and an empty string stores -1.
    /// </summary>
    protected void StoreFontSizeInProperties(string strFontSize)
    {
        float fDefaultFontsize = 20.0f;
        int nPixelFontsize = -1;
        if (ConfigManager.Instance.HasProperty("DefaultFontsize"))
        {
            fDefaultFontsize = ConfigManager.Instance.GetFloat("DefaultFontsize");
        }

        if (_PropertyDictionary.ContainsKey("DefaultFontsize"))
        {
            _PropertyDictionary.Remove("DefaultFontsize");
        }
        _PropertyDictionary["DefaultFontsize"] = fDefaultFontsize;

        bool bEm = false;

        // only use font size if there is a tag and it is not empty
        if (strFontSize != string.Empty)
        {
            if (strFontSize.Length >= 2
                && strFontSize.Substring(strFontSize.Length - 2, 2) == "em")
            {
                string strPixelFontsize = strFontSize.Substring(
                    0,
                    strFontSize.Length - 2);
                float fEm;
                if (!float.TryParse(strPixelFontsize, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out fEm))
                {
                    // error
                    throw new ModuleException(
                        "Fontsize" + strFontSize + " not in correct Format. Line: " + _LineNumber);
                }
                // For example, "1.5em" with the default 20 gives 30.
                nPixelFontsize = Mathf.RoundToInt(fDefaultFontsize * fEm);
                bEm = true;
            }
            
            if (!bEm)
            {
                float fPixelFontsize = 20.0f;
                if (!float.TryParse(strFontSize, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.Float, CultureInfo.InvariantCulture, out fPixelFontsize))
                {
                    // error
                    throw new ModuleException(
                        "Fontsize" + strFontSize + " not in correct Format. Line: " + _LineNumber);
                }
                // For example, "14.4" gives 14.
                nPixelFontsize = Mathf.RoundToInt(fPixelFontsize);
            }
        }

        if (_PropertyDictionary.ContainsKey("fontsize"))
        {
            _PropertyDictionary.Remove("fontsize");
        }
        
        // -1 means no font size was given.
        _PropertyDictionary["fontsize"] = nPixelFontsize;
    }

    protected void StoreFontInProperties(string fontName)
    {
        Font tFont = null;
        // only use font  if there is a tag and it is not empty
        if (fontName != string.Empty)
        {
            // Loaded under the "Fonts/" path but read back by the bare font name.
            PreloadManager.Instance.LoadData("Fonts/" + fontName, "MediaFont", this, false);
            tFont = (Font)PreloadManager.Instance.GetData(fontName);
        }

        if (_PropertyDictionary.ContainsKey("font"))
        {
            _PropertyDictionary.Remove("font");
        }
        // A null font is stored when no name is given.
        _PropertyDictionary.Add("font", tFont);
    }

    private void InitializeStyle(XMLNode node)
    {
        string style = string.Empty;
        if (XMLPropertyManager.getInstance.hasTag(node, "style"))
        {
            style = XMLPropertyManager.getInstance.GetString(node, "style");
        }
        // Stored, then passed to the SetStyle hook. ChangeStyle later calls the hook without
        // updating this key.
        _PropertyDictionary.Add("style", style);
        SetStyle(style);
    }

    public void ChangeStyle(string style)
    {
        SetStyle(style);
    }

    protected virtual void SetStyle(string style)
    {
    }

    /// <summary>
    /// Method to initialize scaling mode for texture to be displayed on this module.
    /// </summary>
    private void InitializeScaleMode(XMLNode node)
    {
        // Defaults to StretchToFill when the tag is absent.
        ScaleMode scaling = ScaleMode.StretchToFill;
        if (XMLPropertyManager.getInstance.hasTag(node, "scaleMode"))
        {
            scaling = XMLPropertyManager.getInstance.GetUIScaleMode(node, "scaleMode");            
        }
        SetScaleMode(scaling);
        
    }

    /// <summary>
    /// Stores the mode, then calls the parameterless hook, which SetupModule also calls.
    /// </summary>
    public virtual void SetScaleMode(ScaleMode scaling)
    {
        _PropertyDictionary["scaleMode"] = scaling;
        SetScaleMode();
    }

    protected virtual void SetScaleMode()
    {
    }

    #region Updating Layout X, Y, Widht, Height

    /// <summary>
    /// These update methods change only the live LayoutParams; the dictionary keeps its values. Any
    /// later CreateLayout, such as one from OnScreenSizeChanged or SetupModule, replaces the
    /// change.
    /// </summary>
    public void UpdateX(int x, bool isPercentage)
    {
        if (isPercentage)
        {
            LayoutParams.SetRelativeXPosPercentage(true);
        }
        else
        {
            LayoutParams.SetRelativeXPosPercentage(false);
        }

        LayoutParams.SetRelativeX(x);
    }

    public void UpdateY(int y, bool isPercentage)
    {
        if (isPercentage)
        {
            LayoutParams.SetRelativeYPosPercentage(true);
        }
        else
        {
            LayoutParams.SetRelativeYPosPercentage(false);
        }

        LayoutParams.SetRelativeY(y);
    }

    public void UpdateWidth(float w, bool isPercentage)
    {
        if (isPercentage)
        {
            LayoutParams.SetWidthPercentage(true);
        }
        else
        {
            LayoutParams.SetWidthPercentage(false);
        }

        LayoutParams.SetWidth(w);
    }

    public float GetCurrentWidth()
    {
        return LayoutParams.GetWidth();
    }

    public float GetCurrentHeight()
    {
        return LayoutParams.GetHeight();
    }

    public void UpdateHeight(float h, bool isPercentage)
    {
        if (isPercentage)
        {
            LayoutParams.SetHeightPercentage(true);
        }
        else
        {
            LayoutParams.SetHeightPercentage(false);
        }

        LayoutParams.SetHeight(h);
    }

    public Vector2 GetCurrentPosition()
    {
        return new Vector2(LayoutParams.GetRelativeX(), LayoutParams.GetRelativeY());
    }

    public Vector2 GetCurrentSize()
    {
        return new Vector2(LayoutParams.GetWidth(), LayoutParams.GetHeight());
    }

    /// <summary>
    /// Also reports whether each coordinate is a percentage, as LayoutParams currently holds it.
    /// </summary>
    public Vector2 GetCurrentPosition(out bool isPercentageX, out bool isPercentageY)
    {
        isPercentageX = LayoutParams.IsRelativeXPosPercentage();
        isPercentageY = LayoutParams.IsRelativeYPosPercentage();

        return new Vector2(LayoutParams.GetRelativeX(), LayoutParams.GetRelativeY());
    }

    /// <summary>
    /// Also reports whether width and height are percentages.
    /// </summary>
    public Vector2 GetCurrentSize(out bool isPercentageWidth, out bool isPercentageHeight)
    {
        isPercentageWidth = LayoutParams.IsWidthPercentage();
        isPercentageHeight = LayoutParams.IsHeightPercentage();

        return new Vector2(LayoutParams.GetWidth(), LayoutParams.GetHeight());
    }

    #endregion

    public virtual void SetLastBoxElement(bool last)
    {
    }

    public virtual void SetTableParent(Module2DTable tableParent)
    {
        _tableParent = tableParent;
    }

    /// <summary>
    /// Stores the index and, when render params exist, forwards it. With this class's
    /// GetRenderparams, that returns early.
    /// </summary>
    public virtual void SetTableIndex(int index)
    {
        _tableIndex = index;

        RenderParams parms = GetRenderparams<RenderParams>();
        if (parms == null)
        {
            return;
        }

        parms.SetTableIndex(index);
    }

    /// <summary>
    /// "0" is returned only when the key is missing. A margin that was absent in the XML comes back
    /// as an empty string.
    /// </summary>
    public string GetMarginTop()
    {
        string marginTop = "0";
        if (_PropertyDictionary.ContainsKey("marginTop"))
        {
            marginTop = (string)_PropertyDictionary["marginTop"];
        }
        return marginTop;
    }

    public string GetMarginBottom()
    {
        string marginBottom = "0";
        if (_PropertyDictionary.ContainsKey("marginBottom"))
        {
            marginBottom = (string)_PropertyDictionary["marginBottom"];
        }

        return marginBottom;
    }

    /// <summary>
    /// Returns null for every T in this class; callers here check for null before use.
    /// </summary>
    public virtual T GetRenderparams<T>() where T : RenderParams
    {
        return null;
    }

    /// <summary>
    /// Re-reads only the values that depend on the layer size, using initializers that assign by
    /// indexer. It then rebuilds the layout and re-arms PostInitSizeProperty for the next Paint.
    /// </summary>
    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();

        XMLNode node = _node;
        InitializeSize(node);
        // When the node gives a z, this step calls SetZPosition again.
        InitializePosition(node);

        InitializeMargins(node);

        InitializeContentOffset(node);

        CreateLayout();
        ow = true;
    }

}
