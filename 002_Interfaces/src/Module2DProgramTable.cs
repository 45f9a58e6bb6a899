/*
 * Builds an electronic program guide grid, with channels as rows and shows laid out along a
 * scrolling timeline, and hands all drawing to a render-params object. Init reads styles and sizes
 * from the module's XML node. The first Paint calls GetCurrentProgram, which builds one sorted
 * show list per profile channel and pads gaps with placeholder entries. Paint then pushes scroll
 * positions and the shown date every frame. ProcessInput and the SetTime* methods move focus by
 * show id and index, and shift a time offset that drives the timeline scroll; they refetch when
 * the shown day changes. The EPG progress signal only raises a flag that the next Paint consumes.
 */
using System.Collections.Generic;
using System;
using CielaSpike.Unity.Barcode;
using System.Globalization;
using UnityEngine;
using static ZenlaraEPG;
using static ZenlaraUser;
using System.Linq;

/// <summary>
/// Each Init* method reads one child node of the module's XML and passes the results to
/// _renderParamsProgramTable, which does all the drawing. This class keeps only the focus, time and
/// scroll state that navigation needs.
/// </summary>
public class Module2DProgramTable : Module2DInteraction, IValueComponentToModule, IUIFlowable
{
	/// <summary>
	/// _renderParamsProgramTable receives every style, size, show list and scroll position.
	/// _renderParamsFocusTexture carries only the focus frame's style, size, priority and on/off
	/// state.
	/// </summary>
	private RenderParamsProgramTable 	_renderParamsProgramTable;
	private RenderParamsFocusTexture 	_renderParamsFocusTexture;

	/// <summary>
	/// Set from outside through SetValueComponent and may stay null, so each use checks it first.
	/// </summary>
	private ValueComponent				_valueComponent;

	/// <summary>
	/// Raised to the largest per-channel EPG count seen by GetCurrentProgram and never lowered.
	/// </summary>
	private int 						_maxEntries;
	
	/// <summary>
	/// Keyed by channel name. A channel's navigation index is its enumeration position, read
	/// through ElementAt, so every index-based helper depends on this dictionary's enumeration
	/// order. GetCurrentProgram replaces the whole dictionary.
	/// </summary>
	private Dictionary<string, EpgDataStruct> _shows;

	/// <summary>
	/// Counts the profile channels with a non-empty name in the last fetch. During the fetch it
	/// equals the 1-based position of the channel being built, and that value is mixed into
	/// placeholder ids.
	/// </summary>
	private int							_channelCount;

	/// <summary>
	/// Pairs an EPG show with whether its id appears in the recorder's list. IsValid is false only
	/// for the placeholder entries built by FillWithFakeButtons and GetFakeEntry.
	/// </summary>
	public struct ShowDataStruct
	{
		public ZenlaraEPG.ShowInfo	ShowInfo;
		public bool					IsOnRecord;
		public bool					IsValid;

		public ShowDataStruct(ZenlaraEPG.ShowInfo showInfo, bool isOnRecord, bool isValid = true)
		{
			ShowInfo	= showInfo;
			IsOnRecord	= isOnRecord;
			IsValid		= isValid;
		}
	}

	/// <summary>
	/// One channel row. bIsLive comes from the live channel id list, and Shows is sorted by start
	/// date once GetCurrentProgram has finished the row.
	/// </summary>
	public class EpgDataStruct
	{
		public bool							bIsLive;

		public List<ShowDataStruct>			Shows;

		public EpgDataStruct(bool isLive)
		{
			bIsLive			= isLive;
			Shows			= new List<ShowDataStruct>();
		}

		public void AddShowData(ShowDataStruct data)
		{
			Shows.Add(data);
		}
	}

	/// <summary>
	/// Makes the first Paint after Init, or after a screen size change, run GetCurrentProgram, and
	/// with it CalculateSizes, from inside Paint.
	/// </summary>
	private bool						_bFirstPaint			= true;

	private Rect						_viewRect;

	/// <summary>
	/// Kept as raw strings and parsed in CalculateSizes. A value ending in '%' is taken relative to
	/// this module's size; any other value goes through the screen-percentage helpers.
	/// </summary>
	private string						_strOffsetX;
	private string						_strOffsetY;
	/// <summary>
	/// These defaults stay if the channellist or show node is missing. CalculateSizes drops the
	/// last character before converting, which leaves "-" and makes the conversion throw, so both
	/// nodes must provide a width.
	/// </summary>
	private string						_widthChannelList		= "-1";
	private string						_widthShowList			= "-1";
	private string 						_strEntryHeight			= "-1";
	/// <summary>
	/// Cached by CalculateSizes for SetOuterScrollValue, which turns a channel index into a
	/// vertical pixel position.
	/// </summary>
	private float						_offsetYValue;
	private float						_entryHeightValue;
	/// <summary>
	/// Written by SetUpdateEPGData and read and cleared by Paint. It is volatile so that a write
	/// made by the signal handler is seen by the next read.
	/// </summary>
	private volatile bool				_bUpdateProgram;

	/// <summary>
	/// Pixel width of one "no data" panel: the timeline's pixel width split into
	/// _showErrorPanelCount parts.
	/// </summary>
	private float						_showErrorLabelWidth;
	private int							_showErrorPanelCount	= 1;

	/// <summary>
	/// Multiplied by pixels per minute to give the scrollable width, so it counts minutes. At 4
	/// px/min the view is 6240 px wide.
	/// </summary>
	private float						_timelineWidth			= 1560f;
	private float						_labelNumerationWidth;
	private float						_heightTimeline;

	/// <summary>
	/// Paint refreshes _curTime from the clock. The shown time is _curTime plus _timeOffset, so
	/// navigation changes only the offset and the shown time keeps moving with the clock.
	/// </summary>
	private System.DateTime				_curTime;
	private System.TimeSpan				_timeOffset;

	/// <summary>
	/// Rounded from the XML value in InitTimeline. It stays 0 when there is no timeline node.
	/// </summary>
	private int							_pixelPerMinute;

	/// <summary>
	/// Layout for the focus image, rebuilt in CalculateSizes from this module's own layout params
	/// with absolute position and size.
	/// </summary>
	private LayoutParams				_paramsFocus;
	/// <summary>
	/// Focus is held both as a show id and as an index into the focused channel's list. After a
	/// refetch rebuilds the lists, the index is recovered from the id with GetListIndexByShowId. An
	/// id of -1 means no show is focused.
	/// </summary>
	private long						_focusedShowId;
	private int							_focusedShowIndex;
	private int 						_selectedShowIndex;
	/// <summary>
	/// True while focus sits on a placeholder entry. Only the up and down moves set it, and it
	/// blocks "ok".
	/// </summary>
	private bool						_currentShowInvalid;
	private int							_focusedChannelIndex;

	/// <summary>
	/// Name of the VariableDatabase entry that receives the focused or clicked show id, read from
	/// showinfovars/showid.
	/// </summary>
	private string						_varShowID				= string.Empty;

	private float 						_scrollbarHorHeight;

	/// <summary>
	/// Set after each fetch so the next Paint copies _viewRect's size into the scroller's area
	/// size.
	/// </summary>
	private bool						_bSetScrollAreaSize		= true;

	/// <summary>
	/// The progress percentage that last triggered a refetch; SetUpdateEPGData measures the
	/// 25-point step from it.
	/// </summary>
	private int							_lastPercent;

	/// <summary>
	/// Set by each Paint and cleared by each EPG signal, so a signal is acted on only if the module
	/// painted since the previous signal.
	/// </summary>
	private bool						_visible;

	/// <summary>
	/// Scroller state shared with GUIScrollHelper: x is the inner (timeline) scroll and y is the
	/// outer (channel list) scroll.
	/// </summary>
	private GUIScrollHelper.ScrollInfo	_scrollInfo;

	public Module2DProgramTable() : base() {}
	
	/// <summary>
	/// Both render-params objects must exist before base.Init and the Init* calls, because those
	/// calls fill them. InitTimeline runs before InitShowList because InitShowList needs
	/// _pixelPerMinute to work out the error panel width. A missing focusStyle tag aborts Init.
	/// </summary>
	public override void Init(XMLNode node)
	{
		_renderParamsProgramTable	= new RenderParamsProgramTable();
		_renderParamsFocusTexture	= new RenderParamsFocusTexture();

		base.Init(node);

		// init properties of module
		InitFocusStyle(node);
		InitTimeline(node);
		InitTextfield(node);
		InitScrollBarVertical(node);
		InitScrollBarHorizontal(node);
		InitChannelList(node);
		InitShowList(node);
		InitOverlay(node);
		InitOffsetProps(node);
		InitFonts(node);
		InitShowInfoVariables(node);
		InitIcons(node);
		
		// Starts at real time with no offset; navigation later changes only _timeOffset.
		_curTime	= DateTime.Now;
		_timeOffset	= TimeSpan.Zero;

		_scrollInfo	= new GUIScrollHelper.ScrollInfo(Vector2.zero, false);

		// The signal handler only records progress; the fetch itself happens in Paint.
		PririVia._SIGNALS.Instance.EPG_DATABASE_ENTRIES += new PririVia.Delegate_EPG_DATABASE_ENTRIES(SetUpdateEPGData);

		InitCallbacks();

		// _shows has not been assigned yet at this point; the real lists arrive with the first
		// Paint's fetch.
		_renderParamsProgramTable.SetShows(_shows);
		_renderParamsProgramTable.SetErrorLabelWidth(_showErrorLabelWidth);

		// At this point _viewRect holds only the width set by InitTimeline; CalculateSizes sets
		// the height after the first fetch.
		_renderParamsProgramTable.SetViewRect(_viewRect);
		_renderParamsProgramTable.SetColor2D(new Color(0f, 0f, 0f, 1f));
	}

	private void InitCallbacks()
	{
		// Show clicks and scroll changes made inside the rendered table come back to this class
		// through these two delegates.
		_renderParamsProgramTable.SetShowsClickHandler(new ShowInfoDelegate(ShowsClickHandler));
		_renderParamsProgramTable.SetScrollViewHandler(new KeyValuePairDelegate<string, Vector2>(SetScrollValue));
	}

	/// <summary>
	/// The node is not read. Icon size and offset come from fixed strings run through the
	/// screen-percentage parsers, so the result follows the current screen size, which is why Paint
	/// and OnScreenSizeChanged call this again.
	/// </summary>
	private void InitIcons(XMLNode node)
	{
		string[] iconSize		= new string[2]{ "2s", "2s" };
		Vector2 vIconSize		= new Vector2();
		vIconSize.x				= Convert.ToSingle(ParseScreenWidthPercentageValue(iconSize[0]));
		vIconSize.y				= Convert.ToSingle(ParseScreenHeightPercentageValue(iconSize[1]));

		string[] iconOffset		= new string[2] { "0.5s", "0.5s" };
		Vector2 vIconOffset		= new Vector2();
		vIconOffset.x			= Convert.ToSingle(ParseScreenWidthPercentageValue(iconOffset[0]));
		vIconOffset.y			= Convert.ToSingle(ParseScreenHeightPercentageValue(iconOffset[1]));

		_renderParamsProgramTable.SetSizeIcons(vIconSize);
		_renderParamsProgramTable.SetOffsetIcons(vIconOffset);
	}

	private void InitShowInfoVariables(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;
		
		XMLNode showInfoVarNode	= xmlManager.GetNode(node, "showinfovars");
		if(showInfoVarNode != null)
		{
			_varShowID			= xmlManager.GetString(showInfoVarNode, "showid");
		}
	}
	
	private void InitFonts(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;
		
		Font fontProgram;
		string strProgramFont				= string.Empty;
		
		// getting attributes of program table
		if(XMLPropertyManager.getInstance.hasTag(node, "font"))
		{
			strProgramFont					= xmlManager.GetString(node, "font");
		}
		
		// The font is preloaded from the "Fonts/" folder and then fetched by its bare name as the
		// key.
		PreloadManager.Instance.LoadData("Fonts/" + strProgramFont, "MediaFont", this, false);
		fontProgram						= (Font)PreloadManager.Instance.GetData(strProgramFont);
		
		_renderParamsProgramTable.SetFont(fontProgram);
	}
	
	private void InitOffsetProps(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;
		
		XMLNode childnode			= xmlManager.GetNode(node, "offsetprops");
		if(childnode != null)
		{
			// CalculateSizes indexes and parses both strings without a null check, so offsetprops
			// must be present in the XML.
			_strOffsetX				= xmlManager.GetString(childnode, "x");
			_strOffsetY				= xmlManager.GetString(childnode, "y");
		}
	}
	
	private void InitTextfield(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;
		
		string textfieldProfileName	= string.Empty;
		XMLNode childNode			= xmlManager.GetNode(node, "textfield");
		if(childNode != null)
		{
			textfieldProfileName	= xmlManager.GetString(childNode, "profilename");
		}
		
		_renderParamsProgramTable.SetNameProfileName(textfieldProfileName);
	}

	private void InitOverlay(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;

		// Stretched 1x1 textures work as solid colours. The fill uses the overlay colour at alpha
		// 0.2 and the border uses the full colour.
		Texture2D textureOverlay		= new Texture2D(1,1);
		Texture2D textureOverlayBorder	= new Texture2D(1,1);

		string timeIndicatorStyle		= string.Empty;
		Vector2 timeIndicatorSize		= Vector2.zero;

		XMLNode overlayNode				= xmlManager.GetNode(node, "overlay");
		if(overlayNode != null)
		{
			Color overlayColor			= xmlManager.GetColor(overlayNode, "color");
			textureOverlay.SetPixel(0,0, new Color(overlayColor.r, overlayColor.g, overlayColor.b, 0.2f));
			// Apply uploads the SetPixel change; without it the texture keeps its initial
			// contents.
			textureOverlay.Apply();

			textureOverlayBorder.SetPixel(0,0, overlayColor);
			textureOverlayBorder.Apply();

			XMLNode timeIndicatorNode	= xmlManager.GetNode(overlayNode, "arrow");
			if(timeIndicatorNode != null)
			{
				timeIndicatorStyle		= xmlManager.GetString(timeIndicatorNode, "style");

				XMLNode sizeNode		= xmlManager.GetNode(timeIndicatorNode, "size");
				if(sizeNode != null)
				{
					string[] sizeProps	= new string[2];
					sizeProps[0]		= xmlManager.GetString(sizeNode, "x");
					sizeProps[1]		= xmlManager.GetString(sizeNode, "y");

					sizeProps[0]		= ParseScreenWidthPercentageValue(sizeProps[0]);
					sizeProps[1]		= ParseScreenHeightPercentageValue(sizeProps[1]);

					// Both size values are parsed after screen-percentage conversion using the
					// invariant culture, so '.' is the decimal separator. A non-numeric result
					// aborts Init with a ModuleException.
					if(! float.TryParse(sizeProps[0], NumberStyles.Float, CultureInfo.InvariantCulture, out timeIndicatorSize.x))
					{
                        throw new ModuleException("% is not supported for timeIndicator-size-x Line: " + sizeNode.LineNumber);
                    }
					
					if(! float.TryParse(sizeProps[1], NumberStyles.Float, CultureInfo.InvariantCulture, out timeIndicatorSize.y))
					{
                        throw new ModuleException("% is not supported for timeIndicator-size-y Line: " + sizeNode.LineNumber);
                    }
				}
			}
		}
		
		_renderParamsProgramTable.SetTextureOverlay(textureOverlay);
		_renderParamsProgramTable.SetTextureOverlayBorder(textureOverlayBorder);
		_renderParamsProgramTable.SetSizeTimeIndicator(timeIndicatorSize);
		_renderParamsProgramTable.SetStyleTimeIndicator(timeIndicatorStyle);
	}

	private void InitShowList(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;

		string strStyleNormal		= string.Empty;
		string strStyleError		= string.Empty;
		string strIconOnRecord		= string.Empty;
		
		string strErrorInfo			= string.Empty;

		XMLNode showNode			= xmlManager.GetNode(node, "show");
		if(showNode != null)
		{
			strStyleNormal			= xmlManager.GetString(showNode, "stylenormal");
			strStyleError			= xmlManager.GetString(showNode, "styleerror");
			strIconOnRecord			= xmlManager.GetString(showNode, "icononrecord");
			// The width string is kept for CalculateSizes, which scales it by this module's width.
			_widthShowList			= xmlManager.GetString(showNode, "width");
			strErrorInfo			= xmlManager.GetString(showNode, "errorMessage");

			// The panel count goes through the width parser and is then read as an int, so a
			// fractional result fails int.TryParse and throws. Without a show node the count stays
			// 1.
			string errorWidth		= xmlManager.GetString(showNode, "errorPanelCount");
			errorWidth				= ParseScreenWidthPercentageValue(errorWidth);
			if(!int.TryParse(errorWidth, out _showErrorPanelCount))
			{
				throw new ModuleException("errorWidth " + errorWidth + " not in correct format. Line " + showNode.LineNumber);
			}
		}

		// This is integer arithmetic until the assignment: at 4 px/min with 7 panels, 6240 / 7
		// gives 891 px, with the remainder dropped. A count of 0 throws DivideByZeroException.
		_showErrorLabelWidth		= 1560 * _pixelPerMinute / _showErrorPanelCount;

		_renderParamsProgramTable.SetStyleShowOnRecord(strIconOnRecord);
		_renderParamsProgramTable.SetShowErrorMessage(strErrorInfo);
		_renderParamsProgramTable.SetStyleShowListNormal(strStyleNormal);
		_renderParamsProgramTable.SetStyleShowListError(strStyleError);
	}

	private void InitChannelList(XMLNode node)
	{
		XMLPropertyManager xmlManager	= XMLPropertyManager.getInstance;

		string strStyleNormal			= string.Empty;
		string strStyleLive				= string.Empty;
		string strLabelStyle			= string.Empty;

		XMLNode channellistNode			= xmlManager.GetNode(node, "channellist");
		if(channellistNode != null)
		{
			strStyleNormal				= xmlManager.GetString(channellistNode, "stylenormal");
			strStyleLive				= xmlManager.GetString(channellistNode, "iconlive");
			// Width and entry height are kept as raw strings for CalculateSizes. labelwidth is
			// parsed here, and Init fails if it is not numeric.
			_widthChannelList			= xmlManager.GetString(channellistNode, "width");
			_strEntryHeight				= xmlManager.GetString(channellistNode, "entryheight");

			string labelWidth			= xmlManager.GetString(channellistNode, "labelwidth");
			labelWidth					= ParseScreenWidthPercentageValue(labelWidth);
			if(! float.TryParse(labelWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out _labelNumerationWidth))
			{
				throw new ModuleException("labelwitdh " + labelWidth + " not in correct format. Line " + channellistNode.LineNumber);
			}

			strLabelStyle				= xmlManager.GetString(channellistNode, "labelstyle");
		}

		_renderParamsProgramTable.SetStyleChannelLive(strStyleLive);
		_renderParamsProgramTable.SetLabelNumerationStyle(strLabelStyle);
		_renderParamsProgramTable.SetStyleChannelListEntry(strStyleNormal);
		_renderParamsProgramTable.SetLabelNumerationWidth(_labelNumerationWidth);
	}

	private void InitScrollBarHorizontal(XMLNode node)
	{
		XMLPropertyManager xmlManager	= XMLPropertyManager.getInstance;

		string horScrollbarStyle		= string.Empty;

		XMLNode horscrollbarNode		= xmlManager.GetNode(node, "horizontalscrollbar");
		if(horscrollbarNode != null)
		{
			horScrollbarStyle			= xmlManager.GetString(horscrollbarNode, "style");

			XMLNode scrollbarOffsetNode	= horscrollbarNode.GetNode("scrollbaroffset");
			if(scrollbarOffsetNode != null)
			{
				string scrollbarOffset	= xmlManager.GetString(scrollbarOffsetNode);
				string parsedOffset		= ParseScreenHeightPercentageValue(scrollbarOffset);
				float offset;
				if(! float.TryParse(parsedOffset, NumberStyles.Float, CultureInfo.InvariantCulture, out offset))
				{
					throw new ModuleException("horizontal scrollbaroffset " + scrollbarOffset + " not a number. Line: " + scrollbarOffsetNode.LineNumber);
				}
			}

			// The style's fixed height is reserved below the channel list in CalculateSizes and
			// SetOuterScrollValue. An unknown style leaves the previous height in place.
			GUIStyle gSty				= StyleLibrary.Instance.GetGUIStyle(horScrollbarStyle);
			if(gSty != null)
			{
				_scrollbarHorHeight		= gSty.fixedHeight;
			}
		}
		
		_renderParamsProgramTable.SetStyleScrollbarHorizontal(horScrollbarStyle);
	}
	
	private void InitScrollBarVertical(XMLNode node)
	{
		XMLPropertyManager xmlManager	= XMLPropertyManager.getInstance;

		string verScrollbarStyle		= string.Empty;

		XMLNode verscrollbarNode		= xmlManager.GetNode(node, "verticalscrollbar");
		if(verscrollbarNode != null)
		{
			verScrollbarStyle			= xmlManager.GetString(verscrollbarNode, "style");

			XMLNode scrollbarOffsetNode	= verscrollbarNode.GetNode("scrollbaroffset");
			if(scrollbarOffsetNode != null)
			{
				string scrollbarOffset	= xmlManager.GetString(scrollbarOffsetNode);
				string parsedOffset		= ParseScreenHeightPercentageValue(scrollbarOffset);
				float  offset;
				if(! float.TryParse(parsedOffset, NumberStyles.Float, CultureInfo.InvariantCulture, out offset))
				{
					throw new ModuleException("vertical scrollbaroffset " + scrollbarOffset + " not a number. Line: " + scrollbarOffsetNode.LineNumber);
				}
			}
		}
		
		_renderParamsProgramTable.SetStyleScrollbarVertical(verScrollbarStyle);
	}

	private void InitTimeline(XMLNode node)
	{
		XMLPropertyManager xmlManager 	= XMLPropertyManager.getInstance;

		string strStylePinSmall 		= string.Empty;
		string strStylePinBig 			= string.Empty;

		float pixelPerSecond			= 0f;
		float textHeight				= 0f;

		string timelineFont				= string.Empty;

		XMLNode childnode				= xmlManager.GetNode(node, "timeline");
		// Everything below runs only with a timeline node; without one, _pixelPerMinute and the
		// view width keep their earlier values.
		if(childnode != null)
		{
			strStylePinSmall			= xmlManager.GetString( childnode, "stylepinsmall" );
			strStylePinBig				= xmlManager.GetString( childnode, "stylepinbig" );
			
			string strPixelPerMinute	= xmlManager.GetString(childnode, "pixelperminute");
			strPixelPerMinute			= ParseScreenHeightPercentageValue(strPixelPerMinute);
			if(! float.TryParse(strPixelPerMinute, NumberStyles.Float, CultureInfo.InvariantCulture, out pixelPerSecond))
			{
				throw new ModuleException("timline-totalheight " + strPixelPerMinute + " not in correct format. Line " + childnode.LineNumber);
			}

			string strHeightTimeline	= xmlManager.GetString(childnode, "totalheight");
			strHeightTimeline			= ParseScreenHeightPercentageValue(strHeightTimeline);
			if(! float.TryParse(strHeightTimeline, NumberStyles.Float, CultureInfo.InvariantCulture, out _heightTimeline))
			{
				throw new ModuleException("timline-totalheight " + strHeightTimeline + " not in correct format. Line " + childnode.LineNumber);
			}

			string strHeightText		= xmlManager.GetString(childnode, "textheight");
			strHeightText				= ParseScreenHeightPercentageValue(strHeightText);
			if(! float.TryParse(strHeightText, NumberStyles.Float, CultureInfo.InvariantCulture, out textHeight))
			{
				throw new ModuleException("timline-textheight " + strHeightText + " not in correct format. Line " + childnode.LineNumber);
			}

			timelineFont				= xmlManager.GetString(childnode, "timelinefontstyle");
			
			// Rounding makes every minute a whole number of pixels. For example, 3.6 becomes 4 and
			// the view width becomes 1560 * 4 = 6240 px.
			int pixelPerMinuteInt		= Mathf.RoundToInt(pixelPerSecond);
			_pixelPerMinute				= pixelPerMinuteInt;
			_viewRect.width				= _timelineWidth * pixelPerMinuteInt;
			_renderParamsProgramTable.SetPixelPerMinute(pixelPerMinuteInt);
		
			_renderParamsProgramTable.SetStyleTimelinePinSmall(strStylePinSmall);
			_renderParamsProgramTable.SetStyleTimelinePinBig(strStylePinBig);
			_renderParamsProgramTable.SetTimelineFontStyle(timelineFont);
			_renderParamsProgramTable.SetHeightTimelineText(textHeight);
		}
	}

	private void InitFocusStyle(XMLNode node)
	{
		XMLPropertyManager xmlManager = XMLPropertyManager.getInstance;

		string strFocusStyle = string.Empty;

		// focusStyle is required: a missing tag aborts Init.
		if(xmlManager.hasTag(node, "focusStyle"))
		{
			strFocusStyle = (xmlManager.GetString(node, "focusStyle"));
		}
		else
		{
			throw new TagNotFoundException("Tag missing: <focusStyle> Line: " + node.LineNumber);
		}
		
		_renderParamsFocusTexture.SetStyle(strFocusStyle);
	}

	/// <summary>
	/// Returns at once while the GameObject is inactive in the hierarchy. This also leaves _visible
	/// unset, so EPG signals received meanwhile are ignored.
	/// </summary>
	public override void Paint (LayoutEngine layout)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		_visible = true;
		base.Paint (layout);

		// The first paint fetches the program, which also runs CalculateSizes from SizeReal, and
		// records SizeReal as the scroller's click area.
		if(_bFirstPaint)
		{
			GetCurrentProgram();
			InitIcons(_node);

			_bFirstPaint = false;
			_scrollInfo.vClickSize = SizeReal;
		}

		// The flag is cleared before the fetch, so a signal that arrives during the fetch requests
		// one more refetch.
		if(_bUpdateProgram)
		{
			_bUpdateProgram = false;
			GetCurrentProgram();
		}

		// After a fetch, the scroll area takes the new content size from _viewRect.
		if(_bSetScrollAreaSize)
		{
			_scrollInfo.vAreaSize = new Vector2(_viewRect.width, _viewRect.height);
			_bSetScrollAreaSize = false;
		}

		// Only an enabled module updates the scroller, but positions are pushed every frame: y
		// goes to the outer (channel) scroll and x goes to the inner (timeline) scroll.
		if(_enabled)
		{
			GUIScrollHelper.Instance.UpdateScroller(ref _scrollInfo);
		}
		_renderParamsProgramTable.SetScrollPositionOuter(new Vector2(0f, _scrollInfo.vScrollPosition.y));
		_renderParamsProgramTable.SetScrollPositionInner(new Vector2(_scrollInfo.vScrollPosition.x, 0f));
		
		// The date label uses the German culture, so day names and the dd.MM.yyyy order are fixed
		// whatever the device's settings are.
		_curTime			= System.DateTime.Now;
		System.DateTime now	= _curTime.Add(_timeOffset);
		string currentTime	= now.ToString("ddd dd.MM.yyyy", CultureInfo.CreateSpecificCulture("de-DE"));

		// set the current time
		_renderParamsProgramTable.SetDisplayTime(currentTime);

		layout.AddLayoutElement(Parent, LayoutName, "programTable", LayoutParams, _renderParamsProgramTable, new LayoutObject.LayoutInfoCallback(OnLayoutInfo));

		// The focus image is added only while the module is not active.
		if(!IsActive())
		{
			layout.AddLayoutElement(Parent, LayoutName+"_focused", "image", _paramsFocus, _renderParamsFocusTexture, null);
		}

		// Once a value component is attached, SetDataBaseValue is called on every Paint.
		if(_valueComponent != null)
		{
			_valueComponent.SetDataBaseValue();
		}
	}

	protected override void SetOffset (Transform trans)
	{
		_renderParamsProgramTable.SetOffset(trans);
		_renderParamsFocusTexture.SetOffset(trans);
	}

	public override void OnSetRenderPriority (int nRenderPriority)
	{
		_renderParamsProgramTable.SetRenderPriority(nRenderPriority);
	}

	protected override void SetTransformAnchor (int anchor)
	{
		_renderParamsProgramTable.SetTransformAnchor(anchor);
	}

	public override void SetLayer (int layer)
	{
		_renderParamsProgramTable.SetLayer(layer);
	}

	public override void SetPhase (bool phase)
	{
		base.SetPhase (phase);
		_renderParamsProgramTable.SetPhase(phase);
	}

	public override void SetFocus()
	{
		base.SetFocus();
		_renderParamsFocusTexture.SetFocus(true);
	}
	
	/// <summary>
	/// Clearing focus also sets the focused show id to -1, so the table draws no highlighted show.
	/// </summary>
	public override void RemoveFocus()
	{
		base.RemoveFocus();
		_renderParamsFocusTexture.SetFocus(false);
		_focusedShowId	= -1;
		_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
	}

	public void SetValueInVC(object value)
	{
		// Null values are ignored, as well as a missing component.
		if(_valueComponent != null && value != null)
		{
			_valueComponent.SetValue(value);
		}
	}

	/// <summary>
	/// A null value converts to 0. Any value Convert.ToInt32 rejects, by format, overflow or cast,
	/// is dropped silently. The result is stored as the selected index, which Activate resets to 0.
	/// </summary>
	public void UpdateValue(object value)
	{
		int showId			= 0;
		try 
		{
			showId			= Convert.ToInt32(value);
		}
		catch (Exception)
		{
			return;
		}
		_selectedShowIndex	= showId;
	}

	public void SetValueComponent(ValueComponent comp)
	{
		_valueComponent	= comp;
	}

	public string GetSceneName()
	{
		return _ReferingScene.Name;
	}

	/// <summary>
	/// The renderer reports which scroll part changed: "inner" sets x, "outer" sets y, "position"
	/// sets the view position and "scrollbar_width" sets the click offset. Any other key is
	/// ignored.
	/// </summary>
	public void SetScrollValue(KeyValuePair<string, Vector2> value)
	{
		if(value.Key.Equals("inner"))
		{
			_scrollInfo.vScrollPosition.x = value.Value.x;
		}
		else if(value.Key.Equals("outer"))
		{
			_scrollInfo.vScrollPosition.y = value.Value.y;
		}
		else if(value.Key.Equals("position"))
		{
			_scrollInfo.vViewPosition = value.Value;
		}
		else if(value.Key.Equals("scrollbar_width"))
		{
			_scrollInfo.vClickOffset = value.Value;
		}
	}

	/// <summary>
	/// A click is ignored while the scroller reports a drag, so dragging across the list is not
	/// taken as a selection. Otherwise, scroll momentum is stopped, click handler 0 fires and the
	/// show id is written to the variable database.
	/// </summary>
	public void ShowsClickHandler(ZenlaraEPG.ShowInfo showInfo)
	{
		if(!_scrollInfo.bIsScrolling)
		{
			_scrollInfo.bScrollStarted	= false;
			_scrollInfo.vScrollVelocity = Vector2.zero;

			base.ClickHandler(0);
			VariableDatabase.getInstance.SetValue(_varShowID, showInfo.showid);
		}
	}

	/// <summary>
	/// Builds a fresh dictionary and assigns it to _shows only at the end. Meanwhile the loading
	/// flag makes Activate and ProcessInput return early.
	/// </summary>
	public void GetCurrentProgram()
	{
		_renderParamsProgramTable.SetProgramTableIsLoading(true);
		Dictionary<string, EpgDataStruct> showInfoDict = new Dictionary<string, EpgDataStruct>();

		// get the user settings (include all bought and premium channels)
		// get channels of user profile
		List<ProfileEntry> channelList			= ZenlaraBackend.getInstance.User.GetProfileChannelList();
		_channelCount							= 0;

		// get time span of epg information
		// get [-1day + actual date]
		System.DateTime currentTime				= _curTime.Add(_timeOffset);
		// Only the date parts of these plus-or-minus one day times are kept. For any shown time on
		// day D, the window therefore spans the same 27 hours, from the evening before D to just
		// after D ends.
		System.DateTime temptimestart			= currentTime.Subtract(new TimeSpan(1,0,0,0));
		System.DateTime temptimestop			= currentTime.Add(new TimeSpan(1,0,0,0));

		// hour start = 22:30
		// hour stop = 1:30
		// hour start = hour start minus 1 day and hour stop plus 1 day
		temptimestart		= new System.DateTime(temptimestart.Year, temptimestart.Month, temptimestart.Day, 22, 30, 0);
		temptimestop		= new System.DateTime(temptimestop.Year, temptimestop.Month, temptimestop.Day, 1, 30, 0);

		// get the record list to compare with channel names
		Dictionary<string, ZenlaraRecorder.ShowInfo > recordList		= ZenlaraBackend.getInstance.Recorder.GetRecordings();

		// The live list is refreshed only when it is empty. It is then read once and used for
		// every row's bIsLive.
		if(ZenlaraBackend.getInstance.Channels.LiveChannels.Count == 0)
		{
			ZenlaraBackend.getInstance.Channels.RefreshLiveChannelsList();
		}

		// for "normal" bought channels
		List<int> liveChannelIdList		= ZenlaraBackend.getInstance.Channels.LiveChannels;

		foreach(ProfileEntry pEntry in channelList)
		{
			string channelName						= pEntry.ChannelName;
			// Channels with an empty name are skipped and do not count toward _channelCount.
			if(channelName.Length == 0)
			{
				continue;
			}

			// Incremented before any placeholder for this channel is built, so placeholder ids use
			// this channel's 1-based position.
			_channelCount++;

			int currentChannelId					= pEntry.ChannelId;
			bool isBookable							= ZenlaraBackend.getInstance.Channels.IsBookable(currentChannelId);
			bool isLiveChannel						= ZenlaraBackend.getInstance.Channels.IsLiveChannelWithID(currentChannelId);
			
			// request epg data
			List<ShowInfo> epgData					= ZenlaraBackend.getInstance.EPG.GetShowInfo(currentChannelId, temptimestart, temptimestop);
			if(epgData.Count > _maxEntries)
			{
				_maxEntries							= epgData.Count;
			}

			bool isLiveChannelById					= liveChannelIdList.Contains(currentChannelId);
			EpgDataStruct epgDataStruct				= new EpgDataStruct(isLiveChannelById);

			// A bookable channel that is not live shows only placeholder panels with a booking
			// message; its EPG data is not displayed.
			if(isBookable && !isLiveChannel)
			{
				FillWithFakeButtons(ref epgDataStruct, temptimestart, "Bitte buchen Sie diesen Sender.");
			}
			else
			{
				foreach(ShowInfo showInfo in epgData)
				{
					bool bIsOnRecord					= false;
					// The recording flag comes from a linear scan, by show id, over all recordings
					// for each show.
					foreach(KeyValuePair<string, ZenlaraRecorder.ShowInfo> record in recordList)
					{
						ZenlaraRecorder.ShowInfo info	= record.Value;
						if(info.showid == showInfo.showid)
						{
							bIsOnRecord					= true;           
							break;
						}
					}

					// the check if this show should be displayed is inside the ShowInfo constructor
					// -> a show can be partly outside the bounds
					epgDataStruct.AddShowData(new ShowDataStruct(showInfo, bIsOnRecord));
				}

				// fill with no info buttons
				if(epgDataStruct.Shows.Count == 0)
				{
					// An empty EPG result still yields placeholder panels for the row.
					FillWithFakeButtons(ref epgDataStruct, temptimestart, "Not available.");
				}
			}

			// sort the event info list
			epgDataStruct.Shows.Sort(delegate(ShowDataStruct x, ShowDataStruct y) {return System.DateTime.Compare(x.ShowInfo.startdate, y.ShowInfo.startdate);});

			// fill the list with fake entries
			System.DateTime lastTime	= temptimestart;
			// newList is a copy created at the first gap, because adding to Shows while
			// enumerating it would throw. For example, with the window starting at 22:30 and the
			// first show at 02:00, the gap gets placeholders 22:30–00:30 (capped at 7200 s) and
			// 00:30–02:00. Nothing is added after the last show.
			List<ShowDataStruct> newList= null;
			bool insertedFakeData		= false;
			double minTimeDifference	= 60; // only create a fake entry after at least x seconds difference

			foreach(ShowDataStruct entry in epgDataStruct.Shows)
			{
				double diff				= entry.ShowInfo.startdate.Subtract(lastTime).TotalSeconds;
                // create a new entry if there is enough place
                if( diff > minTimeDifference) // differenz größer als was der fake impliziert
				{
					// create the new list on the first gap
					if(newList == null)
					{
						newList			= new List<ShowDataStruct>(epgDataStruct.Shows); 
					}

					System.DateTime newLastTime	= DateTime.MinValue;

					// GetFakeEntry caps each placeholder at 7200 seconds, and the loop adds
					// placeholders until the remaining gap is 60 seconds or less.
					ShowDataStruct info			= GetFakeEntry(lastTime, entry.ShowInfo.startdate, "Not available", 7200);
                    newLastTime					= info.ShowInfo.enddate;
					newList.Add(info);

                    while ((entry.ShowInfo.startdate.Subtract(newLastTime).TotalSeconds > minTimeDifference))
                    {
                        info                    = GetFakeEntry(newLastTime, entry.ShowInfo.startdate, "Not available", 7200);
                        newLastTime				= info.ShowInfo.enddate;
						newList.Add(info);
                    }
					insertedFakeData			= true;
				}

				// lastTime follows each show's end, so a show that overlaps its predecessor gives
				// a negative gap and adds nothing.
				lastTime = entry.ShowInfo.enddate;
			}

			// set the new show list
			if(insertedFakeData)
			{
				// The placeholders were appended at the end of the copy, so it is sorted again.
				newList.Sort(delegate(ShowDataStruct x, ShowDataStruct y) {return System.DateTime.Compare(x.ShowInfo.startdate, y.ShowInfo.startdate);});
				epgDataStruct.Shows	= newList;
			}

			// Dictionary.Add throws ArgumentException if two profile entries share a channel name.
			showInfoDict.Add(channelName, epgDataStruct);
		}

		// CalculateSizes needs the new _channelCount for the list height, and the outer scroll is
		// reset to the top.
		CalculateSizes();
		_renderParamsProgramTable.SetScrollPositionOuter(new Vector2(0f, 0f));

		_renderParamsProgramTable.SetShows(showInfoDict);
		_renderParamsProgramTable.SetTimelineStart(temptimestart);

		_shows = showInfoDict;

		_bSetScrollAreaSize = true;

		_renderParamsProgramTable.SetProgramTableIsLoading(false);
	}

	private void FillWithFakeButtons(ref EpgDataStruct epgData, System.DateTime start, string content)
	{
		// It adds fillCount+1 panels of equal length, each cut to whole minutes.
		// _showErrorLabelWidth is set in InitShowList and again in CalculateSizes.
		int fillCount				= _showErrorPanelCount;
		// This value is a panel length in seconds: width / px-per-minute * 60. For example, 2080
		// px at 4 px/min gives 31200 s (8 h 40 min), and with 3 panels the 4 entries cover 34 h 40
		// min from start.
		float minutesPerPanel		= _showErrorLabelWidth / _pixelPerMinute * 60;

		System.DateTime startDate	= start;

		for(int i = 0; i < fillCount + 1; i++)
		{
			ShowInfo info		= new ShowInfo();
			info.startdate		= new DateTime(startDate.Year,startDate.Month,startDate.Day,startDate.Hour,startDate.Minute,0);
			info.title			= content;

			// hash the start and the channel -> is an unique id
			int startTimeSeconds			= (int)info.startdate.Subtract(new DateTime(1970,1,1)).TotalSeconds;
			info.showid			= PerfectlyHashThem(startTimeSeconds, _channelCount);
			info.content		= "fake";

			System.DateTime dur	= startDate.Add( new System.TimeSpan(0,0,Mathf.RoundToInt(minutesPerPanel)) );
			info.enddate		= new DateTime(dur.Year,dur.Month,dur.Day,dur.Hour,dur.Minute,0);
			
			ShowDataStruct data	= new ShowDataStruct(info, false, false);
			epgData.AddShowData(data);

			startDate			= startDate.Add( new System.TimeSpan(0,0,Mathf.RoundToInt(minutesPerPanel)) );
		}
	}

	/// <summary>
	/// A maxLengthSeconds of -1 means no cap. Otherwise the end is cut to start plus the cap: a
	/// 22:30–02:00 gap with 7200 s ends at 00:30. The content "fake" is what ValidateShowInfo
	/// checks.
	/// </summary>
	private ShowDataStruct GetFakeEntry(System.DateTime startDate, System.DateTime endTime, string title, int maxLengthSeconds = -1)
	{
		ShowInfo info			= new ShowInfo();
		System.DateTime newEnd	= endTime;
		if(maxLengthSeconds != -1)
		{
			if(endTime.Subtract(startDate).TotalSeconds > maxLengthSeconds)
			{
				newEnd			= startDate.Add(new System.TimeSpan(0,0,maxLengthSeconds));
			}
		}
		info.startdate			= startDate;
		info.enddate			= newEnd;
		info.content			= "fake";
		info.title				= title;

		// hash the startdate -> is an unique id
		int startTimeSeconds	= (int)info.startdate.Subtract(new DateTime(1970,1,1)).TotalSeconds;
		info.showid				= PerfectlyHashThem(startTimeSeconds, _channelCount);

		return new ShowDataStruct(info, false, false);
	}

	/// <summary>
	/// The offset is chosen so that _curTime plus the offset equals absolute. Only the day-of-month
	/// is compared. A difference refetches and returns true, which tells callers that stored show
	/// indexes no longer match the rebuilt lists. The timeline scroll moves to the new time in
	/// every case.
	/// </summary>
	public bool SetTimeAbsolute(System.DateTime absolute)
	{
		bool rebuildRequired					= false;

		TimeSpan offset							= absolute.Subtract(_curTime);
		// detect date change
		DateTime current						= _curTime.Add(_timeOffset);

		_timeOffset								= offset;

		DateTime newAbsolute					= _curTime.Add(_timeOffset);

		// query new shows if required
		if(current.Day != newAbsolute.Day)
		{
			GetCurrentProgram();
			// signal that the index is no longer valid
			rebuildRequired						= true;
		}

		SetInnerScrollValue();

		return rebuildRequired;
	}

	/// <summary>
	/// Works like SetTimeAbsolute, but adds relative to the current offset instead of replacing it.
	/// </summary>
	public bool SetTimeRelative(System.TimeSpan relative)
	{
		bool rebuildRequired				= false;

		// detect date change
		DateTime current					= _curTime.Add(_timeOffset);

		_timeOffset							+= relative;

		DateTime newAbsolute				= _curTime.Add(_timeOffset);

		// query new shows if required
		if(current.Day != newAbsolute.Day)
		{
			GetCurrentProgram();
			// signal that the index is no longer valid
			rebuildRequired					= true;
		}

		SetInnerScrollValue();

		return rebuildRequired;
	}

	/// <summary>
	/// Returns the shown time to real time, refetching if that changes the day-of-month.
	/// </summary>
	public bool SetTimeNow()
	{
		bool rebuildRequired				= false;

		// detect date change
		DateTime current					= _curTime.Add(_timeOffset);

		_timeOffset							= TimeSpan.Zero;

		DateTime newAbsolute				= _curTime.Add(_timeOffset);

		// query new shows if required
		if(current.Day != newAbsolute.Day)
		{
			GetCurrentProgram();
			// signal that the index is no longer valid
			rebuildRequired					= true;
		}

		SetInnerScrollValue();

		return rebuildRequired;
	}

	/// <summary>
	/// Focuses the first channel that has shows, then the show that overlaps most with the minute
	/// after the shown time. If nothing overlaps, the index comes back as 0 and GetShowId focuses
	/// the first show. The timeline then jumps to that show's start, and the channel list scrolls
	/// it into view.
	/// </summary>
	public override void Activate()
	{
		// if the epg data is currently loaded -> do nothing
		if(_renderParamsProgramTable.GetProgramTableIsLoading())
		{
			return;
		}

		base.Activate();

		_focusedChannelIndex				= GetFirstFilledChannel();
		_focusedChannelIndex				= CheckChannelIndex(_focusedChannelIndex);
		_renderParamsProgramTable.SetFocusedChannelIndex(_focusedChannelIndex);

		_focusedShowIndex					= 0;
		_selectedShowIndex					= 0;

		// get the first selected show
		DateTime current					= _curTime.Add(_timeOffset);
		DateTime oneMinute					= current.Add(new TimeSpan(0, 1, 0));
		// for that channel index get the show which covers the most time of the range
		ShowInfo covering					= GetOverlappingShow(_focusedChannelIndex, current, oneMinute, out _focusedShowIndex);

		ShowInfo showInfo;
		_focusedShowId						= GetShowId(_focusedChannelIndex, ref _focusedShowIndex, out showInfo);
		_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
		VariableDatabase.getInstance.SetValue(_varShowID, _focusedShowId);
		
		// scroll the timeline to the first selected entry
		SetTimeAbsolute(showInfo.startdate);
		// set the scroll of the programlist to the first selected entry
		SetOuterScrollValue();
	}
	
	/// <summary>
	/// Each move updates the focused id in three places: this class, the renderer and the variable
	/// database.
	/// </summary>
	public void ProcessInput(string button)
	{
		// if the epg data is currently loaded -> do nothing
		if(_renderParamsProgramTable.GetProgramTableIsLoading())
		{
			return;
		}

		switch(button)
		{
		case "ok":
			// that show is completely outside the valid range of its channel
			// possible for anything but live
			if(!_currentShowInvalid)
			{
				ShowInfo showInfo;
				TryGetShowOfChannel(_focusedShowId, _focusedChannelIndex, out showInfo);
				ShowsClickHandler(showInfo);
			}
			break;
		case "down":
			ShowInfo nextCurrentShow;
			if(TryGetShowOfChannel(_focusedShowId, _focusedChannelIndex, out nextCurrentShow))
			{
				// Down picks the show in the next channel that overlaps the current show's time
				// range the most.
				int nextChannel		= _focusedChannelIndex + 1;
				nextChannel			= CheckChannelIndex(nextChannel);
				
				int selectedShowIndex;
				ShowInfo showInfo	= GetOverlappingShow(nextChannel, nextCurrentShow.startdate, nextCurrentShow.enddate, out selectedShowIndex);
				int newIndex		= nextChannel;
				// An index of 0 without an overlap of the first show means "no overlap found", and
				// the search moves on to further channels until the last channel is reached.
				while(selectedShowIndex == 0 && !OverlapsFirstShow(newIndex, nextCurrentShow.startdate, nextCurrentShow.enddate))
				{
					// at the end -> stop
					if(newIndex == _shows.Count - 1)
					{
						break;
					}
					newIndex++;
					showInfo		= GetOverlappingShow(newIndex, nextCurrentShow.startdate, nextCurrentShow.enddate, out selectedShowIndex);
				}
				_renderParamsProgramTable.SetFocusedChannelIndex(newIndex);

				// next channel has still a fake element
				_focusedChannelIndex	= newIndex;
				bool valid				= ValidateShowInfo(showInfo);
				_currentShowInvalid		= !valid;
				_renderParamsProgramTable.SetEmptyRowFocused(!valid);
				_focusedShowId			= showInfo.showid;
				_focusedShowIndex		= selectedShowIndex;
				_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
				VariableDatabase.getInstance.SetValue(_varShowID, _focusedShowId);

				// If jumping to the show's start crosses a day, the lists were rebuilt, and the
				// index is looked up again from the id.
				if(SetTimeAbsolute(showInfo.startdate))
				{
					_focusedShowIndex	= GetListIndexByShowId(_focusedShowId, _focusedChannelIndex);
				}			
			}
			// The vertical scroll is adjusted even when the focused show was not found in its
			// channel.
			SetOuterScrollValue();
			break;
		case "up":
			ShowInfo previousCurrentShow;
			if(TryGetShowOfChannel(_focusedShowId, _focusedChannelIndex, out previousCurrentShow))
			{
				int previousChannel	= _focusedChannelIndex - 1;
				previousChannel		= CheckChannelIndex(previousChannel);
				
				int selectedShowIndex;
				ShowInfo showInfo	= GetOverlappingShow(previousChannel, previousCurrentShow.startdate, previousCurrentShow.enddate, out selectedShowIndex);
				int newIndex		= previousChannel;
				// An index of 0 without an overlap of the first show means "no overlap found", and
				// the search moves on to further channels until channel 0 is reached.
				while(selectedShowIndex == 0 && !OverlapsFirstShow(newIndex, previousCurrentShow.startdate, previousCurrentShow.enddate))
				{
					// at the beginning -> stop
					if(newIndex == 0)
					{
						break;
					}
					newIndex--;
					showInfo		= GetOverlappingShow(newIndex, previousCurrentShow.startdate, previousCurrentShow.enddate, out selectedShowIndex);
				}
				_renderParamsProgramTable.SetFocusedChannelIndex(newIndex);

				_focusedChannelIndex	= newIndex;
				bool valid				= ValidateShowInfo(showInfo);
				// next channel has still a fake element
				_currentShowInvalid		= !valid;
				_renderParamsProgramTable.SetEmptyRowFocused(!valid);
				_focusedShowId			= showInfo.showid;
				_focusedShowIndex		= selectedShowIndex;
				_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
				VariableDatabase.getInstance.SetValue(_varShowID, _focusedShowId);
				
				if(SetTimeAbsolute(showInfo.startdate))
				{
					_focusedShowIndex	= GetListIndexByShowId(_focusedShowId, _focusedChannelIndex);
				}	
			}
			SetOuterScrollValue();
			break;
		case "left":
			// GetShowId clamps the index, so at the first show focus stays put; the timeline then
			// jumps to the show's start.
			_focusedShowIndex--;
			ShowInfo showInfoLeft;
			_focusedShowId			= GetShowId(_focusedChannelIndex, ref _focusedShowIndex, out showInfoLeft);
			_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
			VariableDatabase.getInstance.SetValue(_varShowID, _focusedShowId);
			
			// scroll the timeline to the newly selected entry
			if(SetTimeAbsolute(showInfoLeft.startdate))
			{
				_focusedShowIndex	= GetListIndexByShowId(_focusedShowId, _focusedChannelIndex);
			}
			break;
		case "right":
			// At the last show, the clamp keeps focus on it.
			_focusedShowIndex++;
			ShowInfo showInfoRight;
			_focusedShowId			= GetShowId(_focusedChannelIndex, ref _focusedShowIndex, out showInfoRight);
			_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
			VariableDatabase.getInstance.SetValue(_varShowID, _focusedShowId);
			
			// scroll the timeline to the newly selected entry
			if(SetTimeAbsolute(showInfoRight.startdate))
			{
				_focusedShowIndex	= GetListIndexByShowId(_focusedShowId, _focusedChannelIndex);
			}
			break;
		case "menu":
			break;
		case "back":
			// Focus is cleared before deactivating, so the table draws no highlight afterwards.
			_focusedShowId		= -1;
			_renderParamsProgramTable.SetFocusedShowId(_focusedShowId);
			Deactivate();
			break;
		default:
			break;
		}
	}	

	/// <summary>
	/// Widths are assumed to end in one unit character, which is dropped, and the rest is taken as
	/// a percentage of this module's width: "25%" of 1920 gives 480 px.
	/// </summary>
	private void CalculateSizes()
	{
		float showListWidth = 0;
		float channelListWidth = 0;
		Vector2 thisSizeOutters = SizeReal;

		channelListWidth					= Convert.ToSingle(_widthChannelList.Substring(0, _widthChannelList.Length-1))*thisSizeOutters.x/100;
		showListWidth						= Convert.ToSingle(_widthShowList.Substring(0, _widthShowList.Length-1))*thisSizeOutters.x/100;


		// calculate channellist height
		float xOffsetFLoat					= 0;
		if(_strOffsetX[_strOffsetX.Length-1].Equals('%'))
		{
			xOffsetFLoat					= Convert.ToSingle(_strOffsetX.Substring(0, _strOffsetX.Length-1))*thisSizeOutters.x/100;
		}
		else
		{
			xOffsetFLoat					= Convert.ToSingle(ParseScreenWidthPercentageValue(_strOffsetX));
		}
		// Label width is the channel list width minus the numbering label and the x offset: 480 -
		// 60 - 10 = 410.
		float labelWidth					= channelListWidth - _labelNumerationWidth - xOffsetFLoat;

		float yOffset						= 0f;
		if(_strOffsetY[_strOffsetY.Length-1].Equals('%'))
		{
			yOffset							= Convert.ToSingle(_strOffsetY.Substring(0, _strOffsetY.Length-1))*thisSizeOutters.y/100;
		}
		else
		{
			yOffset							= Convert.ToSingle(ParseScreenHeightPercentageValue(_strOffsetY));
		}

		float entryHeight					= 0f;
		if(_strEntryHeight[_strEntryHeight.Length-1].Equals('%'))
		{
			entryHeight						= Convert.ToSingle(_strEntryHeight.Substring(0, _strEntryHeight.Length-1))*thisSizeOutters.y/100;
		}
		else
		{
			entryHeight						= Convert.ToSingle(ParseScreenHeightPercentageValue(_strEntryHeight));
		}

		// With 10 channels, a 60 px entry height and a 4 px gap: 9 * 4 + 10 * 60 = 636. Against an
		// 800 px module with a 100 px timeline and a 20 px scrollbar, Max picks 680, so the
		// content at least fills the visible area.
		float channelListHeight				= (_channelCount - 1) * yOffset;
		channelListHeight					= Mathf.Max( (_channelCount * entryHeight) + channelListHeight, thisSizeOutters.y - _heightTimeline - _scrollbarHorHeight);

		// The timeline width of 1560 * px/min, as InitTimeline sets it, has the x offset added to
		// it.
		_viewRect							= new Rect(0f, 0f, _timelineWidth * _pixelPerMinute + xOffsetFLoat, channelListHeight);

		// Recomputed here in the same way as in InitShowList, so it follows the current
		// _pixelPerMinute.
		_showErrorLabelWidth				= 1560 * _pixelPerMinute / _showErrorPanelCount;

		_renderParamsProgramTable.SetOffsetX			(xOffsetFLoat);
		_offsetYValue									= yOffset;
		_entryHeightValue								= entryHeight;
		_renderParamsProgramTable.SetOffsetY			(yOffset);
		_renderParamsProgramTable.SetSizeChannelListEntry(new Vector2(labelWidth, entryHeight));
		_renderParamsProgramTable.SetSizeChannelList	(new Vector2(channelListWidth, thisSizeOutters.y));
		_renderParamsProgramTable.SetSizeShowList		(new Vector2(showListWidth - xOffsetFLoat, thisSizeOutters.y));
		_renderParamsProgramTable.SetSizeTimeline		(new Vector2(channelListWidth, _heightTimeline));

		_renderParamsProgramTable.SetViewRect			(_viewRect);

		// The view width may have changed, so the timeline scroll is derived again from the shown
		// time.
		SetInnerScrollValue();

		// focus texture
		_renderParamsFocusTexture.Size					= SizeReal;
		// The focus image covers the whole module and is drawn one priority level above it.
		_renderParamsFocusTexture.Position				= GetCurrentPosition();
		_renderParamsFocusTexture.SetRenderPriority		(GetRenderPriority()+1);

		// Starts from a copy of this module's layout params, then sets margins to 0 and uses
		// absolute pixel position and size with every percentage flag off.
		_paramsFocus										= new LayoutParams(LayoutParams);
		_paramsFocus.SetPositioning						("relative");
		_paramsFocus.SetMarginTop						("0");
		_paramsFocus.SetMarginBottom					("0");
		_paramsFocus.SetMarginLeft						("0");
		_paramsFocus.SetMarginRight						("0");
		_paramsFocus.SetRelativeX						(_renderParamsFocusTexture.Position.x.ToString());
		_paramsFocus.SetRelativeY						(_renderParamsFocusTexture.Position.y.ToString());
		_paramsFocus.SetWidth							(_renderParamsFocusTexture.Size.x);
		_paramsFocus.SetHeight							(_renderParamsFocusTexture.Size.y);
		

		_paramsFocus.SetRelativeXPosPercentage			(false);
		_paramsFocus.SetRelativeYPosPercentage			(false);
		_paramsFocus.SetWidthPercentage					(false);
		_paramsFocus.SetHeightPercentage				(false);
	}

	private void SetInnerScrollValue()
	{
		DateTime now					= _curTime.Add(_timeOffset);
		// Only the time of day counts, not the date. At 14:10 this gives 10 + 840 + 30 = 880
		// minutes, which is 3520 px at 4 px/min.
		int pixelMinus					= now.Minute + (now.Hour * 60) + 30;
		float scrollX					= pixelMinus * _pixelPerMinute;
		_scrollInfo.vScrollPosition.x	= scrollX;
	}

	/// <summary>
	/// Scrolls the channel list only when the focused row leaves the visible band. With rows 64 px
	/// apart, row 12 is at 768. With heightEnd 620 and scroll 0, 768 ≥ 620, so the scroll becomes
	/// 148 and the row sits at the bottom. A row above the current scroll becomes the top.
	/// </summary>
	private void SetOuterScrollValue()
	{
		float offsetY	= _offsetYValue;
		float entryH	= _entryHeightValue;
		// subtract the timeline and text -> box size is now visible size
		float heightEnd = SizeReal.y - _heightTimeline - entryH - _scrollbarHorHeight;
		// get the current scroll position
		float scrollEnd = _renderParamsProgramTable.GetCurrentOuterScrollPosition().y;

		float posY		= _focusedChannelIndex * (offsetY + entryH);

		if(posY >= heightEnd + scrollEnd)
		{
			posY					-= heightEnd;
			_scrollInfo.vScrollPosition.y = posY;
		}
		else if(posY <= scrollEnd)
		{
			_scrollInfo.vScrollPosition.y = posY;
		}
	}

	/// <summary>
	/// Clamps to the range 0 to count - 1. With an empty _shows, Min gives -1 and Max raises it to
	/// 0.
	/// </summary>
	private int CheckChannelIndex(int channelIndex)
	{
		channelIndex	= Math.Min(_shows.Count - 1, channelIndex);
		channelIndex	= Math.Max(0, channelIndex);

		return channelIndex;
	}

	/// <summary>
	/// The index is clamped through ref, so the caller's index is corrected too: 5 on a 3-show list
	/// becomes 2. The channel's list must not be empty.
	/// </summary>
	private long GetShowId(int channelIndex, ref int showIndex, out ShowInfo showInfo)
	{
		KeyValuePair<string, EpgDataStruct> currentShowChannel	= _shows.ElementAt(channelIndex);

		showIndex												= Math.Min(currentShowChannel.Value.Shows.Count - 1, showIndex);
		showIndex												= Math.Max(0, showIndex);
		ShowDataStruct showData									= currentShowChannel.Value.Shows[showIndex];
		long showId												= showData.ShowInfo.showid;
		showInfo												= showData.ShowInfo;
		
		return showId;
	}

	/// <summary>
	/// Returns the position of the last matching show, or 0 when no show has the id.
	/// </summary>
	private int GetListIndexByShowId(long showId, int channelIndex)
	{
		int listIndex											= 0;
		KeyValuePair<string, EpgDataStruct> currentShowChannel	= _shows.ElementAt(channelIndex);
		for(int i = 0; i < currentShowChannel.Value.Shows.Count; i++)
		{
			ShowDataStruct showData								= currentShowChannel.Value.Shows[i];
			if(showData.ShowInfo.showid == showId)
			{
				listIndex										= i;
			}
		}

		return listIndex;
	}

	/// <summary>
	/// Overlap is the earlier end minus the later start. Only a strictly larger positive overlap
	/// replaces the pick, so ties keep the earlier show. For a 20:00–21:00 range, 19:30–20:15
	/// overlaps by 15 min and 20:15–21:30 by 45 min, so the second wins. With no positive overlap,
	/// a default ShowInfo and index 0 are returned.
	/// </summary>
	private ShowInfo GetOverlappingShow(int channelIndex, System.DateTime startTime, System.DateTime endTime, out int selectedShowIndex)
	{
		ShowInfo showInfo			= new ShowInfo();
		double lastOverlap			= 0.0;
		int lastSelectedIndex		= 0;

		// get activated channel
		KeyValuePair<string, EpgDataStruct> currentShowChannel = _shows.ElementAt(channelIndex);
		// get its show list
		for(int i = 0; i < currentShowChannel.Value.Shows.Count; i++)
		{
			// compare the left-over part of the show under the timeindicator
			ShowInfo currentShow	= currentShowChannel.Value.Shows[i].ShowInfo;
			System.DateTime minStart= currentShow.startdate;
			System.DateTime maxEnd	= currentShow.enddate;
			System.TimeSpan diff 	= startTime.Subtract(minStart);
			System.DateTime newStart= diff.TotalSeconds > 0.0 ? startTime : minStart;
			System.TimeSpan diff2 	= endTime.Subtract(maxEnd);
			System.DateTime newEnd	= diff2.TotalSeconds > 0.0 ? maxEnd : endTime;

			// assuming start < end
			double newOverlap = newEnd.Subtract(newStart).TotalSeconds;
			if(newOverlap	> lastOverlap)
			{
				showInfo			= currentShow;
				lastOverlap			= newOverlap;
				lastSelectedIndex	= i;
			}
		}

		selectedShowIndex			= lastSelectedIndex;

		return showInfo;
	}

	private bool OverlapsFirstShow(int channelIndex, System.DateTime startTime, System.DateTime endTime)
	{
		List<ShowDataStruct> shows	= _shows.ElementAt(channelIndex).Value.Shows;
		if(shows.Count == 0)
		{
			return false;
		}
		ShowInfo first				= shows[0].ShowInfo;
		// Touching endpoints do not count as an overlap; this separates a real hit on the first
		// show from the 0 that GetOverlappingShow reports for "none".
		return first.startdate < endTime && first.enddate > startTime;
	}

	/// <summary>
	/// Linear search by id. It returns false and a default ShowInfo when the id is absent.
	/// </summary>
	private bool TryGetShowOfChannel(long showId, int channelIndex, out ShowInfo showInfo)
	{
		KeyValuePair<string, EpgDataStruct> currentShowChannel	= _shows.ElementAt(channelIndex);

		showInfo												= new ShowInfo();
		bool found												= false;
		for(int i = 0; i < currentShowChannel.Value.Shows.Count; i++)
		{
			ShowDataStruct currentShow							= currentShowChannel.Value.Shows[i];
			if(currentShow.ShowInfo.showid == showId)
			{
				showInfo										= currentShowChannel.Value.Shows[i].ShowInfo;
				found											= true;
				break;
			}
		}

		return found;
	}

	private bool ValidateShowInfo(ShowInfo info)
	{
		// Placeholders are recognised by their content being exactly "fake".
		return !info.content.Equals("fake");
	}

	/// <summary>
	/// Also returns 0 when no channel has any shows.
	/// </summary>
	private int GetFirstFilledChannel()
	{
		int index		= 0;
		int i			= 0;
		foreach(KeyValuePair<string, EpgDataStruct> entry in _shows)
		{
			if(entry.Value.Shows.Count > 0)
			{
				index	= i;
				break;
			}
			i++;
		}
		return index;
	}
	
	/// <summary>
	/// Each int is first mapped to a non-negative number (0→0, -1→1, 1→2), then the two are paired
	/// and halved. For a=3 and b=2: x=6, y=4, (36+6+4)/2 = 23. The result becomes -z-1 when the
	/// signs differ.
	/// </summary>
	public static long PerfectlyHashThem(int a, int b)
	// given 2 integers (one positive, one negative) output a single
	// number that is unique to these integers
	{
		ulong x = (ulong)((a >= 0) ? 2 * (long)a : -2 * (long)a - 1);
		ulong y = (ulong)((b >= 0) ? 2 * (long)b : -2 * (long)b - 1);
		long z = (long)(((x >= y) ? x * x + x + y : x + y * y) / 2);
		return ((a < 0) && (b < 0)) || ((a >= 0) && (b >= 0)) ? z : -z - 1;
	}

	public void SetUpdateEPGData(int percent)
	{
		// If no Paint ran since the last signal, the signal is dropped.
		if(!_visible)
		{
			return;
		}
		
		// Refetches once progress has grown by at least 25 points, or at 99. The fetch is run by
		// the next Paint on the main thread.
		if(percent - _lastPercent >= 25 || percent == 99)
		{
			_bUpdateProgram	= true;
			_lastPercent 	= percent;
		}

		_visible 			= false;
	}

	/// <summary>
	/// Re-runs the size-dependent Init* steps, and sets _bFirstPaint so the next Paint refetches
	/// and recalculates sizes. The focus style, text field, offsets, fonts and show variable are
	/// not read again.
	/// </summary>
	public override void OnScreenSizeChanged()
	{
		base.OnScreenSizeChanged();

		_bFirstPaint = true;
		InitTimeline(_node);
		InitScrollBarVertical(_node);
		InitScrollBarHorizontal(_node);
		InitChannelList(_node);
		InitShowList(_node);
		InitOverlay(_node);
		InitIcons(_node);
	}
}
