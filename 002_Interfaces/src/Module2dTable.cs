/*
 * Shows a scrollable table whose rows are all drawn by one set of template child modules,
 * repainted once per data row with that row's values. Init creates the scrollbox and focus render
 * params. InitByRepository then reads the configuration, moves the templates under this object and
 * creates the row data source by reflection from a type name. OnSceneLoaded collects the templates
 * and measures one row. Paint builds the dataset bindings on its first call, then each frame
 * updates scrolling, fills and paints the templates per row and places a focus rectangle.
 * ProcessInput and ClickHandler move the focused row and record the selected row.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;

/// <summary>
/// Row values come from _dataInterface, and _datasets maps data variable names onto the template
/// modules that display them.
/// </summary>
public class Module2DTable : Module2DInteraction, IValueComponentToModule, IUIFlowable
{
    /// <summary>
    /// Layout params of the focus rectangle, copied from the table's own params on the first paint
    /// with zero margins and relative positioning.
    /// </summary>
    private LayoutParams            _paramsFocus = null;
    
    /// <summary>
    /// Size of one row, taken from the first template module; Paint converts it to pixels while it
    /// draws the focused row.
    /// </summary>
    private Vector2                 _rowSize = Vector2.zero;
    /// <summary>
    /// Margins read from the first template module and added to every row's height, both for
    /// content height and for the focus position.
    /// </summary>
    private float                   _marginTop = 0.0f;
    private float                   _marginBottom = 0.0f;
    private Module2D                _referenceModule = null;

    private RenderParamsScrollbox   _renderParamsScrollbox = null;
    private RenderParamsFocusTexture _renderParamsFocusTexture = null;

    private ValueComponent          _valueComponent = null;

    /// <summary>
    /// Binds one data variable and a display type to a child module; for "image" sets TextureBackup
    /// holds the module's own texture, so rows without an image fall back to it.
    /// </summary>
    private class Dataset
    {
        public string           Type = null;
        public string           VarName = null;
        public Module2D         Module = null;
        public Texture          TextureBackup = null;

        public Dataset(string type, string varName, Module2D module)
        {
            Type = type;
            VarName = varName;
            Module = module;
        }

        /// <summary>
        /// Copies type, variable name and module, but not TextureBackup.
        /// </summary>
        public Dataset(Dataset oldSet)
        {
            Type = oldSet.Type;
            VarName = oldSet.VarName;
            Module = oldSet.Module;
        }
    }
    
    private ITableDataInterface             _dataInterface = null;
  
    /// <summary>
    /// Layout parent of the focus element: empty while the table is active and the focus is placed
    /// in pixels, and the table's layout name while inactive so the focus covers the table.
    /// </summary>
    private string                          _focusParent = string.Empty;

    private List<Dataset>                   _datasets = null;
    
    /// <summary>
    /// Row holding keyboard focus; ProcessInput moves it and SetScrollPosition keeps it in view.
    /// </summary>
    private int                             _focusedIndex = 0;
    /// <summary>
    /// Row last picked by ClickHandler or UpdateValue, -1 for none; it drives the "hideonselection"
    /// and "visibleonselection" datasets.
    /// </summary>
    private int                             _selectedIndex = -1;
    private float                           _scrollbarWidth = 0f;
    private float                           _scrollbarOffset = 0f;
    private string                          _scrollbarStyleHorizontal = null;
    private string                          _scrollbarStyleVertical = null;
    /// <summary>
    /// x is parsed from the repository; y is recomputed on every paint as the total content height.
    /// </summary>
    private Vector2                         _scrollViewSize = Vector2.zero;
    /// <summary>
    /// Table size captured on first paint and after screen size changes; the scrollbar width is
    /// always subtracted from this base, so repeated paints do not shrink the width again and
    /// again.
    /// </summary>
    private Vector2                         _initSize = Vector2.zero;

    private XMLNodeList                     _dataNodes = null;
    private List<Module2D>                  _modules2D = new List<Module2D>();
    private string                          _layoutstyle = string.Empty;
    private List<GameObject>                _modules = new List<GameObject>();
    private string                          _tableCallback = null;
    private bool                            _bFirstPaint = true;
    /// <summary>
    /// Row passed to the last ClickHandler call; GetDataAtRow reads this row when no index is
    /// given.
    /// </summary>
    private int                             _activeRow = -1;
    /// <summary>
    /// Scroll state shared with GUIScrollHelper: scroll position, velocity, content area, click
    /// area and offsets.
    /// </summary>
    private GUIScrollHelper.ScrollInfo      _swipeInfo;
    private IModule2dTableRepository        _tableRepo = null;
    
    // no initialization until first paint of module, because xml-reader needs separate tags
    public override void InitByRepository(IModuleRepository repo)
    {
        base.InitByRepository(repo);
        
        _tableRepo = repo as IModule2dTableRepository;

        if(_tableRepo == null)
        {
            return;
        }

        // Invariant culture makes "1.5" parse the same under any locale; a bad value stops loading
        // with the node's line in the message.
        if(!float.TryParse(ParseScreenWidthPercentageValue(_tableRepo.ScrollbarOffset), NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out _scrollbarOffset))
        {
            throw new ModuleException("scrollbarOffset " + ParseScreenWidthPercentageValue(_tableRepo.ScrollbarOffset) + " not in correct format. Line " + _tableRepo.NodeLine);
        }

        float x;
        if(!float.TryParse(ParseScreenWidthPercentageValue(_tableRepo.ScrollViewHeight), NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out x))
        {
            throw new ModuleException("viewSize-X " + ParseScreenWidthPercentageValue(_tableRepo.ScrollViewHeight) + " not in correct format. Line " + _tableRepo.NodeLine);
        }

        _scrollViewSize.x = x;

        _scrollbarStyleVertical = _tableRepo.ScrollbarStyleVertical;

        // _renderParamsScrollbox and _renderParamsFocusTexture are created in Init, so these calls
        // need Init to have run first.
        _renderParamsScrollbox.SetScrollBarOffset(_scrollbarOffset);
        _renderParamsScrollbox.SetScrollBarStyleVertical(_scrollbarStyleVertical);
        _renderParamsScrollbox.SetRenderPriority(this.GetRenderPriority());

        _renderParamsFocusTexture.Position = new Vector2(0.0f,0.0f);
        _renderParamsFocusTexture.SetStyle(_tableRepo.FocusStyle);
        
        // Margins of the first template apply to all rows, so the list must hold at least one
        // module; a margin that fails to parse stays 0, because TryParse writes 0 on failure.
        _modules = _tableRepo.TableModules;
        string marginTop = _modules[0].GetComponent<Module2D>().GetMarginTop();
        string marginBot = _modules[0].GetComponent<Module2D>().GetMarginBottom();
        float.TryParse(marginTop, NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out _marginTop);
        float.TryParse(marginBot, NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out _marginBottom);

        // Each template is moved under the table and given its list position as a name postfix;
        // Paint later overwrites the postfix with the row index.
        int counter = 0;
        foreach (var box in _modules)
        {
            box.transform.parent = this.gameObject.transform;
            Module2D module2D = box.GetComponent<Module2D>();
            if (module2D != null)
            {
              module2D.SetLayoutNamePostfix(counter.ToString());
            }
            counter++;
        }

        _tableCallback = _tableRepo.TableCallback;
        // If the callback type name cannot be resolved, no data interface exists, and the table
        // paints zero rows.
        Type type = Type.GetType(_tableCallback);

        if(type != null)
        {
            _dataInterface = Activator.CreateInstance(type) as ITableDataInterface;
            _dataInterface.Initialize(this);
        }

        // The raw dataset nodes are kept here and turned into Dataset entries by InitDatasets on
        // the first paint.
        _dataNodes = _tableRepo.Datasets;
        _datasets = new List<Dataset>();

        if(_tableRepo.LayoutStyle != string.Empty)
        {
            _layoutstyle = _tableRepo.LayoutStyle;
        }
        _layoutstyle = "vbox";

        _swipeInfo = new GUIScrollHelper.ScrollInfo(Vector2.zero, false);

        // The layout engine reports "position" and "scrollbar_width" back through
        // SetLayoutedValue, which stores them in _swipeInfo.
        _renderParamsScrollbox.SetLayoutedPositionHandler(SetLayoutedValue);
    }
    
    public override void Init(XMLNode node)
    {
        // InitByRepository and SetOffset use these objects, so they are created here before the
        // base initialisation.
        _renderParamsScrollbox = new RenderParamsScrollbox();
        _renderParamsFocusTexture = new RenderParamsFocusTexture();

        base.Init(node);

        // Scrollbar positions changed in the scroll view come back through SetScrollBarPositions.
        _renderParamsScrollbox.SetScrollViewHandler(SetScrollBarPositions);
    }

    public override void OnSceneLoaded()
    {   
        // Templates are parented to the table's layout element, so every painted row nests inside
        // it; _modules2D keeps the order of _modules, which the memento methods rely on.
        foreach(var module in _modules.Select(x => x.GetComponent<Module2D>()))
        {
            if(_layoutstyle != string.Empty)
            {
                module.SetParent(LayoutName);
            }

            _modules2D.Add(module);
        }

        // First() throws if there are no templates; this module defines the row size.
        _referenceModule = _modules2D.First();
        _rowSize = _referenceModule.GetCurrentSize();
        // Pushes the table's priority to the children, offset by each child's own priority.
        OnSetRenderPriority(this.GetRenderPriority());
    }
 
    public override void Paint(LayoutEngine layout)
    {
        if(_bFirstPaint)
        {
            // One-time setup: dataset binding needs the child modules in place, and the focus
            // params and base size are copied from the table's layout params.
            InitDatasets();
            _bFirstPaint = false;

            _modules2D.ForEach(x => 
            {
                x.SetTableParent(this);
            });

            _paramsFocus = new LayoutParams(this.LayoutParams);
            _paramsFocus.SetMarginTop("0");
            _paramsFocus.SetMarginBottom("0");
            _paramsFocus.SetMarginLeft("0");
            _paramsFocus.SetMarginRight("0");
            _paramsFocus.SetPositioning("relative");

            _initSize = new Vector2(LayoutParams.GetWidth(), LayoutParams.GetHeight());
        }

        // adjust width of modules and focus
        float width = StyleLibrary.Instance.GetGUIStyle(_scrollbarStyleVertical).fixedWidth;
        // When content is taller than the view (using the height from the previous paint), the
        // scrollbar width is taken off the table width, e.g. a 80% wide table 400px wide with a
        // 16px scrollbar: 100*16/400 = 4, so the width becomes 76%.
        float scrollBarWidthPercentage = 0f;
        if(SizeReal.y < _scrollViewSize.y)
        {
            if(LayoutParams.IsWidthPercentage())
            {
                // calculate value in percentage
                scrollBarWidthPercentage = 100 * (StyleLibrary.Instance.GetGUIStyle(_scrollbarStyleVertical).fixedWidth / SizeReal.x);
                LayoutParams.SetWidth(_initSize.x - scrollBarWidthPercentage);
            }
            else
            {
                LayoutParams.SetWidth(_initSize.x - width);
            }
        }
        else
        {
            LayoutParams.SetWidth(_initSize.x);
        }

        // The width adjustment above runs even when the table is inactive in the hierarchy or
        // lacks rights; the steps below do not.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        if(!HasRight())
        {
            return;
        }

        // The scroller is only updated while enabled, but the current position is handed to the
        // scrollbox every frame.
        _swipeInfo.vClickSize = this.SizeReal;
        if(_enabled)
        {
            GUIScrollHelper.Instance.UpdateScroller(ref _swipeInfo);
        }
        
        _renderParamsScrollbox.SetScrollBarPositions(_swipeInfo.vScrollPosition);

        // Dirty data is refreshed before the row count is read, so the count and the row contents
        // come from the same state.
        if(_dataInterface != null)
        {
            if(_dataInterface.IsDirty())
            {
                _dataInterface.UpdateData();
            }
        }
        
        base.Paint(layout);

        int numElements = 0;       
        if(_dataInterface != null)
        {
            numElements = _dataInterface.GetCount();
        }

        // With zero rows the scroll view is closed.
        _renderParamsScrollbox.SetCloseScrollView(false);

        if(numElements == 0)
        {
            _renderParamsScrollbox.SetCloseScrollView(true);
        }

        if(_layoutstyle != string.Empty)
        {
            layout.AddLayoutElement(Parent, LayoutName, _layoutstyle, this.LayoutParams, (RenderParams)_renderParamsScrollbox, OnLayoutInfo);
        }
        // Only templates visible for painting take part this frame, and the last of them is the
        // one that gets the last-box flag.
        List<GameObject> modules = _modules.Where(x => x.GetComponent<Module>().IsPaintVisible() == true).ToList();
                      
        // Content height is rows times (row height plus both margins), e.g. 10 rows of 40 with
        // margins 5 and 5: 400+50+50 = 500.
        _scrollViewSize.y = numElements * _rowSize.y + numElements * _marginTop + numElements * _marginBottom;
        _renderParamsScrollbox.SetScrollViewHeight(_scrollViewSize.y);
        _swipeInfo.vAreaSize = _scrollViewSize;

        int targetIndex = numElements - 1;
        int moduleTargetIndex = modules.Count - 1;

        // For each row, every dataset first writes row i's value into its module; then the same
        // templates are painted again with postfix i and table index i, so one set of modules
        // produces the layout elements of every row.
        for(int i = 0; i < numElements; i++)
        {
            foreach(var set in _datasets)
            {
                SetDataContent(set, i);
            }

            for(int j = 0; j < modules.Count; j++)
            {   
                Module2D modul2D = modules[j].GetComponent<Module2D>();
                if(modul2D == null)
                    continue;

                modul2D.SetLayoutNamePostfix(i.ToString());
                modul2D.SetTableIndex(i);
                // Only the last visible template of the last row is marked as the last box
                // element.
                if(i == targetIndex && j == moduleTargetIndex)
                {
                    modul2D.SetLastBoxElement(true);
                }
                else
                {
                    modul2D.SetLastBoxElement(false);
                }
                modul2D.Paint(layout);

                // Runs for each visible module of the focused row while the table is active,
                // placing the focus in pixels inside the scroll content.
                if(IsActive() && i == _focusedIndex)
                {
                    bool percentWidth, percentHeight;
                    Vector2 rowSize = _referenceModule.GetCurrentSize(out percentWidth, out percentHeight);
                    // Percentage sizes become pixels, e.g. width 100% of 400 gives 400; if the
                    // content overflows, the scrollbar width plus 1 is removed, 400-17 = 383 for a
                    // 16px bar.
                    _rowSize.x = percentWidth ? rowSize.x / 100 * SizeReal.x : rowSize.x;
                    _rowSize.y = percentHeight ? rowSize.y / 100 * SizeReal.y : rowSize.y;                 

                    if(SizeReal.y < _scrollViewSize.y)
                    {
                        _rowSize.x -= width + 1f;
                    }
                    // Focus y is index times (row + margins), e.g. row 3 with height 40 and
                    // margins 5 and 5 gives 150; the focus height itself leaves out the margins.
                    Vector2 focusSize = new Vector2(_rowSize.x, _rowSize.y + _marginTop + _marginBottom);
                    Vector2 focusPos = new Vector2(0.0f, _focusedIndex * focusSize.y);
                    _renderParamsFocusTexture.Position = focusPos;
                    _renderParamsFocusTexture.Size = _rowSize;

                    // set render prio of focus rect after last dataset element
                    int focusRenderPrio = 0;
                    Module2D lastModule2D = modules[moduleTargetIndex].GetComponent<Module2D>();
                    lastModule2D = (lastModule2D is Module2DGroup) ? (lastModule2D as Module2DGroup).GetLastBoxElement() : lastModule2D;
                    if(lastModule2D != null)
                    {
                        focusRenderPrio = GetRenderPriority() + lastModule2D.GetRenderPriority() - 1;
                    }
                    _renderParamsFocusTexture.SetRenderPriority(focusRenderPrio);

                    // draw focus outside of element individually
                    _paramsFocus.SetRelativeXPosPercentage(false);
                    _paramsFocus.SetRelativeYPosPercentage(false);
                    _paramsFocus.SetWidthPercentage(false);
                    _paramsFocus.SetHeightPercentage(false);
                    _focusParent = string.Empty;
                }
            }
        }

        // While inactive the focus uses percentage size and position (100% by 100% at 0,0),
        // parented to the table, with a priority one above the last element instead of one below.
        if(!IsActive())
        {
            _renderParamsFocusTexture.Size = new Vector2(100.0f, 100.0f);
            _renderParamsFocusTexture.Position = Vector2.zero;

            // draw focus outside of element individually
            _paramsFocus.SetRelativeXPosPercentage(true);
            _paramsFocus.SetRelativeYPosPercentage(true);
            _paramsFocus.SetWidthPercentage(true);
            _paramsFocus.SetHeightPercentage(true);
            _focusParent = LayoutName;

            // set render prio of focus rect after last dataset element
            int focusRenderPrio = 0;
            Module2D lastModule2D = modules[moduleTargetIndex].GetComponent<Module2D>();
            lastModule2D = (lastModule2D is Module2DGroup) ? (lastModule2D as Module2DGroup).GetLastBoxElement() : lastModule2D;
            if(lastModule2D != null)
            {
                focusRenderPrio = this.GetRenderPriority() + lastModule2D.GetRenderPriority() + 1;
            }
            _renderParamsFocusTexture.SetRenderPriority(focusRenderPrio);
        }
                   
        if(_layoutstyle != null)
        {
            // The focus element is added as "<LayoutName>_focused" with the position and size
            // chosen above.
            _paramsFocus.SetRelativeX(_renderParamsFocusTexture.Position.x.ToString());
            _paramsFocus.SetRelativeY(_renderParamsFocusTexture.Position.y.ToString());
            _paramsFocus.SetWidth(_renderParamsFocusTexture.Size.x);
            _paramsFocus.SetHeight(_renderParamsFocusTexture.Size.y);

            layout.AddLayoutElement(_focusParent, LayoutName + "_focused", _layoutstyle, _paramsFocus, _renderParamsFocusTexture, null);
        }

        // The value component is updated on every paint.
        if(_valueComponent != null)
        {
            _valueComponent.SetDataBaseValue();
        }
    }

    /// <summary>
    /// Each dataset node gives "type", "modulename" and "varname"; the module is the first
    /// descendant transform with that name (the table's own transform included), and nodes with no
    /// such transform or no Module2D on it are skipped.
    /// </summary>
    private void InitDatasets()
    {
        XMLPropertyManager pm = XMLPropertyManager.getInstance;
        Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
        if (_dataNodes != null)
            foreach(XMLNode node in _dataNodes)
            {
                XMLPropertyAttributes attr = pm.GetAttributes(node);
                string type = attr.GetString("type");
                string moduleName = attr.GetString("modulename");
                string varName = attr.GetString("varname");

                Transform t = null;

                t = children.FirstOrDefault(x => x.name.Equals(moduleName));

                if(t == null)
                {
                    continue;
                }

                Module2D m2D = t.GetComponent<Module2D>();

                if(m2D != null)
                {
                    Dataset set = new Dataset(type, varName, m2D);
                    _datasets.Add(set);

                    if(type == "image")
                    {
                        Texture texture = m2D.GetTexture();
                        set.TextureBackup = texture;
                    }
                }

            }
    }

    /// <summary>
    /// Does nothing without a data interface; types not listed are ignored.
    /// </summary>
    private void SetDataContent(Dataset dataInfo, int index)
    {
        if(_dataInterface == null)
        {
            return;
        }

        switch(dataInfo.Type)
        {
            case "text":
                string text = _dataInterface.GetText(dataInfo.VarName, index);
                dataInfo.Module.SetText(text);
                break;
            case "progress":
                // The integer is read as a percentage, e.g. 75 becomes 0.75; the cast throws if
                // the bound module is not a Module2DProgressbar.
                float progress = _dataInterface.GetInt(dataInfo.VarName, index) / 100.0f;
                Module2DProgressbar progressbar = (Module2DProgressbar)dataInfo.Module;
                progressbar.SetProgress(progress);
                break;
            case "image":
                Texture2D tex = _dataInterface.GetImage(dataInfo.VarName, index);
                if(tex != null)
                {
                    dataInfo.Module.SetTexture(tex, 0);
                }
                else
                {
                    dataInfo.Module.SetTexture(dataInfo.TextureBackup, 0);
                }
                break;
            case "hideonselection":
                // The two selection types are opposites: only the selected row hides or shows the
                // module.
                if(index == _selectedIndex)
                {
                    dataInfo.Module.SetVisible(false);
                }
                else
                {
                    dataInfo.Module.SetVisible(true);
                }
                break;
            case "visibleonselection":
                if(index == _selectedIndex)
                {
                    dataInfo.Module.SetVisible(true);
                }
                else
                {
                    dataInfo.Module.SetVisible(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Visibility is passed on to every template module.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        foreach(var module in _modules2D)
        {
            module.SetVisible(visible);
        }
    }
    public override void SetAlpha(float alpha)
    {

    }
    /// <summary>
    /// Each child gets the given priority plus its own render priority.
    /// </summary>
    public override void OnSetRenderPriority(int nRenderPriority)
    {
        foreach(Module2D module in _modules2D)
        {
            module.OnSetRenderPriority(nRenderPriority + module.GetRenderPriority());
        }
    }
    
    public override IModuleRepository CreateRepository()
    {
        return new Module2dTableRepository();
    }

    /// <summary>
    /// The offset transform is forwarded to both render params objects.
    /// </summary>
    protected override void SetOffset(Transform trans)
    {
        _renderParamsScrollbox.SetOffset(trans);
        _renderParamsFocusTexture.SetOffset(trans);
    }

    /// <summary>
    /// Positions from the scroll view are ignored while the table is disabled.
    /// </summary>
    public void SetScrollBarPositions(Vector2 positions)
    {
        if(!_enabled)
        {
            return;
        }

        _swipeInfo.vScrollPosition = positions;
    }

    protected override IMemento CreateState()
    {
        return new Module2DTableMemento();
    }

    /// <summary>
    /// Restores child positions by index, so the stored list must be at least as long as
    /// _modules2D.
    /// </summary>
    protected override void SetStateInternal(IMemento memento)
    {
        base.SetStateInternal(memento);
        Module2DTableMemento state = memento as Module2DTableMemento;
        if(state == null)
        {
            return;
        }

        for(int i = 0; i < _modules2D.Count; i++)
        {
            _modules2D[i].SetGroupPosition(state.ModulePositions[i]);
        }
    }

    /// <summary>
    /// Stores each child's localPosition in _modules2D order, which is the order SetStateInternal
    /// reads back.
    /// </summary>
    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);
        Module2DTableMemento state = memento as Module2DTableMemento;
        if(state == null)
        {
            return;
        }

        state.ModulePositions = _modules2D.Select(x => x.transform.localPosition).ToList<Vector3>();
    }

    /// <summary>
    /// Clicks are ignored while disabled or while a scroll is in progress, so releasing a swipe
    /// does not select a row; any pending scroll start and velocity are stopped.
    /// </summary>
    public override void ClickHandler(int userdata)
    {
        if (!_enabled)
        {
            return;
        }

        if(_swipeInfo.bIsScrolling)
        {
            return;
        }

        _swipeInfo.bScrollStarted = false;
        _swipeInfo.vScrollVelocity = Vector2.zero;

        // The focused row becomes selected, and userdata (the row index when called from
        // ProcessInput) becomes the active row and the value component's value.
        _selectedIndex = _focusedIndex;

        _activeRow = userdata;
        SetValueInVC(userdata);

        base.ClickHandler(0);
    }

    /// <summary>
    /// Null values are not forwarded.
    /// </summary>
    public void SetValueInVC(object value)
    {
        if(_valueComponent != null && value != null)
        {
            _valueComponent.SetValue(value);
        }
    }

    /// <summary>
    /// Values that cannot be converted leave the selection unchanged; Convert.ToInt32 turns null
    /// into 0, which selects row 0.
    /// </summary>
    public void UpdateValue(object value)
    {
        int intValue = 0;
        
        try
        {
            intValue = System.Convert.ToInt32(value);
        }
        catch(Exception)
        {
            return;
        }

        _selectedIndex = intValue;
    }

    public void SetValueComponent(ValueComponent comp)
    {
        _valueComponent = comp;
    }

    public string GetSceneName()
    {
        return _ReferingScene.Name;
    }

    /// <summary>
    /// An index of -1 reads from the last clicked row; the call needs a data interface.
    /// </summary>
    public string GetDataAtRow(string varname, int index = -1)
    { 
        if(index == -1)
        {
            index = _activeRow;
        }
        return _dataInterface.GetText(varname, index);
    }

    /// <summary>
    /// A focus past the last row is reset to row 0 and scrolled into view, e.g. 5 rows with focus
    /// 7; with zero rows the focus always resets to 0.
    /// </summary>
    public override void SetFocus()
    {
        int numElements = 0;
        if (_dataInterface != null)
        {
            numElements = _dataInterface.GetCount();
        }
        if (numElements - 1 < _focusedIndex)
        {
            _focusedIndex = 0;
            SetScrollPosition();
        }
        base.SetFocus();
        _renderParamsFocusTexture.SetFocus(true);
    }

    public override void RemoveFocus()
    {
        base.RemoveFocus();
        _renderParamsFocusTexture.SetFocus(false);
    }
    
    public void UpdateTableContent()
    {
        if(_dataInterface != null)
        {
            _dataInterface.UpdateData();
        }
    }

    /// <summary>
    /// "down" wraps from the last row to the first (5 rows: 4 to 0) and "up" wraps from 0 to the
    /// last; "ok" clicks the focused row without moving it; "back" resets the focus and deactivates
    /// without scrolling; other buttons only re-run the scroll adjustment.
    /// </summary>
    public void ProcessInput(string button)
    {
        int tempIndex = _focusedIndex;

        int numElements = 0;
        if (_dataInterface != null)
        {
            numElements = _dataInterface.GetCount();
        }
        switch (button)
        {
            case "down":
                tempIndex = (numElements > 0) ? (_focusedIndex + 1) % numElements : _focusedIndex;
                break;
            case "up":
                tempIndex = _focusedIndex - 1;
                tempIndex = (tempIndex < 0) ? numElements - 1 : tempIndex;
                break;
            case "back":
                _focusedIndex = 0;
                Deactivate();
                return;
            case "ok":
                ClickHandler(_focusedIndex);
                break;
        }

        _focusedIndex = tempIndex;
        SetScrollPosition();
    }

    /// <summary>
    /// Scrolls only if the focused row is out of view: above the top it aligns to the top; below
    /// the bottom, e.g. stride 50, row 40, bottom margin 5, focus 6 (y 300) in a 200 high view at
    /// 0, the new y is 300+40+5-200 = 145.
    /// </summary>
    private void SetScrollPosition()
    {
        float focusYPos = _focusedIndex * (_rowSize.y + _marginTop + _marginBottom);
        Vector2 prevScrollViewPos = _renderParamsScrollbox.GetScrollBarPositions();
        if(focusYPos < prevScrollViewPos.y)
        {
            Vector2 scrollPos = new Vector2(prevScrollViewPos.x, focusYPos);
            _swipeInfo.vScrollPosition = scrollPos;
        }
        else if(focusYPos + _rowSize.y > (prevScrollViewPos.y + SizeReal.y))
        {
            Vector2 scrollPos = new Vector2(prevScrollViewPos.x, focusYPos + _rowSize.y + _marginBottom - SizeReal.y);
            _swipeInfo.vScrollPosition = scrollPos;
        }
    }

    /// <summary>
    /// Layout results: "position" becomes the view position and "scrollbar_width" the click offset
    /// used by the scroller.
    /// </summary>
    public void SetLayoutedValue(KeyValuePair<string, Vector2> value)
    {
        if(value.Key.Equals("position"))
        {
            _swipeInfo.vViewPosition = value.Value;
        }
        else if(value.Key.Equals("scrollbar_width"))
        {
            _swipeInfo.vClickOffset = value.Value;
        }
    }

    /// <summary>
    /// Redoes the repository parsing from InitByRepository with the same format errors, then
    /// captures the base size and the row size again after every child has handled the change.
    /// </summary>
    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();

        if(!float.TryParse(ParseScreenWidthPercentageValue(_tableRepo.ScrollbarOffset), NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out _scrollbarOffset))
        {
            throw new ModuleException("scrollbarOffset " + ParseScreenWidthPercentageValue(_tableRepo.ScrollbarOffset) + " not in correct format. Line " + _tableRepo.NodeLine);
        }

        float x;
        if(!float.TryParse(ParseScreenWidthPercentageValue(_tableRepo.ScrollViewHeight), NumberStyles.AllowDecimalPoint | NumberStyles.Float, CultureInfo.InvariantCulture, out x))
        {
            throw new ModuleException("viewSize-X " + ParseScreenWidthPercentageValue(_tableRepo.ScrollViewHeight) + " not in correct format. Line " + _tableRepo.NodeLine);
        }

        _scrollViewSize.x = x;
        _initSize = new Vector2(LayoutParams.GetWidth(), LayoutParams.GetHeight());
        for(int i = 0; i < _modules2D.Count; i++)
        {
            _modules2D[i].OnScreenSizeChanged();
        }

        _referenceModule = _modules2D.First();
        _rowSize = _referenceModule.GetCurrentSize();
    }
}
