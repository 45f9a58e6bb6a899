/*
 * Holds 2D UI element descriptions as plain data records in one ordered list that a renderer reads
 * later. Each nested record derives from a base record with shared placement and ordering fields,
 * and each subclass constructor stamps its own enum Type so a consumer can switch on Type and cast
 * to the matching subclass. The list and combobox records turn their RenderParamsToggleButton
 * inputs into toggle-button records sized to a shared entry size. Callers fill the outer list with
 * Add, can merge another list into it, and then sort by render priority, or by layer and then
 * priority, before drawing. Clear empties it again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the Displaylist and the operations on it. The nested record classes only carry data and
/// hold no reference back to this class.
/// </summary>
public class GC2dDisplaylist
{
	/// <summary>
	/// The tag that tells a consumer which subclass a DisplaylistObject really is. Each concrete
	/// constructor below sets one of these values, so code that reads Type can safely cast to the
	/// class that set it.
	/// </summary>
	public enum DisplaylistObjectType
	{
		Label,
		Image,
		Button,
		RepeatButton,
		ToggleButton,
		Slider,
		Textfield,
		ScrollList,
		ProgramTable,
		Combobox,
		Progressbar,
        Scrollbox,
		FocusTexture
	};

	/// <summary>
	/// Holds the fields every element shares: placement, drawing order, colour and interaction
	/// flags. A subclass constructor fills only the fields it lists, and any other field keeps its
	/// C# default (zero, false or null).
	/// </summary>
	public class DisplaylistObject
	{
		public DisplaylistObjectType Type;
		public Vector2 Position;
		public Vector2 Size;
		public int RenderPriority;
		/// <summary>
		/// This is a Transform reference, not a vector, so the record points at a live scene object
		/// whose state can change after the record is built.
		/// </summary>
		public Transform Offset;
		public Color Color2d;
		public int TransformAnchor;
		public int ZPosition;
		/// <summary>
		/// The coarse sort key. SortByLayerAndRenderPriority and CompareByLayerAndRenderPriority
		/// weight it by 65536, so layer outranks RenderPriority unless priorities fall outside 0 to
		/// 65535.
		/// </summary>
		public int Layer;
		public ScaleMode ScaleMode;
		public Vector2 ContentOffset;
		public bool Focus;
		public bool Activated;
		public bool LastBoxElement;
		public int TableIndex;

		/// <summary>
		/// Every subclass chains to this constructor implicitly. Type therefore starts as Label,
		/// the enum's zero value, until the subclass constructor overwrites it.
		/// </summary>
		public DisplaylistObject ()
		{
		}

		/// <summary>
		/// The false assignments match the C# defaults. They only make the starting state explicit
		/// for records built through this constructor.
		/// </summary>
		public DisplaylistObject (DisplaylistObjectType type, Vector2 position, Vector2 size)
		{
			Type = type;
			Position = position;
			Size = size;
			Activated = false;
			LastBoxElement = false;
		}
	}

	/// <summary>
	/// Describes a text label that may scroll. The four Vector2Delegate fields are callbacks the
	/// record only stores, so when they run is decided by whoever draws the record.
	/// </summary>
	public class DisplaylistObjectLabel : DisplaylistObject
	{
		public string Text;
		public Font Font;
		public int FontSize;
		public TextAnchor TextAlignment;
		public bool WordWrap;
		public bool Overflow;
		public string Style;
		public bool Scrollable;
        public Vector2Delegate ScrollViewHandler;
        public Vector2Delegate TextSize;
        public Vector2Delegate RectPosition;
        public Vector2Delegate RecSize;
        public float ScrollBarOffset;
        public float ScrollBarWidth;
        public Vector2 CurrentScrollPos;
        public Texture2D Background;
        public Texture2D NormalVertical;
        public Texture2D HoverVertical;
        public Texture2D ActiveVertical;
        public Texture2D ScrollBarVertical;
        public string StyleScrollVertical;

		public DisplaylistObjectLabel (
			string text,
			Vector2 position,
			Vector2 size,
			int fontSize,
			int renderPriority,
			TextAnchor textAlignment,
			Transform offset,
			Color color2D,
			bool wordWrap,
			Font font,
			bool overflow,
			int anchor,
			int zPos,
			int layer,
			string style,
			bool scrollable,
            Vector2Delegate scrollViewHandler,
            Vector2Delegate textSize,
            Vector2Delegate rectPosition,
            Vector2Delegate recSize,
            float scrollBarOffset,
            float scrollBarWidth,
            Vector2 currentScrollPos,
            Texture2D background,
            Texture2D normalVertical,
            Texture2D hoverVertical,
            Texture2D activeVertical,
            Texture2D scrollBarVertical,
            string styleScrollVertical,
            bool focus

        )
        {
			// ContentOffset, ScaleMode and Activated are not taken from the arguments here and
			// stay at their defaults.
			Type = DisplaylistObjectType.Label;
			Focus = focus;
			Text = text;
			Position = position;
			Size = size;
			Font = font;
			FontSize = fontSize;
			RenderPriority = renderPriority;
			TextAlignment = textAlignment;
			Offset = offset;
			Color2d = color2D;
			WordWrap = wordWrap;
			TransformAnchor = anchor;
			Overflow = overflow;
			ZPosition = zPos;
			Layer = layer;
			Style = style;
			Scrollable = scrollable;
            ScrollViewHandler = scrollViewHandler;
            TextSize = textSize;
            RectPosition = rectPosition;
            RecSize = recSize;
            ScrollBarOffset = scrollBarOffset;
            ScrollBarWidth = scrollBarWidth;
            CurrentScrollPos = currentScrollPos;
            Background = background;
            NormalVertical = normalVertical;
            HoverVertical = hoverVertical;
            ActiveVertical = activeVertical;
            ScrollBarVertical = scrollBarVertical;
            StyleScrollVertical = styleScrollVertical;
        }
	}

     
    /// <summary>
    /// Describes a scrolling container region. ScrollViewHeight is passed separately from Size.
    /// LayoutedPositionHandler is a string-and-Vector2 callback that the record stores for its
    /// consumer.
    /// </summary>
    public class DisplaylistObjectScrollbox : DisplaylistObject
    {
        public float ScrollViewHeight;
		public string Text;
		public Font Font;
		public int FontSize;
		public TextAnchor TextAlignment;
		public bool WordWrap;
		public bool Overflow;
		public string Style;
		public bool Scrollable;
        public float ScrollBarOffset;
        public float ScrollBarWidth;
        public Vector2 CurrentScrollPos;
        public Texture2D Background;
        public Texture2D NormalVertical;
        public Texture2D HoverVertical;
        public Texture2D ActiveVertical;
        public Texture2D ScrollBarVertical;
        public string StyleScrollVertical;
        public bool CloseView;

        public Vector2Delegate ScrollViewHandler;
        public KeyValuePairDelegate<string, Vector2> LayoutedPositionHandler;

        public DisplaylistObjectScrollbox (
            Vector2 position,
            Vector2 size,
            float scrollViewHeight,
            int renderPriority,
            Transform offset,
            Color color2D,
            int anchor,
            int zPos,
            int layer,
            Vector2Delegate scrollViewHandler,
            KeyValuePairDelegate<string,Vector2> layoutedPositionHandler,
            float scrollBarOffset,
            bool closeView,
            Vector2 currentScrollPos,
            Texture2D background,
            Texture2D normalVertical,
            Texture2D hoverVertical,
            Texture2D activeVertical,
            Texture2D scrollBarVertical,
            string styleScrollVertical
            )
        {
			Type = DisplaylistObjectType.Scrollbox;
			Position = position;
			Size = size;
            ScrollViewHeight = scrollViewHeight;
			RenderPriority = renderPriority;
			Offset = offset;
			// Color2d is fixed to opaque black here, whatever value is passed as color2D. Text,
			// Font, FontSize, Style, Scrollable and ScrollBarWidth are not set by this constructor
			// and keep their defaults until something assigns them.
			Color2d = new Color (0, 0, 0, 1);
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
            ScrollViewHandler = scrollViewHandler;
            LayoutedPositionHandler = layoutedPositionHandler;
            ScrollBarOffset = scrollBarOffset;
            CurrentScrollPos = currentScrollPos;
            Background = background;
            NormalVertical = normalVertical;
            HoverVertical = hoverVertical;
            ActiveVertical = activeVertical;
            ScrollBarVertical = scrollBarVertical;
            StyleScrollVertical = styleScrollVertical;
            CloseView = closeView;
        }
	}


	/// <summary>
	/// Describes a focus highlight drawn with a named style. Colour is fixed to opaque black, and
	/// layer, anchor and z position stay at zero.
	/// </summary>
	public class DisplayListObjectFocusTexture : DisplaylistObject
	{
		public  string Style;

		public DisplayListObjectFocusTexture (Vector2 position, Vector2 size, Transform offset, int renderPriority, bool focus, string  style)
		{
			Type = DisplaylistObjectType.FocusTexture;
			Position = position;
			Size = size;
			Offset = offset;
			RenderPriority = renderPriority;
			Focus = focus;
			Style = style;
			Color2d = new Color (0, 0, 0, 1);
		}
	}


	/// <summary>
	/// Describes a texture to draw. ImagePath is not set by the constructor, so a record built here
	/// carries only the Texture object in Image.
	/// </summary>
	public class DisplaylistObjectImage : DisplaylistObject
	{
		public string ImagePath;
		public Texture Image;
		public StereoTypeEnum StereoType;
		public float Aspect;
		public bool Blend;
		public bool YUVFormatted;
		public bool FlipTexture;

		/// <summary>
		/// flip is optional and defaults to false, so existing callers that pass fourteen arguments
		/// keep unflipped textures.
		/// </summary>
		public DisplaylistObjectImage (
			Texture image,
			StereoTypeEnum stereotype,
			Vector2 position,
			Vector2 size,
			ScaleMode scaleMode,
			float aspect,
			bool blend,
			bool yuvFormatted,
			int renderPriority,
			Transform offset,
			Color color2D,
			int anchor,
			int zPos,
			int layer,
			bool flip = false)
		{
			Type = DisplaylistObjectType.Image;
			Image = image;
			ScaleMode = scaleMode;
			Aspect = aspect;
			Blend = blend;
			YUVFormatted = yuvFormatted;
			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			FlipTexture = flip;
			Layer = layer;
			StereoType = stereotype;
		}
	}

	/// <summary>
	/// Describes a clickable button. Handler is an IntDelegate and PositionDelegate a
	/// Vector2Delegate, and the record only stores both for the code that draws it. Repeat is a
	/// flag on this record, and no constructor here sets Type to RepeatButton.
	/// </summary>
	public class DisplaylistObjectButton : DisplaylistObject
	{
		public bool Enabled;
		public GUIContent Content;
		public string Style;
		public IntDelegate Handler;
		public bool Repeat;
		public Texture2D Normal;
		public Texture2D Hover;
		public Texture2D Active;
		public Texture2D FocusTexture;
		public Vector2Delegate PositionDelegate;

		public DisplaylistObjectButton (
			bool enabled,
			GUIContent content,
			string style,
			IntDelegate handler,
			bool repeat,
			Texture2D normal,
			Texture2D hover,
			Texture2D active,
			Texture2D focusTexture,
			Vector2 position,
			Vector2 size,
			Transform offset,
			Vector2Delegate positionDelegate,
			int renderPriority,
			Color color2D,
			int anchor,
			int zPos,
			int layer,
			Vector2 contentOffset,
			bool focus,
			ScaleMode scaleMode)
		{
			Type = DisplaylistObjectType.Button;
			Enabled = enabled;
			Content = content;
			Style = style;
			Handler = handler;
			Repeat = repeat;
			Focus = focus;
			Normal = normal;
			Hover = hover;
			Active = active;
			FocusTexture = focusTexture;
			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			PositionDelegate = positionDelegate;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
			ContentOffset = contentOffset;
			ScaleMode = scaleMode;
		}
	}

	/// <summary>
	/// Describes a two-state button. Value holds the current state, and four textures cover on and
	/// off, each with and without focus. This class is also the entry type that the list and
	/// combobox records build internally.
	/// </summary>
	public class DisplaylistObjectToggleButton : DisplaylistObject
	{
		public bool Enabled;
		public GUIContent Content;
		public string Style;
		public IntDelegate Handler;
		public bool Value;
		public Texture2D StateOn;
		public Texture2D StateOff;
		public Texture2D StateOnFocus;
		public Texture2D StateOffFocus;

		public DisplaylistObjectToggleButton (
			bool enabled,
			GUIContent content,
			string style,
			IntDelegate handler,
			bool value,
			Texture2D stateOn,
			Texture2D stateOff,
			Texture2D stateOnFocus,
			Texture2D stateOffFocus,
			Vector2 position,
			Vector2 size,
			Transform offset,
			int renderPriority,
			Color color2D,
			int anchor,
			int zPos,
			int layer,
			Vector2 contentOffset,
			bool focus,
			ScaleMode scaleMode)
		{
			Type = DisplaylistObjectType.ToggleButton;
			Enabled = enabled;
			Content = content;
			Style = style;
			Handler = handler;
			Value = value;
			Focus = focus;
			StateOn = stateOn;
			StateOff = stateOff;
			StateOnFocus = stateOnFocus;
			StateOffFocus = stateOffFocus;
			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
			ContentOffset = contentOffset;
			ScaleMode = scaleMode;
		}
	}

	/// <summary>
	/// Describes a slider whose value lies between LeftValue and RightValue. Handler reports value
	/// changes and BoolHandler takes a bool callback; both are stored as given.
	/// </summary>
	public class DisplaylistObjectSlider : DisplaylistObject
	{
		public bool Enabled;
		public string Style;
		public SliderDelegate Handler;
		public BoolDelegate BoolHandler;
		public float CurrentValue;
		public float RightValue;
		public float LeftValue;
		public bool Dragging;

		public float ThumbWidth;
		public float ThumbHeight;
		public Texture2D Normal;
		public Texture2D Hover;
		public Texture2D Active;
		public Texture2D SliderBar;

		/// <summary>
		/// The parameter order is rightValue before leftValue, the reverse of reading order, so
		/// callers passing positional arguments must keep that order or the range comes out
		/// flipped.
		/// </summary>
		public DisplaylistObjectSlider (
			bool enabled,
			bool activated, 
			string style,
			SliderDelegate handler, 
			float currentValue, 
			float rightValue, 
			float leftValue,
			float thumbWidth,
			float thumbHeight,
			Texture2D normal,
			Texture2D hover,
			Texture2D active,
			Texture2D sliderBar,
			Vector2 position,
			Vector2 size,
			Transform offset,
			int renderPriority,
			Color color2D,
			int anchor,
			int zPos,
			int layer,
			bool focus,
			BoolDelegate boolHandler,
			bool dragging)
		{
			Type = DisplaylistObjectType.Slider;
			Enabled = enabled;
			Style = style;
			Handler = handler;
			Focus = focus;
			Activated = activated;
			CurrentValue = currentValue;
			RightValue = rightValue;
			LeftValue = leftValue;
			BoolHandler = boolHandler;
			Dragging = dragging;

			ThumbWidth = thumbWidth;
			ThumbHeight = thumbHeight;
			Normal = normal;
			Hover = hover;
			Active = active;
			SliderBar = sliderBar;
			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
		}
	}

	/// <summary>
	/// Describes an editable text field. StringLength is stored beside StringToEdit, and the cursor
	/// fields carry blink speed, colour and placement flags. ZPosition is not set and stays zero.
	/// </summary>
	public class DisplaylistObjectTextfield : DisplaylistObject
	{
		public bool Enabled;
		public string StringToEdit;
		public int StringLength;
		public string Style;
		public string EmptyText;
		public TextfieldDelegate Handler;
		public Font Font;
		public int FontSize;
		public bool IsPassword;
		public char MaskChar;
		public Color CursorColor;
		public bool CursorActive;
		public bool CursorEnd;
		public float CursorSpeed;

		/// <summary>
		/// Unlike most constructors here, layer comes before renderPriority. The argument activate
		/// sets the base Activated flag, and cursor sets CursorActive.
		/// </summary>
		public DisplaylistObjectTextfield (
			bool enabled,
			string stringToEdit,
			int stringLength,
			TextfieldDelegate inputHandler,
			string style,
			Vector2 position,
			Vector2 size,
			Transform offset,
			Color color2d,
			int anchor,
			int layer,
			int renderPriority,
			Font font,
			int fontSize,
			bool isPassword,
			char maskChar,
			bool cursor,
			bool cursorend,
			float cursorSpeed,
			Color cursorColor,
			Vector2 contentOffset,
			bool focus,
			bool activate,
			string emptyText)
		{
			Type = DisplaylistObjectType.Textfield;
			Enabled = enabled;
			Style = style;
			Focus = focus;
			EmptyText = emptyText;
			StringToEdit = stringToEdit;
			StringLength = stringLength;
			Handler = inputHandler;
			Position = position;
			Size = size;
			Offset = offset;
			Color2d = color2d;
			TransformAnchor = anchor;
			Layer = layer;
			RenderPriority = renderPriority;
			Font = font;
			FontSize = fontSize;
			IsPassword = isPassword;
			MaskChar = maskChar;
			CursorActive = cursor;
			CursorEnd = cursorend;
			CursorColor = cursorColor;
			CursorSpeed = cursorSpeed;
			ContentOffset = contentOffset;
			Activated = activate;
		}
	}

	/// <summary>
	/// Describes a progress bar. Progress is stored as given with no clamping, and ZPosition stays
	/// zero because the constructor takes no z argument.
	/// </summary>
	public class DisplaylistObjectProgressbar : DisplaylistObject
	{
		public bool Enabled;
		public string Style;
		public float Progress;
		public bool HasBackground;
		public Color BackgroundColor;

		public DisplaylistObjectProgressbar (
			bool enabled,
			string style,
			float progress,
			bool hasBackground,
			Color backgroundColor,
			Vector2 position,
			Vector2 size,
			Transform offset,
			Color color2d,
			int anchor,
			int layer,
			Vector2 contentOffset,
			int renderPriority)
		{
			Type = DisplaylistObjectType.Progressbar;
			Enabled = enabled;
			Style = style;
			Position = position;
			Size = size;
			Offset = offset;
			Color2d = color2d;
			TransformAnchor = anchor;
			Layer = layer;
			HasBackground = hasBackground;
			BackgroundColor = backgroundColor;
			Progress = progress;
			ContentOffset = contentOffset;
			RenderPriority = renderPriority;
		}
	}

	/// <summary>
	/// Describes a scrolling list of selectable entries. The entries are toggle-button records that
	/// the constructor builds from the caller's render parameters, and they share the list's
	/// appearance and ordering values.
	/// </summary>
	public class DisplaylistObjectList : DisplaylistObject
	{
		public bool Enabled;
		public string Style;
		public string EntryStyle;
		public string StyleScrollVertical;
		public Rect ViewRect;
		public Vector2 EntrySize;
		public float TextOffset;
		public Font EntryFont;
		public int EntryFontSize;
		public float EntryOffset;
		public float ScrollBarOffset;
		public float ScrollBarWidth;
		public Vector2 CurrentScrollPos;
		public Texture2D Background;
		public Texture2D NormalVertical;
		public Texture2D HoverVertical;
		public Texture2D ActiveVertical;
		public Texture2D SliderBarVertical;

		public Texture2D Selected;
		public Texture2D NotSelected;

		public IntDelegate ListButtonHandler;
		public Vector2Delegate ScrollViewHandler;

		public List<DisplaylistObjectToggleButton> ListEntries;
	
		public DisplaylistObjectList (
			bool enabled, string style, string entryStyle, string styleScrollVert,
			Font entryFont, int entryFontSize,
			IntDelegate listButtonHandler, Vector2Delegate scrollViewHandler,
			Rect viewRect, List<RenderParamsToggleButton> listEntries, Vector2 entrySize,
			float entryOffset, float scrollBarOffset, float scrollBarWidth, float textOffset, Vector2 currentScrollPos,
			Texture2D background, Texture2D normalVertical, Texture2D hoverVertical, Texture2D activeVertical,
			Texture2D scrollBarVertical, Vector2 position, Vector2 size, Transform offset, int renderPriority,
			Color color2D, int anchor, int zPos, int layer, bool focus)
		{
			Type = DisplaylistObjectType.ScrollList;
			Enabled = enabled;
			Focus = focus;
			Style = style; 
			EntryStyle = entryStyle;
			StyleScrollVertical = styleScrollVert;
			ListButtonHandler = listButtonHandler;
			ScrollViewHandler = scrollViewHandler;
			ViewRect = viewRect;
			EntrySize = entrySize;
			TextOffset = textOffset;
			EntryFont = entryFont;
			EntryFontSize = entryFontSize;
			EntryOffset = entryOffset;
			ScrollBarOffset = scrollBarOffset;
			ScrollBarWidth = scrollBarWidth;

			// A new list is created for each record, so the caller's list is only read. The
			// foreach loop throws NullReferenceException if listEntries is null.
			ListEntries = new List<DisplaylistObjectToggleButton> ();

			// EntrySize must already be assigned by this point, because each entry copies it. If
			// the EntrySize assignment moved below the loop, every entry would get size (0,0). As
			// an example, EntrySize (300,40) gives each entry Size (300,40) at Position (0,0),
			// with a null handler, focus false and ScaleToFit, while enabled, render priority,
			// colour, anchor, z and layer come from the list itself.
			foreach (var item in listEntries) {
				ListEntries.Add (new DisplaylistObjectToggleButton (
					enabled, item.GetGUIContent (), 
					item.GetStyle (), null, 
					item.GetToggleButtonValue (), item.GetTextureStateOn (), 
					item.GetTextureStateOff (), 
					item.GetTextureStateOnFocus (),
					item.GetTextureStateOffFocus (),
					Vector2.zero, 
					new Vector2 (EntrySize.x, EntrySize.y ),
					item.GetOffset (), 
					renderPriority, 
					color2D, anchor, zPos, layer, Vector2.zero, false, ScaleMode.ScaleToFit));
			}
			// Selected is taken from the first entry's off-state texture and NotSelected from the
			// second entry's on-state texture. With fewer than two entries both stay null.
			if (ListEntries.Count >= 2) {
				Selected = ListEntries [0].StateOff;
				NotSelected = ListEntries [1].StateOn;
			}
			CurrentScrollPos = currentScrollPos;
			Background = background;
			NormalVertical = normalVertical;
			HoverVertical = hoverVertical;
			ActiveVertical = activeVertical;
			SliderBarVertical = scrollBarVertical;

			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
		}
	}
    /// <summary>
    /// Describes an electronic programme guide grid. Shows maps a string key to
    /// Module2DProgramTable.EpgDataStruct, the focus fields track the selected channel and show,
    /// and the two scroll positions belong to the outer and inner views. TimelineTimespan,
    /// ColProgressOverlay, ProgressIndicator, FadeTexture and FontSize are not set by the
    /// constructor.
    /// </summary>
    public class DisplaylistObjectProgramTable : DisplaylistObject
    {
        public Dictionary<string, Module2DProgramTable.EpgDataStruct> Shows;
        public ShowInfoDelegate ShowsClickHandler;
        public KeyValuePairDelegate < string, Vector2> HandlerDelegate;
        public int FocusedChannelIndex;
        public long FocusedShowId;
        public bool EmptyRowFocused;
        public bool Enabled;
        public Texture2D TextureOverlay;
        public Texture2D TextureOverlayBorder;
        public string StyleTimeIndicator;
        public float OffsetX;
        public float OffsetY;
        public float OffsetTop;
        public float LabelNumerationWidth;
        public string LabelNumerationStyle;
        public Vector2 SizeChannelList;
        public Vector2 SizeShowList;
        public Vector2 SizeTimeline;
        public string VarProfileName;
        public float HeightTimelineText;
        public string DisplayTime;
        public Vector2 SizeChannelListEntry;
        public Vector2 SizeTimeIndicator;
        public DateTime TimelineStart;
        public Vector2 SizeIcons;
        public Vector2 OffsetIcons;
        public int TimelineTimespan;
        public float PixelPerMinute;
        public string StyleTimelinePinSmall;
        public string StyleTimelinePinBig;
        public Color ColProgressOverlay;
        public Texture2D ProgressIndicator;
        public Texture2D FadeTexture;
        public string StyleChannelListEntry;
        public string StyleChannelLive;
        public string StyleShowListEntryError;
        public string StyleShowListEntryNormal;
        public string StyleShowOnRecord;
        public string ShowErrorMessage;
        public float ShowErrorLabelWidth;
        public string StyleScrollbarHor;
        public string StyleScrollbarVert;
        public Font Font;
        public int FontSize;
        public string TimelineFontStyle;
        public Vector2 OuterScrollPosition;
        public Vector2 InnerScrollPosition;
        public bool ProgramTableIsLoading;
        public Rect ViewRect;

        public DisplaylistObjectProgramTable(bool enabled, string styleTimelinePinSmall,
                                            string styleTimelinePinBig, Texture2D texOverlay, Texture2D texOverlayBorder,
                                            string styleTimeIndicator, string styleChannelListEntry, 
                                            string styleShowListEntryNormal, string styleShowListEntryError, 
                                            string showErrorMessage, float showErrorLabelWidth, 
                                            bool programTableIsLoading, Vector2 sizeIcons, Vector2 offsetIcons, string styleChannelLive, 
                                            string styleShowOnRecord, DateTime timelineStart, Vector2 sizeChannelList, Vector2 sizeShowList,
                                            Vector2 sizeTimeIndicator, Vector2 sizeChannelListEntry, Vector2 sizeTimeline, float heightTimelineText, 
                                            string displayTime, string timelineFontStyle, string varNameProfile, string styleScrollbarHor, string styleScrollbarVert,
                                            float offsetX, float offsetY, float offsetTop, int pixelPerMinute, float labelNumerationWidth,
                                            string labelNumerationStyle, Dictionary<string, Module2DProgramTable.EpgDataStruct> shows,
                                            int focusedChannelIndex, long focusedShowId, bool emptyRowFocused, Rect viewRect,
                                            Vector2 innerScrollPosition, Vector2 outerScrollPosition, ShowInfoDelegate showsClickHandler,
                                            KeyValuePairDelegate<string, Vector2> handlerDelegate, Font font, Vector2 position, Vector2 size,
                                            Transform offset, int renderPriority, Color color2D, int anchor, int zPos, int layer)
                                            
        {
			Type = DisplaylistObjectType.ProgramTable;
            // Shows is kept as a reference to the caller's dictionary, so later changes to that
            // dictionary show through this record.
            Shows = shows;
            FocusedChannelIndex = focusedChannelIndex;
            FocusedShowId = focusedShowId;
            EmptyRowFocused = emptyRowFocused;

            TextureOverlay = texOverlay;
            TextureOverlayBorder = texOverlayBorder;
            StyleTimeIndicator = styleTimeIndicator;
            StyleTimelinePinSmall = styleTimelinePinSmall;
            StyleTimelinePinBig = styleTimelinePinBig;

            StyleChannelListEntry = styleChannelListEntry;
            StyleChannelLive = styleChannelLive;

            StyleShowListEntryNormal = styleShowListEntryNormal;
            StyleShowListEntryError = styleShowListEntryError;
            StyleShowOnRecord = styleShowOnRecord;
            ShowErrorMessage = showErrorMessage;
            ShowErrorLabelWidth = showErrorLabelWidth;

            SizeIcons = sizeIcons;
            OffsetIcons = offsetIcons;

            SizeTimeline = sizeTimeline;
            HeightTimelineText = heightTimelineText;
            DisplayTime = displayTime;
            TimelineFontStyle = timelineFontStyle;

            StyleScrollbarHor = styleScrollbarHor;
            StyleScrollbarVert = styleScrollbarVert;

            TimelineStart = timelineStart;
            VarProfileName = varNameProfile;

            OffsetX = offsetX;
            OffsetY = offsetY;
            OffsetTop = offsetTop;

            LabelNumerationWidth = labelNumerationWidth;
            LabelNumerationStyle = labelNumerationStyle;

            // The int argument widens to the float field without loss for ordinary values.
            PixelPerMinute = pixelPerMinute;

            Enabled = enabled; 

            SizeTimeIndicator = sizeTimeIndicator;
            SizeChannelListEntry = sizeChannelListEntry;
            
            SizeChannelList = sizeChannelList;
            SizeShowList = sizeShowList;

            ShowsClickHandler = showsClickHandler;

            HandlerDelegate = handlerDelegate;
            
            InnerScrollPosition = innerScrollPosition;
            OuterScrollPosition = outerScrollPosition;

            ProgramTableIsLoading = programTableIsLoading;

            ViewRect = viewRect;

            Font = font;

			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
        }
    }
	/// <summary>
	/// Builds its entries and picks its Selected and NotSelected textures the same way as
	/// DisplaylistObjectList. It adds Open, the current Selection text and an IconStyle.
	/// </summary>
	public class DisplaylistObjectCombobox : DisplaylistObject
	{
		public bool Enabled;
		public string Style;
		public string EntryStyle;
		public string IconStyle;
		public string StyleScrollVertical;
		public Rect ViewRect;
		public Vector2 EntrySize;
		public float TextOffset;
		public Font EntryFont;
		public int EntryFontSize;
		public float EntryOffset;
		public float ScrollBarOffset;
		public float ScrollBarWidth;
		public Vector2 CurrentScrollPos;
		public Texture2D Background;
		public Texture2D NormalVertical;
		public Texture2D HoverVertical;
		public Texture2D ActiveVertical;
		public Texture2D SliderBarVertical;

		public Texture2D Selected;
		public Texture2D NotSelected;
		public bool Open;
		public string Selection;
		public IntDelegate ListButtonHandler;
		public Vector2Delegate ScrollViewHandler;

		public List<DisplaylistObjectToggleButton> ListEntries;

		public DisplaylistObjectCombobox (bool enabled, string style, string entryStyle, string iconStyle, string styleScrollVert,
			Font entryFont, int entryFontSize,
			IntDelegate listButtonHandler, Vector2Delegate scrollViewHandler,
			Rect viewRect, List<RenderParamsToggleButton> listEntries, Vector2 entrySize,
			float entryOffset, float scrollBarOffset, float scrollBarWidth, float textOffset, Vector2 currentScrollPos,
			Texture2D background, Texture2D normalVertical, Texture2D hoverVertical, Texture2D activeVertical,
			Texture2D scrollBarVertical, Vector2 position, Vector2 size, Transform offset, int renderPriority,
			Color color2D, int anchor, int zPos, int layer, bool open, string selection, bool focus)
		{
			Type = DisplaylistObjectType.Combobox;
			Open = open;
			Selection = selection;
			Focus = focus;
			Enabled = enabled;
			Style = style; 
			EntryStyle = entryStyle;
			IconStyle = iconStyle;
			StyleScrollVertical = styleScrollVert;
			ListButtonHandler = listButtonHandler;
			ScrollViewHandler = scrollViewHandler;
			ViewRect = viewRect;
			EntrySize = entrySize;
			TextOffset = textOffset;
			EntryFont = entryFont;
			EntryFontSize = entryFontSize;
			EntryOffset = entryOffset;
			ScrollBarOffset = scrollBarOffset;
			ScrollBarWidth = scrollBarWidth;

			ListEntries = new List<DisplaylistObjectToggleButton> ();

			// As in the list record, each entry copies EntrySize, so EntrySize has to be assigned
			// before this loop runs.
			foreach (var item in listEntries) {
				ListEntries.Add (new DisplaylistObjectToggleButton (
					enabled, item.GetGUIContent (), 
					item.GetStyle (), null, 
					item.GetToggleButtonValue (), item.GetTextureStateOn (), 
					item.GetTextureStateOff (), 
					item.GetTextureStateOnFocus (),
					item.GetTextureStateOffFocus (),
					Vector2.zero, 
					new Vector2 (EntrySize.x, EntrySize.y ),
					item.GetOffset (), 
					renderPriority, 
					color2D, anchor, zPos, layer, Vector2.zero, false, ScaleMode.ScaleToFit));
			}

			// With fewer than two entries, Selected and NotSelected stay null.
			if (ListEntries.Count >= 2) {
				Selected = ListEntries [0].StateOff;
				NotSelected = ListEntries [1].StateOn;
			}
			CurrentScrollPos = currentScrollPos;
			Background = background;
			NormalVertical = normalVertical;
			HoverVertical = hoverVertical;
			ActiveVertical = activeVertical;
			SliderBarVertical = scrollBarVertical;

			Position = position;
			Size = size;
			RenderPriority = renderPriority;
			Offset = offset;
			Color2d = color2D;
			TransformAnchor = anchor;
			ZPosition = zPos;
			Layer = layer;
		}
	}

	/// <summary>
	/// Appends at the end. Drawing order follows insertion order until one of the sort methods is
	/// called.
	/// </summary>
	public void Add (DisplaylistObject displayObject)
	{
		Displaylist.Add (displayObject);
	}

	/// <summary>
	/// Copies the other list's record references into this one. Both lists then share the same
	/// record objects, and the source list keeps its items.
	/// </summary>
	public void Add (GC2dDisplaylist displayList)
	{
		Displaylist.AddRange (displayList.Displaylist);
	}

	public void Clear ()
	{
		Displaylist.Clear ();
	}

	/// <summary>
	/// This is a public field that the sort methods replace with a new List instance. Any reference
	/// to the old list taken before sorting still sees the unsorted order.
	/// </summary>
	public List<DisplaylistObject> Displaylist;

	public GC2dDisplaylist ()
	{
		Displaylist = new List<DisplaylistObject> ();
	}

	/// <summary>
	/// Orders ascending by RenderPriority and returns -1, 0 or 1. It compares values rather than
	/// subtracting them, so extreme priorities cannot overflow the result. Its signature fits
	/// List.Sort(Comparison), while the sort methods below use OrderBy.
	/// </summary>
	public int CompareByRenderPriority (DisplaylistObject displayObject1, DisplaylistObject displayObject2)
	{
		if (displayObject1.RenderPriority == displayObject2.RenderPriority)
			return 0;
		else if (displayObject1.RenderPriority > displayObject2.RenderPriority)
			return 1;
		else
			return -1;
	}

	public int CompareByLayerAndRenderPriority (DisplaylistObject displayObject1, DisplaylistObject displayObject2)
	{
		// The combined key is Layer times 65536 plus RenderPriority. For example, layer 1 with
		// priority 5 gives 65541, which sorts after layer 0 with priority 900 (key 900). A
		// priority of 70000 on layer 0 gives 70000 and lands among layer 1's keys, so layer only
		// stays dominant while priorities stay within 0 to 65535. In unchecked int arithmetic, a
		// layer above 32767 overflows the key.
		int RenderOrder1 = displayObject1.Layer * 65536 + displayObject1.RenderPriority;
		int RenderOrder2 = displayObject2.Layer * 65536 + displayObject2.RenderPriority;

		if (RenderOrder1 == RenderOrder2)
			return 0;
		else if (RenderOrder1 > RenderOrder2)
			return 1;
		else
			return -1;
	}

	public void SortByRenderPriority ()
	{
		// OrderBy is a stable sort, so records with equal priority keep their insertion order.
		// List.Sort does not guarantee that.
		Displaylist = Displaylist.OrderBy (x => x.RenderPriority).ToList ();
	}

	public void SortByLayerAndRenderPriority ()
	{
		// While HighPerformance.active is true the method returns at once, and the list keeps
		// whatever order it already has.
		if (HighPerformance.active)
			return;

		// Uses the same key as CompareByLayerAndRenderPriority, with the same overflow and
		// spill-over ranges. Because OrderBy is stable, ties keep their insertion order.
		Displaylist = Displaylist.OrderBy (x => x.Layer * 65536 + x.RenderPriority).ToList ();
	}
}
