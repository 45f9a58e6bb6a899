/*
 * Builds a tree of layout nodes from flat element descriptions and turns it into a display list of
 * positioned render objects. Callers run BeginLayout, then AddLayoutElement once per element, then
 * EndLayout, then CalculateLayout. AddLayoutElement only records each node by id together with its
 * parent id. EndLayout links each node under its parent container or the root. CalculateLayout
 * sizes the root to a compositor layer texture, walks the tree to give each node a global rect,
 * copies those rects into the display objects made when the elements were added, and refills one
 * shared display list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LayoutEngine
{
	/// <summary>
	/// Vertical box sized to 100% of the screen. Every element whose parent id is empty is attached
	/// to it in EndLayout.
	/// </summary>
	private LayoutContainer mRoot = null;

	// Display list assembled by calculation
	private GC2dDisplaylist mDisplayList = null;
	
	// Indicates if layouting is currently active, i.e. new elements can be added
	private bool mLayouting = false;

	/// <summary>
	/// Elements added since the last BeginLayout, keyed by id. EndLayout and UpdateLayoutElement
	/// read this map. Adding the same id twice keeps only the later node.
	/// </summary>
	private Dictionary<string, LayoutObject> mNodeLookUp = null;
	private Dictionary<string, LayoutObject> mNodeRecycler = null;
	
	//********************************************************
	// Constants
	//********************************************************
	
	public static int _screenWidth	= 0;
	/// <summary>
	/// Both screen values are static, so they are shared by every engine instance. CalculateLayout
	/// rewrites them from the current layer texture size.
	/// </summary>
	public static int _screenHeight	= 0;
	
	//********************************************************
	// Constructors
	//********************************************************
	public LayoutEngine()
	{
		// The constructor runs Init, so a new engine already has a root, empty maps and a display
		// list.
		Init();
	}
	
	/// <summary>
	/// Replaces the root, maps and display list with new objects. A display list returned by an
	/// earlier CalculateLayout still points to the old instance and is no longer refilled.
	/// </summary>
	public void Init()
	{
		mRoot = new LinearBox(LinearBox.VBOX);
		mRoot.SetPercentageHeight( 100 );
		mRoot.SetPercentageWidth(  100 );
		mRoot.Name = "root";
		mDisplayList = new GC2dDisplaylist();
		mNodeLookUp = new Dictionary<string, LayoutObject>() ;
		mNodeRecycler = new Dictionary<string, LayoutObject>() ;
		mLayouting = false;
	}
	
	//********************************************************
	// Layouting Functions
	//********************************************************
	
	// Start the layouting, i.e. remove all old elements, reset local variables
	
	public void BeginLayout()
	{
		// While this flag is set, CalculateLayout refuses to run. EndLayout clears it.
		mLayouting = true;
		// Only the root's direct children are removed. Nodes from the previous pass become
		// unreachable from the tree, so they drop out of later calculations.
		mRoot.RemoveAllChilds();
		mNodeRecycler.Clear();
		mNodeLookUp.Clear();
	}
	
	public GC2dDisplaylist CalculateLayout(string sceneName)
	{
		// Calling this between BeginLayout and EndLayout returns null instead of a list, so
		// callers must expect null.
		if(mLayouting)
		{
			Debug.Log("Layout calculation not possible (Layouting == true)");
			return null;
		}
		

		// Layer index defaults to 0. It is overridden when a variable named after the scene
		// exists; for sceneName "menu" the key is "rootLayer_menu".
		int index = 0;
		String currentRootLayer = "rootLayer_"+ sceneName;
		
		if (VariableDatabase.getInstance.Exists(currentRootLayer))
		{
			index = VariableDatabase.getInstance.GetValue<int>(currentRootLayer);
		}
		
		// The float texture size is cast to int, which truncates toward zero: a width of 1919.7
		// becomes 1919.
		_screenWidth = (int)ScreenCompositor.GetInstance().GetLayerTextureSize(index).x;
		_screenHeight =(int)ScreenCompositor.GetInstance().GetLayerTextureSize(index).y;
		
		// The root has to be sized before the walk, because GetFullLayout reads each node's global
		// boundary and that boundary depends on the root's size.
		mRoot.UpdateLayout(_screenWidth, _screenHeight);
		GetFullLayout( mRoot );
		
		// The same list instance is returned on every call; only its contents are replaced.
		return(mDisplayList);
	}

	/// <summary>
	/// Nodes added here bypass the id lookup, so EndLayout never touches them. The next BeginLayout
	/// removes them along with the other root children.
	/// </summary>
	public void AddChildToRoot(LayoutObject oChild)
	{
		mRoot.AddChild(oChild);
	}
	
	/// <summary>
	/// Collects nodes keyed by Name. Two nodes with the same name overwrite each other, and only
	/// the one visited last gets a callback and a display entry. The display list is filled in the
	/// dictionary's enumeration order, which the Dictionary contract does not tie to insertion
	/// order.
	/// </summary>
	public void GetFullLayout(LayoutObject node)
	{
		Dictionary<string, LayoutObject> layoutMap = new Dictionary<string, LayoutObject>();
		
		GetLayoutRecursively(node, layoutMap);
		
		// Recreate display list and add all elements
		mDisplayList.Clear();
		
		foreach (KeyValuePair<string, LayoutObject> kvp in layoutMap)
		{
			GC2dDisplaylist.DisplaylistObject displayObject = kvp.Value.DisplayObject;
			Rect boundry = kvp.Value.GetLayoutedRect();
				
			// The info callback runs for every collected node before the null check, so containers
			// without a display object still receive it.
			kvp.Value.ExecuteInfoCallback();
			
			if (displayObject == null)
				continue;
			
			// Overwrites the zero position and size given at creation with the rect computed in
			// this pass.
			displayObject.Position.x = boundry.x;
			displayObject.Position.y = boundry.y;
			displayObject.Size.x = boundry.width;
			displayObject.Size.y = boundry.height;

			// Fully transparent objects keep their rect and callback but are left out of the
			// display list.
			if (displayObject.Color2d.a > 0) {
				mDisplayList.Add(displayObject);
			}
		}
	}
	
	/// <summary>
	/// Picks the display object class from the render params' type string. It returns null for null
	/// params or an unlisted type. Each case casts the params to its subclass, so params whose type
	/// string does not match their class throw InvalidCastException.
	/// </summary>
	private GC2dDisplaylist.DisplaylistObject CreateDisplayObject(LayoutObject layoutObject)
	{
		GC2dDisplaylist.DisplaylistObject displayObject = null;

		// find correct type
		RenderParams renderParams = layoutObject.GetRenderParams();
		if (renderParams != null)
		{
			switch (renderParams.GetParamType())
			{
			case "image":
				{
					// Stereo type, scale mode, aspect ratio, YUV flag and flip mode are passed
					// through unchanged for the renderer.
					RenderParamsImage renderParamsImage = (RenderParamsImage)renderParams;
					displayObject = new GC2dDisplaylist.DisplaylistObjectImage(
						renderParamsImage.GetTexture(), 
						renderParamsImage.GetStereoType(), 
						new Vector2(0, 0),
						new Vector2(0, 0), //calculated in layout pass
						renderParamsImage.GetScaleMode(), 
						renderParamsImage.GetAspectRatio(), 
						renderParams.GetAlphaBlend(),
						renderParamsImage.GetYUVFormatted(), 
						renderParamsImage.GetRenderPriority(), 
						renderParamsImage.GetOffset(),
						renderParamsImage.GetColor2D(),
						renderParamsImage.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParamsImage.GetLayer(),
						renderParamsImage.GetFlipMode()
					);
					break;
				}
			case "label":
				{
					// The label carries its own scroll view settings and textures, so a scrollable
					// text label needs no separate scrollbox element.
					RenderParamsLabel renderParamsLabel = (RenderParamsLabel)renderParams;
					displayObject = new GC2dDisplaylist.DisplaylistObjectLabel(
						renderParamsLabel.GetText(),
						new Vector2(0, 0),
						new Vector2(0, 0),
						renderParamsLabel.GetFontSize(),
						renderParamsLabel.GetRenderPriority(), 
						renderParamsLabel.GetTextAlignment(), 
						renderParamsLabel.GetOffset(), 
						renderParamsLabel.GetColor2D(), 
						renderParamsLabel.GetWordWrap(), 
						renderParamsLabel.GetFont(), 
						renderParamsLabel.GetOverflow(),
						renderParamsLabel.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParams.GetStyle(),
						renderParamsLabel.GetScrollable(),
						renderParamsLabel.GetScrollViewHandler(),
						renderParamsLabel.GetTextSize(),
						renderParamsLabel.GetRecPosition(),
						renderParamsLabel.GetRecSize(),
						renderParamsLabel.GetScrollBarOffset(),
						renderParamsLabel.GetScrollBarWidth(),
						renderParamsLabel.GetScrollBarPositions(),
						renderParamsLabel.GetTextureBackground(),
						renderParamsLabel.GetTextureNormalVertical(),
						renderParamsLabel.GetTextureHoverVertical(),
						renderParamsLabel.GetTextureActiveVertical(),
						renderParamsLabel.GetTextureScrollBarVertical(),
						renderParamsLabel.GetScrollBarStyleVertical(),
						renderParamsLabel.GetFocus()
						);
					break;
				}
			case "scrollbox":
				{
					RenderParamsScrollbox renderParamsScrollbox = (RenderParamsScrollbox)renderParams;
					displayObject = new GC2dDisplaylist.DisplaylistObjectScrollbox(
						new Vector2(0, 0),
						new Vector2(0, 0),
						renderParamsScrollbox.GetScrollViewHeight(),
						renderParamsScrollbox.GetRenderPriority(),
						renderParamsScrollbox.GetOffset(),
						renderParamsScrollbox.GetColor2D(),
						renderParamsScrollbox.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParamsScrollbox.GetScrollViewHandler(),
						renderParamsScrollbox.GetLayoutedPositionHandler(),
						renderParamsScrollbox.GetScrollBarOffset(),
						renderParamsScrollbox.GetCloseScrollView(),
						renderParamsScrollbox.GetScrollBarPositions(),
						renderParamsScrollbox.GetTextureBackground(),
						renderParamsScrollbox.GetTextureNormalVertical(),
						renderParamsScrollbox.GetTextureHoverVertical(),
						renderParamsScrollbox.GetTextureActiveVertical(),
						renderParamsScrollbox.GetTextureScrollBarVertical(),
						renderParamsScrollbox.GetScrollBarStyleVertical()
						);
					break;
				}
			case "focusTexture":
				{
					RenderParamsFocusTexture renderParamsFocusTexture = (RenderParamsFocusTexture)renderParams;
					// Unlike the other cases, this one starts from the params' Position and Size
					// rather than zeros. GetFullLayout still overwrites both before the object is
					// added to the list.
					displayObject = new GC2dDisplaylist.DisplayListObjectFocusTexture(
						renderParamsFocusTexture.Position,
						renderParamsFocusTexture.Size,
						renderParamsFocusTexture.GetOffset(),
						renderParamsFocusTexture.GetRenderPriority(),
						renderParamsFocusTexture.GetFocus(),
						renderParamsFocusTexture.GetStyle()
					);
					break;
				}
			case "button":
				{
					RenderParamsButton renderParamsButton = (RenderParamsButton)renderParams;
					displayObject = new GC2dDisplaylist.DisplaylistObjectButton(
						renderParamsButton.GetPhase(),
						renderParamsButton.GetGUIContent(), 		// Also contains text: use text with GUIContent
						renderParamsButton.GetStyle(),
						renderParamsButton.GetHandler(),
						renderParamsButton.GetRepeat(),
						
						renderParamsButton.GetTextureNormal(), 
						renderParamsButton.GetTextureHover(),
						renderParamsButton.GetTextureActive(),
						renderParamsButton.GetTextureFocus(),
						
						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)
						
						renderParamsButton.GetOffset(),
						renderParamsButton.GetPositionDelegate(),
						
						renderParamsButton.GetRenderPriority(),
						renderParamsButton.GetColor2D(),
						renderParamsButton.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParams.GetContentOffset(),
						renderParamsButton.GetFocus(),
						renderParams.GetScaleMode()
					);
					break;
				}
			case "toggleButton":
				{
					RenderParamsToggleButton renderParamsToggleButton = (RenderParamsToggleButton)renderParams;
					// The current on/off value comes from the params here, so the object has to be
					// recreated to reflect a value set later on the params.
					displayObject = new GC2dDisplaylist.DisplaylistObjectToggleButton(
						renderParamsToggleButton.GetPhase(),
						renderParamsToggleButton.GetGUIContent(),
						renderParamsToggleButton.GetStyle(),
						renderParamsToggleButton.GetHandler(),
						renderParamsToggleButton.GetToggleButtonValue(),

						renderParamsToggleButton.GetTextureStateOn(),
						renderParamsToggleButton.GetTextureStateOff(),
						renderParamsToggleButton.GetTextureStateOnFocus(),
						renderParamsToggleButton.GetTextureStateOffFocus(),

						new Vector2(0, 0),
						new Vector2(0, 0),

						renderParamsToggleButton.GetOffset(),

						renderParamsToggleButton.GetRenderPriority(),
						renderParamsToggleButton.GetColor2D(),
						renderParamsToggleButton.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParams.GetContentOffset(),
						renderParams.GetFocus(),
						renderParams.GetScaleMode()
					);
					break;
				}
			case "slider":
				{
					RenderParamsSlider renderParamsSlider = (RenderParamsSlider)renderParams;
					// Passes the slider's current value and both end values together with the
					// thumb size. The bool handler and dragging state go in last.
					displayObject = new GC2dDisplaylist.DisplaylistObjectSlider(
						renderParamsSlider.GetPhase(),
						renderParamsSlider.GetActive(),
						renderParamsSlider.GetStyle(),
						renderParamsSlider.GetHandler(),
						renderParamsSlider.GetCurrentValue(),
						renderParamsSlider.GetRightValue(),
						renderParamsSlider.GetLeftValue(),
						renderParamsSlider.GetThumbWidth(),
						renderParamsSlider.GetThumbHeight(),
						
						renderParamsSlider.GetTextureNormal(),
						renderParamsSlider.GetTextureHover(),
						renderParamsSlider.GetTextureActive(),
						renderParamsSlider.GetTextureSlideBar(),
						
						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)

						renderParamsSlider.GetOffset(),
						renderParamsSlider.GetRenderPriority(),
						renderParamsSlider.GetColor2D(),
						renderParamsSlider.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParams.GetFocus(),
						renderParamsSlider.GetBoolHandler(),
						renderParamsSlider.GetDragging()
					);
					break;
				}	
			case "scrollList":
				{
				RenderParamsList renderParamsList = (RenderParamsList)renderParams;
				// The entry list, entry size and scroll position are read once here, at creation.
				displayObject = new GC2dDisplaylist.DisplaylistObjectList(
						renderParamsList.GetPhase(),
						renderParamsList.GetStyle(),
						renderParamsList.GetEntryStyleName(), 
						renderParamsList.GetScrollStyleVertical(), 
						renderParamsList.GetFont(),
						renderParamsList.GetFontSize(), 
						renderParamsList.GetButtonHandler(), 
						renderParamsList.GetScrollViewHandler(),
						renderParamsList.GetViewRect(),
						renderParamsList.GetEntryList(),
						renderParamsList.GetEntrySize(), 
						renderParamsList.GetEntryOffset(),
						renderParamsList.GetScrollBarOffset(),
						renderParamsList.GetScrollBarWidth(),
						renderParamsList.GetTextOffset(),
						renderParamsList.GetScrollPosition(),
						renderParamsList.GetTextureBackground(),
						renderParamsList.GetTextureNormalVertical(),
						renderParamsList.GetTextureHoverVertical(),
						renderParamsList.GetTextureActiveVertical(),
						renderParamsList.GetTextureScrollBarVertical(),
						
						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)
						
						renderParamsList.GetOffset(),
						renderParamsList.GetRenderPriority(),
						renderParamsList.GetColor2D(),
						renderParamsList.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParams.GetFocus()
					);
					break;
				}
			case "programTable":
				{
					RenderParamsProgramTable renderParamsList = (RenderParamsProgramTable)renderParams;
					// The local name renderParamsList here holds program-table params, not list
					// params.
					displayObject = new GC2dDisplaylist.DisplaylistObjectProgramTable(
						renderParamsList.GetPhase(),
						renderParamsList.GetStyleTimelinePinSmall(),
						renderParamsList.GetStyleTimelinePinBig(),
						renderParamsList.GetTextureOverlay(),
						renderParamsList.GetTextureOverlayBorder(),
						renderParamsList.GetStyleTimeIndicator(),
						renderParamsList.GetStyleChannelListEntry(),
						renderParamsList.GetStyleShowListNormal(),
						renderParamsList.GetStyleShowListError(),
						renderParamsList.GetShowErrorMessage(),
						renderParamsList.GetShowErrorLabelWidth(),
						renderParamsList.GetProgramTableIsLoading(),
						renderParamsList.GetSizeIcons(),
						renderParamsList.GetOffsetIcons(),
						renderParamsList.GetStyleChannelLive(),
						renderParamsList.GetStyleShowOnRecord(),
						
						renderParamsList.GetTimelineStart(),
						
						renderParamsList.GetSizeChannelList(),
						renderParamsList.GetSizeShowList(),
						renderParamsList.GetSizeTimeIndicator(),
						renderParamsList.GetSizeChannelListEntry(),
						renderParamsList.GetSizeTimeline(),
						renderParamsList.GetHeightTimelineText(),
						renderParamsList.GetDisplayTime(),
						renderParamsList.GetTimelineFontStyle(),
						
						renderParamsList.GetVarProfileName(),
						renderParamsList.GetStyleScrollbarHorizontal(), 
						renderParamsList.GetStyleScrollbarVertical(), 
						renderParamsList.GetOffsetX(), 
						renderParamsList.GetOffsetY(), 
						renderParamsList.GetOffsetTop(), 
						renderParamsList.GetPixelPerMinute(), 
						renderParamsList.GetLabelNumerationWidth(), 
						renderParamsList.GetLabelNumerationStyle(), 
						renderParamsList.GetShows(), 
						renderParamsList.GetFocusedChannelIndex(), 
						renderParamsList.GetFocusedShowId(),
						renderParamsList.GetEmptyRowFocused(),
						renderParamsList.GetViewRect(),
						renderParamsList.GetScrollPositionInner(),
						renderParamsList.GetScrollPositionOuter(),
						renderParamsList.GetShowsClickHandler(), 
						renderParamsList.GetScrollViewHandler(), 
						renderParamsList.GetFont(),						
						
						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)
						
						renderParamsList.GetOffset(),
						renderParamsList.GetRenderPriority(),
						renderParamsList.GetColor2D(),
						renderParamsList.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer()
						);
					break;
				}
			case "textfield":
				{
					RenderParamsTextfield renderParamsTextfield = (RenderParamsTextfield)renderParams;
					// Cursor position, cursor end, blink speed and colour are handed over at
					// creation, along with the password flag and mask character.
					displayObject = new GC2dDisplaylist.DisplaylistObjectTextfield(
						renderParamsTextfield.GetPhase(),
						renderParamsTextfield.GetText(),
						renderParamsTextfield.GetTextLength(),
						renderParamsTextfield.GetHandler(),
						renderParamsTextfield.GetStyle(),
						
						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)
						
						renderParamsTextfield.GetOffset(),
						renderParamsTextfield.GetColor2D(),
						renderParamsTextfield.GetTransformAnchor(),
						renderParamsTextfield.GetLayer(),
						renderParamsTextfield.GetRenderPriority(),
						renderParamsTextfield.GetFont(),
						renderParamsTextfield.GetFontSize(),
						renderParamsTextfield.GetIsPassword(),
						renderParamsTextfield.GetMaskChar(),
						
						renderParamsTextfield.GetCursor(),
						renderParamsTextfield.GetCursorEnd(),
						renderParamsTextfield.GetCursorSpeed(),
						renderParamsTextfield.GetCursorColor(),
						
						renderParams.GetContentOffset(),
						renderParams.GetFocus(),
						renderParamsTextfield.IsActivated(),
						renderParamsTextfield.GetEmptyText()
						);
					break;
				}
			case "combobox":
				{
					RenderParamsCombobox renderParamsCombobox = (RenderParamsCombobox)renderParams;
					// Open state and selection are taken from the params, together with the entry
					// list and scroll settings shared with scrollList.
					displayObject = new GC2dDisplaylist.DisplaylistObjectCombobox(
						renderParamsCombobox.GetPhase(),
						renderParamsCombobox.GetStyle(),
						renderParamsCombobox.GetEntryStyleName(), 
						renderParamsCombobox.GetIconStyleName(),
						renderParamsCombobox.GetScrollStyleVertical(), 
						renderParamsCombobox.GetFont(),
						renderParamsCombobox.GetFontSize(), 
						renderParamsCombobox.GetButtonHandler(), 
						renderParamsCombobox.GetScrollViewHandler(),
						renderParamsCombobox.GetViewRect(),
						renderParamsCombobox.GetEntryList(),
						renderParamsCombobox.GetEntrySize(), 
						renderParamsCombobox.GetEntryOffset(),
						renderParamsCombobox.GetScrollBarOffset(),
						renderParamsCombobox.GetScrollBarWidth(),
						renderParamsCombobox.GetTextOffset(),
						renderParamsCombobox.GetScrollPosition(),
						renderParamsCombobox.GetTextureBackground(),
						renderParamsCombobox.GetTextureNormalVertical(),
						renderParamsCombobox.GetTextureHoverVertical(),
						renderParamsCombobox.GetTextureActiveVertical(),
						renderParamsCombobox.GetTextureScrollBarVertical(),

						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)
						
						renderParamsCombobox.GetOffset(),
						renderParamsCombobox.GetRenderPriority(),
						renderParamsCombobox.GetColor2D(),
						renderParamsCombobox.GetTransformAnchor(),
						renderParams.GetZPosition(),
						renderParams.GetLayer(),
						renderParamsCombobox.GetOpen(),
						renderParamsCombobox.GetSelection(),
						renderParamsCombobox.GetFocus()
						);
					break;
				}
				case "progressbar":
				{
					RenderParamsProgressbar renderParamsProgressbar = (RenderParamsProgressbar)renderParams;
					// The progress value and optional background colour are passed, and the GUI
					// style is given by name.
					displayObject = new GC2dDisplaylist.DisplaylistObjectProgressbar(
						renderParamsProgressbar.GetPhase(),
						renderParamsProgressbar.GetGUIStyleName(),
						renderParamsProgressbar.GetProgress(),
						renderParamsProgressbar.GetHasBackground(),
						renderParamsProgressbar.GetBackgroundColor(),

						new Vector2(0, 0), 							// Position (calculated) 
						new Vector2(0, 0),							// Size (calculated)

						renderParamsProgressbar.GetOffset(),
						renderParamsProgressbar.GetColor2D(),
						renderParamsProgressbar.GetTransformAnchor(),
						renderParams.GetLayer(),
						renderParams.GetContentOffset(),
						renderParams.GetRenderPriority()
						);
					break;
				}
			}
		}
		// only add to DisplayList if displayListObject is present
		if (displayObject != null)
		{
			// A non-null display object implies non-null render params, so this dereference only
			// happens when params exist.
			displayObject.LastBoxElement = renderParams.GetLastBoxElement();
			displayObject.TableIndex = renderParams.GetTableIndex();
		}


		return displayObject;
	}
	
	/// <summary>
	/// Walks the tree in pre-order. Every node with a parent gets its global boundary stored as its
	/// layouted rect and is recorded under its name. The root has no parent, so it is recorded only
	/// through the container branch, and only when it has render params.
	/// </summary>
	private Dictionary<string, LayoutObject> GetLayoutRecursively(LayoutObject node, Dictionary<string, LayoutObject> layoutMap)
	{
		/* Set Layout rect for content element (root has no parent) */

		{	
			if (node.Parent != null)
			{
				Rect boundry = node.GetGlobalBoundry();
				node.SetLayoutedRect(boundry);
				layoutMap[node.Name] = node;
			}
		}

		/* Handle container nodes at the end of the recursion with own layout info */
		
		if (node.GetType() == typeof(LayoutContainer) || node.GetType() == typeof(LinearBox))
		{
			// Descends only when the runtime type is exactly LayoutContainer or LinearBox. A
			// subclass of either is treated as a leaf and its children are not visited.
			LayoutContainer child = (LayoutContainer)node;
		
			/* Set Layout rect for container node (if there is any, root has no parent) */
			if (node.GetRenderParams() != null)
			{

				// A container with render params is recorded even without a parent. For non-root
				// containers this repeats the store made above and has the same result.
				Rect boundry = node.GetGlobalBoundry();

				node.SetLayoutedRect(boundry);
				layoutMap[node.Name] = node;
			}
			/* Repeat for all children */
			for (int i = 0 ; i < child.GetNumChildren() ; i++)
			{
				// Children are visited in index order, so within one container earlier children
				// are recorded first.
				GetLayoutRecursively( (LayoutObject)child.GetChildAt(i), layoutMap );
			}
			
		}

		return (layoutMap);
	}
	
	/// <summary>
	/// Registers one element by id and records its parent id. Linking waits for EndLayout, so
	/// children may be added before their parents. The flag set by BeginLayout is not checked here.
	/// </summary>
	public void AddLayoutElement(
		string strParentId, 	
		string strId, 
		string strType, 
		LayoutParams oLayoutParams, 
		RenderParams oRenderParams = null,
		LayoutObject.LayoutInfoCallback oInfoCallback = null)
	{
		LayoutObject newLayoutObject = null;
		
		switch (strType)
		{
			case "image":
				// Every listed type except "hbox" and "vbox" becomes a leaf LayoutContent. Only
				// those two become containers that can hold children.
				newLayoutObject = new LayoutContent();
				break;
			case "hbox":
				newLayoutObject = new LinearBox(LinearBox.HBOX);
				break;
			case "vbox":
				newLayoutObject = new LinearBox(LinearBox.VBOX);
				break;
			case "button":
				newLayoutObject = new LayoutContent();
				break;
			case "toggleButton":
				newLayoutObject = new LayoutContent();
				break;
			case "slider":
				newLayoutObject = new LayoutContent();
				break;
			case "scrollList":
				newLayoutObject = new LayoutContent();
				break;
			case "programTable":
				newLayoutObject = new LayoutContent();
				break;
			case "label":
				newLayoutObject = new LayoutContent();
				break;
			case "textfield":
				newLayoutObject = new LayoutContent();
				break;
			case "combobox":
				newLayoutObject = new LayoutContent();
				break;
			case "progressbar":
				newLayoutObject = new LayoutContent();
				break;
		}

		// Types that CreateDisplayObject handles but this switch does not list, such as
		// "scrollbox" or "focusTexture", end here and are not registered.
		if (newLayoutObject == null)
		{
			Debug.Log("unrecognized layout type: " + strType);
			return;
		}

		// set properties
		newLayoutObject.Name = strId;
		newLayoutObject.SetParentId(strParentId);
		newLayoutObject.SetInfoCallback(oInfoCallback);
		/* Size */
		if (oLayoutParams.IsWidthPercentage())
		{
			// GetWidth is read as a percentage or as an explicit value depending on the flag. The
			// same value of 50 means 50% in one branch and 50 in the other.
			newLayoutObject.SetPercentageWidth(oLayoutParams.GetWidth());
		}
		else
		{
			newLayoutObject.SetExplicitWidth(oLayoutParams.GetWidth());
		}
		
		if (oLayoutParams.IsHeightPercentage())
		{
			newLayoutObject.SetPercentageHeight(oLayoutParams.GetHeight());
		}
		else
		{
			newLayoutObject.SetExplicitHeight(oLayoutParams.GetHeight());
		}
		
		/* Alignment */
		newLayoutObject.SetAlign(oLayoutParams.GetAlign());
		/* Relative Positioning */
		newLayoutObject.SetPositioning(oLayoutParams.GetPositioning());
		// Relative offsets and margins each carry their own percentage flag, so every one can be
		// given as pixels or percent independently.
		newLayoutObject.SetRelativeX(oLayoutParams.GetRelativeX());
		newLayoutObject.SetRelativeY(oLayoutParams.GetRelativeY());
		newLayoutObject.SetRelativeXPercentage(oLayoutParams.IsRelativeXPosPercentage());
		newLayoutObject.SetRelativeYPercentage(oLayoutParams.IsRelativeYPosPercentage());
		
		/* Margin */
		newLayoutObject.SetLeftMargin(oLayoutParams.GetMarginLeft());
		newLayoutObject.SetTopMargin(oLayoutParams.GetMarginTop());
		newLayoutObject.SetRightMargin(oLayoutParams.GetMarginRight());
		newLayoutObject.SetBottomMargin(oLayoutParams.GetMarginBottom());
		
		newLayoutObject.SetMarginLeftPercentage(oLayoutParams.IsMarginLeftPercentage());
		newLayoutObject.SetMarginTopPercentage(oLayoutParams.IsMarginTopPercentage());
		newLayoutObject.SetMarginRightPercentage(oLayoutParams.IsMarginRightPercentage());
		newLayoutObject.SetMarginBottomPercentage(oLayoutParams.IsMarginBottomPercentage());
		
		/* RenderParams are optional for container elements */
		if (oRenderParams != null)
		{
			// Without render params a node gets no display object, because CreateDisplayObject
			// returns null for it.
			newLayoutObject.SetRenderParams(oRenderParams);
		}

		/* only base elements have renderer, so do not recreate it for containers*/		

		if(newLayoutObject.DisplayObject == null) 
		{
			// The display object is created once, when the element is added, with zero position
			// and size. Later passes only update its rect.
			GC2dDisplaylist.DisplaylistObject displayListObject = CreateDisplayObject(newLayoutObject);
			newLayoutObject.DisplayObject = displayListObject;
		}

		// A repeated id replaces the earlier node, so the earlier one is never linked into the
		// tree.
		mNodeLookUp[strId] = newLayoutObject;
	}
	
	/// <summary>
	/// Only image elements are updated: the existing display object gets the new texture in place,
	/// so the tree need not be rebuilt. renderParams must be non-null because its type is read
	/// first. Any other type, or an unknown id, is ignored.
	/// </summary>
	public void UpdateLayoutElement(
		string strParentId, 	
		string strId, 
		string strType, 
		LayoutParams oLayoutParams, 
		RenderParams renderParams = null)
	{
			LayoutObject newLayoutObject = null;
			if((renderParams.GetParamType() == "image")){
				if (mNodeLookUp.ContainsKey(strId))
				{
					newLayoutObject = mNodeLookUp[strId];
					if(newLayoutObject.DisplayObject != null) {
						// The cast relies on the stored node having been created from image
						// params, which gives it an image display object.
						GC2dDisplaylist.DisplaylistObjectImage displayObject = (GC2dDisplaylist.DisplaylistObjectImage)newLayoutObject.DisplayObject;
						displayObject.Image = ((RenderParamsImage)renderParams).GetTexture();
					}
				}
			}
		
	}
	
	/// <summary>
	/// Links every registered node to its parent and clears the flag that blocks CalculateLayout.
	/// Nodes are appended in the lookup's enumeration order.
	/// </summary>
	public void EndLayout()
	{
		// Disable adding elements next time
		mLayouting = false;
		foreach (KeyValuePair<string, LayoutObject> kvp in mNodeLookUp)
		{
			LayoutObject node = kvp.Value;
			string parentId = node.GetParentId();

			LayoutContainer parent = null;
			
			// An empty parent id means a top-level element attached to the root. The parent id has
			// to be non-null for this Length check.
			if (parentId.Length == 0)
			{
				parent = mRoot;
			}
			else
			{
				LayoutObject parentNode = null;
				mNodeLookUp.TryGetValue(parentId, out parentNode);
				// The parent is null when the id is unknown or names a leaf, because a leaf is not
				// a LayoutContainer.
				parent = parentNode as LayoutContainer;
			}

			if (parent != null)
			{
				parent.AddChild(node);
			}
			else
			{
				// A node whose parent cannot be resolved is left out of the tree, so it gets no
				// rect and never reaches the display list.
				Debug.Log("Layouting (EndLayout): Parent " + parentId + " not found!");
			}
		}
	}
}
