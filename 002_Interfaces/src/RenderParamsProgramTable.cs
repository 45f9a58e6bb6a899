using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is responsible for storing all render parameters for GUI elements specific to the program table module. Program table specific gui layouters
/// can use methods of this class to get all the important render parameters. The business logic is concentrated in this class too. 
/// </summary>
public class RenderParamsProgramTable : RenderParamsInteractive
{
    /// <summary>
    /// Keyed by string; the value type comes from Module2DProgramTable, and this class never reads
    /// or copies the entries.
    /// </summary>
    private Dictionary<string, Module2DProgramTable.EpgDataStruct> _shows;
    private Vector2 _sizeChannelList;
    private Vector2 _sizeShowList;
    private Vector2 _sizeTimeline;
    private int _focusedChannelIndex;
    private long _focusedShowId;
    private bool _emptyRowFocused;
    private float _heightTimelineText;
    private string _displayTime;
    private Vector2 _sizeChannelListEntry;
    private int _pixelPerMinute;
    private string _styleTimelinePinSmall;
    private string _styleTimelinePinBig;
    private string _timelineFontStyle;
    private string _varNameProfileName;
    private Texture2D _progressIndicator;
    private Texture2D _fadeTexture;
    private string _styleChannelList;
    private string _styleChannelLive;
    private string _styleShowListEntryNormal;
    private string _styleShowListEntryError;
    private string _styleShowOnRecord;
    private string _showErrorMessage;
    private float _showErrorLabelWidth;
    private Vector2 _sizeIcons;
    private Vector2 _offsetIcons;
    private float _timelineHeight;
    private Texture2D _texOverlay;
    private Texture2D _texOverlayBorder;
    private string _styleTimeIndicator;
    private Vector2 _sizeTimeIndicator;
    private string _styleScrollbarHor, _styleScrollbarVert;
    private float _offsetX, _offsetY, _offsetTop, _labelNumerationWidth;
    private string _labelNumerationStyle;
    private Font _font;
    private int _fontSize;
    private Vector2 _scrollPositionInner, _scrollPositionOuter;
    private Rect _viewRect;
    private System.DateTime _timelineStart;
    private bool _bProgramTableIsLoading;
    private ShowInfoDelegate _showsClickHandler;
    private KeyValuePairDelegate<string, Vector2> _scrollViewHandler;

    /// <summary>
    /// Constructor calling the parent class constructor and setting the paramNumber for layouting to programTable.
    /// </summary>
    public RenderParamsProgramTable()
    {
        // The string is the key the layouters match on, so renaming it disconnects this class from
        // its layouter.
        m_strParamType = "programTable";
    }

    /// <summary>
    /// Sets the shows dictionary that contains all the info about the shows that have to be displayed on the program table.
    /// </summary>
    /// <param name="shows">Shows dictionary</param>
    public void SetShows(Dictionary<string, Module2DProgramTable.EpgDataStruct> shows)
    {
        // Stores the caller's dictionary by reference, so later changes the caller makes to it
        // show up here too.
        _shows = shows;
    }

    /// <summary>
    /// Gets the dictionary containing the shows that have to be displayed.
    /// </summary>
    /// <returns>Shows Dictionary</returns>
    public Dictionary<string, Module2DProgramTable.EpgDataStruct> GetShows()
    {
        // Hands out the stored reference itself, so edits made by the caller change what the table
        // draws.
        return _shows;
    }

    /// <summary>
    /// Sets the OffsetX that is used to position the shows that belong to the currently focused channel.
    /// </summary>
    /// <param name="offset">X offset for the positioning of the shows</param>
    public void SetOffsetX(float offset)
    {
        // Plain setter with no clamping; negative values are stored as given.
        _offsetX = offset;
    }

    /// <summary>
    /// Gets the OffsetX
    /// </summary>
    /// <returns>OffsetX</returns>
    public float GetOffsetX()
    {
        return _offsetX;
    }

    /// <summary>
    /// Sets the OffsetY that is used to position the shows that belong to the currently focused channel.
    /// </summary>
    /// <param name="offset">Y offset for the positioning of the shows</param>
    public void SetOffsetY(float offset)
    {
        _offsetY = offset;
    }

    /// <summary>
    /// Gets the OffsetY
    /// </summary>
    /// <returns>OffsetY</returns>
    public float GetOffsetY()
    {
        return _offsetY;
    }

    /// <summary>
    /// Sets the offset to the top. Important for resolutions other than 1280x720 (16:9 wide screen), because the shows list and the channel list get 
    /// increased in height, if the resolution is higher.
    /// </summary>
    /// <param name="offset">The offset to the top used to display the shows aligned with the channels in higher resolutions</param>
    public void SetOffsetTop(float offset)
    {
        // Any value is accepted; callers have to keep it in step with the channel list height so
        // shows stay lined up with their channels.
        _offsetTop = offset;
    }

    /// <summary>
    /// Gets the OffestTop.
    /// </summary>
    /// <returns>OffsetTop</returns>
    public float GetOffsetTop()
    {
        return _offsetTop;
    }

    /// <summary>
    /// Sets the width of the area added to the right of the timeline, that ignores all auto layouting. Makes sure, that the remaining time is added on the top right of the timeline
    /// and does not overlay with the top right elements. Keep in mind, that you have to set all the other offsets too at the program table layouter.
    /// </summary>
    /// <param name="width">Width of the additional label on the top right of the timeline for displaying the remaining time</param>
    public void SetLabelNumerationWidth(float width)
    {
        // Stored with no check against the timeline width.
        _labelNumerationWidth = width;
    }

    /// <summary>
    /// Gets the width of the additional label on the top right of the timeline.
    /// </summary>
    /// <returns>labelNumerationWidth</returns>
    public float GetLabelNumerationWidth()
    {
        return _labelNumerationWidth;
    }

    /// <summary>
    /// Sets the style of the additional label on the top right of the timeline.
    /// </summary>
    /// <param name="style">style name</param>
    public void SetLabelNumerationStyle(string style)
    {
        _labelNumerationStyle = style;
    }

    /// <summary>
    /// Gets the style name.
    /// </summary>
    /// <returns>label style</returns>
    public string GetLabelNumerationStyle()
    {
        return _labelNumerationStyle;
    }

    /// <summary>
    /// Sets the amount of pixel per minute for the timeline. This value is used to correctly size the show entries of the televison shows.
    /// </summary>
    /// <param name="val">Pixel per minute</param>
    public void SetPixelPerMinute(int val)
    {
        // The value is stored unchecked; zero or negative values reach the layouter as they are.
        // For example, 4 pixels per minute draws a 30 minute show 120 pixels wide.
        _pixelPerMinute = val;
    }

    /// <summary>
    /// Gets the pixel per minute.
    /// </summary>
    /// <returns>_pixelPerMinute</returns>
    public int GetPixelPerMinute()
    {
        return _pixelPerMinute;
    }

    /// <summary>
    /// Sets the view rectangle. This is required for scrolling the area within the timeline. This Rect defines the area in that the Scrollrect can be moved around.
    /// </summary>
    /// <param name="viewRect">The viewRect of the Timeline</param>
    public void SetViewRect(Rect viewRect)
    {
        // Stored as a value copy, because Rect is a struct.
        _viewRect = viewRect;
    }

    /// <summary>
    /// Gets the View Rect.
    /// </summary>
    /// <returns>_viewRect</returns>
    public Rect GetViewRect()
    {
        return _viewRect;
    }

    /// <summary>
    /// Sets the ScollRect for the very outer scroll area. This area is visible in the whole EPG. You can move around lower resolutions than 1280 * 720, because at 1280 * 720 everything fits on the screen and moving around
    /// is not required for scaling. 
    /// </summary>
    /// <param name="position">Scrollrect for the outer whole program table</param>
    public void SetCurrentOuterScrollPosition(Vector2 position)
    {
        // Writes the same field as SetScrollPositionOuter, so the two setters are interchangeable
        // and the last call wins.
        _scrollPositionOuter = position;
    }

    /// <summary>
    /// Gets the scroll position of the outer scroll area.
    /// </summary>
    /// <returns>Scroll position</returns>
    public Vector2 GetCurrentOuterScrollPosition()
    {
        return _scrollPositionOuter;
    }

    /// <summary>
    /// Sets the size of the icons that are displayed within the top bar. These icons could be recording symbols or advisory rating symbols. 
    /// You have to set all the other offsets manually in the program table layouting. In higher resolutions than 1280 * 720 you should probably increase the size of the icons.
    /// </summary>
    /// <param name="size">Size of the icons</param>
    public void SetSizeIcons(Vector2 size)
    {
        _sizeIcons = size;
    }

    /// <summary>
    /// Gets the size of the icons.
    /// </summary>
    /// <returns>_sizeIcons</returns>
    public Vector2 GetSizeIcons()
    {
        return _sizeIcons;
    }
    
    /// <summary>
    /// Sets the offset of the icons that are displayed within the top bar. These icons could be recording symbols or advisory rating symbols. 
    /// The offset can be used to position the icons within the top bar in higher resolutions.
    /// </summary>
    /// <param name="offset">Offset for positioning the icons</param>
    public void SetOffsetIcons(Vector2 offset)
    {
        _offsetIcons = offset;
    }

    /// <summary>
    /// Gets the offset for positioning the icons.
    /// </summary>
    /// <returns>_offsetIcons</returns>
    public Vector2 GetOffsetIcons()
    {
        return _offsetIcons;
    }

    /// <summary>
    /// Sets the size of the channel list. This is the scrollable area, that displays the channels in the EPG. In higher resolutions than 1280 * 720 you have to increase it manually
    /// in the program table layouting.
    /// </summary>
    /// <param name="size">The size of the channel list</param>
    public void SetSizeChannelList(Vector2 size)
    {
        _sizeChannelList = size;
    }

    /// <summary>
    /// Gets the size of the channel list.
    /// </summary>
    /// <returns>_sizeChannelList</returns>
    public Vector2 GetSizeChannelList()
    {
        return _sizeChannelList;
    }

    /// <summary>
    /// Sets the size of one entry of the channel list. This size is needed for the positioning of the shows, that have to exactly match the size of one channel tab in the channel list.
    /// You have to increase this in higher resolutions than 1280 * 720 manually in the program table layouting.
    /// </summary>
    /// <param name="size">Size of one Channel Tab</param>
    public void SetSizeChannelListEntry(Vector2 size)
    {
        // The height of an entry is the row pitch the shows have to match, so it has to be changed
        // together with the channel list size.
        _sizeChannelListEntry = size;
    }

    /// <summary>
    /// Gets the size of one entry.
    /// </summary>
    /// <returns>_sizeChannelListEntry</returns>
    public Vector2 GetSizeChannelListEntry()
    {
        return _sizeChannelListEntry;
    }

    /// <summary>
    /// Sets the size of the shows list. This is the second scrollable area that contains all the shows for all the channels. It is as high as the channel list, but is not as wide as the timeline
    /// that can be scrolled in addition to that area within the show list. Note that you have to increase this for higher resolutions than 1280 * 720 manually in the program table layouting.
    /// </summary>
    /// <param name="size">Size of the show list</param>
    public void SetSizeShowList(Vector2 size)
    {
        _sizeShowList = size;
    }

    /// <summary>
    /// Gets the size of the show list.
    /// </summary>
    /// <returns>_sizeShowList</returns>
    public Vector2 GetSizeShowList()
    {
        return _sizeShowList;
    }

    /// <summary>
    /// Sets the size of the timeline for the television shows. This has to be increased for resolutions higher than 1280 * 760 manually in the program table layouting.
    /// </summary>
    /// <param name="size">Size of the timeline</param>
    public void SetSizeTimeline(Vector2 size)
    {
        _sizeTimeline = size;
    }

    /// <summary>
    /// Gets the size of the timeline.
    /// </summary>
    /// <returns>_sizeTimeline</returns>
    public Vector2 GetSizeTimeline()
    {
        return _sizeTimeline;
    }

    /// <summary>
    /// Sets the absolute start of the timeline. This has to be calculated based on the time displayed at the top left of the timeline.
    /// </summary>
    /// <param name="start">Absolute timestamp of the beginning of the timeline</param>
    public void SetTimelineStart(System.DateTime start)
    {
        // Paired with the pixel per minute value: a show starting 90 minutes after this time sits
        // 90 * pixelPerMinute pixels to the right, for example 360 pixels at 4.
        _timelineStart = start;
    }

    /// <summary>
    /// Gets the start of the timeline in absolute timestamp.
    /// </summary>
    /// <returns>_timelineStart</returns>
    public System.DateTime GetTimelineStart()
    {
        return _timelineStart;
    }

    /// <summary>
    /// Sets the height of the timeline text displays the time above the timeline.
    /// </summary>
    /// <param name="height">Height of the timeline text</param>
    public void SetHeightTimelineText(float height)
    {
        _heightTimelineText = height;
    }

    /// <summary>
    /// Gets the height of the timeline text displaying the time above the timeline.
    /// </summary>
    /// <returns>_heightTimelineText</returns>
    public float GetHeightTimelineText()
    {
        return _heightTimelineText;
    }

    /// <summary>
    /// Sets the displayed time at the top left of the timeline.
    /// </summary>
    /// <param name="time">Time displayed at the top left of the timeline</param>
    public void SetDisplayTime(string time)
    {
        // Stored as display text only; nothing here parses it back into the timeline start.
        _displayTime = time;
    }

    /// <summary>
    /// Gets the displayed time at the top left of the timeline.
    /// </summary>
    /// <returns>Time in Timeline</returns>
    public string GetDisplayTime()
    {
        return _displayTime;
    }

    /// <summary>
    /// Sets the variable name that should be used to retrieve the media filter name to format the media center timestamps in correspondance to the timestamps of the current media filter.
    /// </summary>
    /// <param name="name">Variable name of the media filter</param>
    public void SetNameProfileName(string name)
    {
        // Holds only the name of the variable; looking up its value is left to the caller.
        _varNameProfileName = name;
    }

    /// <summary>
    /// Gets the variable name that should be used, to retrieve the media filter name to format the media center timestamps correspondingly.
    /// </summary>
    /// <returns>Variable name of the media filter</returns>
    public string GetVarProfileName()
    {
        // The getter's name differs from its setter, SetNameProfileName, but both use the same
        // field.
        return _varNameProfileName;
    }

    /// <summary>
    /// Sets the overlay that is displayed above the single media center shows. This is an extra image rather than the colorization of the media center background.
    /// </summary>
    /// <param name="tex">Texture for the Overlay</param>
    public void SetTextureOverlay(Texture2D tex)
    {
        _texOverlay = tex;
    }

    /// <summary>
    /// Gets the texture for the overlay, that is placed above all media center shows.
    /// </summary>
    /// <returns>_texOverlay</returns>
    public Texture2D GetTextureOverlay()
    {
        return _texOverlay;
    }

    /// <summary>
    /// Sets the overlay border image that is placed ontop of the border overlay for the media center shows, that have no slot for e.g. two channels side by side.
    /// </summary>
    /// <param name="tex">Texture for the Overlay</param>
    public void SetTextureOverlayBorder(Texture2D tex)
    {
        _texOverlayBorder = tex;
    }

    /// <summary>
    /// Gets the texture for the second overlay that is only used on few media center shows to improve the look by using a border.
    /// </summary>
    /// <returns>_texOverlayBorder</returns>
    public Texture2D GetTextureOverlayBorder()
    {
        return _texOverlayBorder;
    }

    /// <summary>
    /// Sets the size of the time indicator displaying the current time within the timeline.
    /// </summary>
    /// <param name="size">Size of the Time Indicator (Red bar)</param>
    public void SetSizeTimeIndicator(Vector2 size)
    {
        _sizeTimeIndicator = size;
    }

    /// <summary>
    /// Gets the size of the time indicator.
    /// </summary>
    /// <returns>_sizeTimeIndicator</returns>
    public Vector2 GetSizeTimeIndicator()
    {
        return _sizeTimeIndicator;
    }

    /// <summary>
    /// Sets the style of the time indicator displaying the current time within the timeline.
    /// </summary>
    /// <param name="style">Style of the Time Indicator (Red bar)</param>
    public void SetStyleTimeIndicator(string style)
    {
        _styleTimeIndicator = style;
    }

    /// <summary>
    /// Gets the style of the time indicator.
    /// </summary>
    /// <returns>_styleTimeIndicator</returns>
    public string GetStyleTimeIndicator()
    {
        return _styleTimeIndicator;
    }

    /// <summary>
    /// Sets the style of the small version of the television show action buttons.
    /// </summary>
    /// <param name="style">Style of the small version of the action buttons</param>
    public void SetStyleTimelinePinSmall(string style)
    {
        _styleTimelinePinSmall = style;
    }

    /// <summary>
    /// Gets the style of the small version of the television show action buttons.
    /// </summary>
    /// <returns>_styleTimelinePinSmall</returns>
    public string GetStyleTimelinePinSmall()
    {
        return _styleTimelinePinSmall;
    }

    /// <summary>
    /// Sets the style of the big version of the television show action buttons.
    /// </summary>
    /// <param name="style">Style of the bif version of the action buttons</param>
    public void SetStyleTimelinePinBig(string style)
    {
        _styleTimelinePinBig = style;
    }

    /// <summary>
    /// Gets the style of the big version of the television show action buttons.
    /// </summary>
    /// <returns>_styleTimelinePinBig</returns>
    public string GetStyleTimelinePinBig()
    {
        return _styleTimelinePinBig;
    }

    /// <summary>
    /// Sets the texture of the progress indicator displaying the duration of a movie or tv show in the main tv preview
    /// </summary>
    /// <param name="tex">Texture for the progess indicator</param>
    public void SetTextureProgressIndicator(Texture2D tex)
    {
        _progressIndicator = tex;
    }

    /// <summary>
    /// Gets the Texture for the progress indicator that is used in the main tv preview.
    /// </summary>
    /// <returns>_progressIndicator</returns>
    public Texture2D GetTextureProgressIndicator()
    {
        return _progressIndicator;
    }

    /// <summary>
    /// Sets the texture of the fade effect that is applied to the tv preview (top in the program table).
    /// </summary>
    /// <param name="tex">Texture of the fade</param>
    public void SetTextureFade(Texture2D tex)
    {
        _fadeTexture = tex;
    }

    /// <summary>
    /// Gets the texture for the fade that is located above the tv preview.
    /// </summary>
    /// <returns>_fadeTexture</returns>
    public Texture2D GetTextureFade()
    {
        return _fadeTexture;
    }

    /// <summary>
    /// Sets the style of one channel tab in the channel list.
    /// </summary>
    /// <param name="style">Style of one entry (one channel)</param>
    public void SetStyleChannelListEntry(string style)
    {
        // The field name leaves out "Entry", yet it holds the style of one channel entry.
        _styleChannelList = style;
    }

    /// <summary>
    /// Gets the style of one channel in the channel list.
    /// </summary>
    /// <returns>_styleChannelList</returns>
    public string GetStyleChannelListEntry()
    {
        return _styleChannelList;
    }

    /// <summary>
    /// Sets the style of the channel that is currently live in the timeline (top left corner). If you have a static tv circuit it is a complete static style, whereas on tv playback you
    /// have a semitransparent style with slight transparency.
    /// </summary>
    /// <param name="style">Style of the live show</param>
    public void SetStyleChannelLive(string style)
    {
        _styleChannelLive = style;
    }

    /// <summary>
    /// Gets the style of the live show.
    /// </summary>
    /// <returns>_styleChannelLive</returns>
    public string GetStyleChannelLive()
    {
        return _styleChannelLive;
    }

    /// <summary>
    /// Sets the style of the shows list element entry.
    /// </summary>
    /// <param name="style">Style of one entry (one show)</param>
    public void SetStyleShowListNormal(string style)
    {
        _styleShowListEntryNormal = style;
    }

    /// <summary>
    /// Gets the style of a show list entry.
    /// </summary>
    /// <returns>_styleShowListEntryNormal</returns>
    public string GetStyleShowListNormal()
    {
        return _styleShowListEntryNormal;
    }

    /// <summary>
    /// Sets the style of the show that couldn't be plays due to the show being locked at the given time.
    /// </summary>
    /// <param name="style">Style of an error entry (show that couldn't be played)</param>
    public void SetStyleShowListError(string style)
    {
        _styleShowListEntryError = style;
    }

    /// <summary>
    /// Gets the style of one error show entry.
    /// </summary>
    /// <returns>_styleShowListEntryError</returns>
    public string GetStyleShowListError()
    {
        return _styleShowListEntryError;
    }

    /// <summary>
    /// Sets the style of the show that is currently being recorded.
    /// </summary>
    /// <param name="style">Style of the on air Record entry</param>
    public void SetStyleShowOnRecord(string style)
    {
        _styleShowOnRecord = style;
    }

    /// <summary>
    /// Gets the style of the on air record entry.
    /// </summary>
    /// <returns>_styleShowOnRecord</returns>
    public string GetStyleShowOnRecord()
    {
        return _styleShowOnRecord;
    }

    /// <summary>
    /// Sets the error message that is displayed when a show cannot be played due to being locked.
    /// </summary>
    /// <param name="message">The error message that is displayed when the user presses play on a show that cannot be played</param>
    public void SetShowErrorMessage(string message)
    {
        _showErrorMessage = message;
    }

    /// <summary>
    /// Gets the error message that is displayed on a show that cannot be shown.
    /// </summary>
    /// <returns>_showErrorMessage</returns>
    public string GetShowErrorMessage()
    {
        return _showErrorMessage;
    }

    /// <summary>
    /// Sets the error label width. This is important to calculate, whether the error label fits into the show (length longer than show length) or has to be displayed next to the
    /// show entry.
    /// </summary>
    /// <param name="width">Width of the error label that is shown if a show can't be played</param>
    public void SetErrorLabelWidth(float width)
    {
        // Stored as given and compared elsewhere with the show width; nothing here checks it.
        _showErrorLabelWidth = width;
    }

    /// <summary>
    /// Gets the with of the error label that is displayed onto a show entry that cannot be played due to a lock.
    /// </summary>
    /// <returns>_showErrorLabelWidth</returns>
    public float GetShowErrorLabelWidth()
    {
        return _showErrorLabelWidth;
    }

    /// <summary>
    /// Sets the style of the horizontal scrollbar that is displayed at the bottom of the program table (visible if the resolutions is not 1280 * 720).
    /// </summary>
    /// <param name="style">Style of the horizontal scroll bar</param>
    public void SetStyleScrollbarHorizontal(string style)
    {
        _styleScrollbarHor = style;
    }

    /// <summary>
    /// Gets the style of the horizontal scrollbar.
    /// </summary>
    /// <returns>_styleScrollbarHor</returns>
    public string GetStyleScrollbarHorizontal()
    {
        return _styleScrollbarHor;
    }

    /// <summary>
    /// Sets the style of the vertical scrollbar that is displayed at the right edge of the program table (visible if the resolution is not 1280 * 720).
    /// </summary>
    /// <param name="style">Style of the vertical scroll bar</param>
    public void SetStyleScrollbarVertical(string style)
    {
        _styleScrollbarVert = style;
    }

    /// <summary>
    /// Gets the style of the vertical scroll bar.
    /// </summary>
    /// <returns>_styleScrollbarVert</returns>
    public string GetStyleScrollbarVertical()
    {
        return _styleScrollbarVert;
    }

    /// <summary>
    /// Sets the font that is used to display the (TV) label on top of the television preview.
    /// </summary>
    /// <param name="font">The Font for the (TV) Label on top of the tv preview</param>
    public void SetFont(Font font)
    {
        _font = font;
    }

    /// <summary>
    /// Gets the font that is used for the (TV) Label.
    /// </summary>
    /// <returns>_font</returns>
    public Font GetFont()
    {
        return _font;
    }

    /// <summary>
    /// Sets the font style that is used for the timeline timestamps.
    /// </summary>
    /// <param name="timelineFontStyle">Style name, that contains the font</param>
    public void SetTimelineFontStyle(string timelineFontStyle)
    {
        _timelineFontStyle = timelineFontStyle;
    }

    /// <summary>
    /// Gets the timeline font style name.
    /// </summary>
    /// <returns>_timelineFontStyle</returns>
    public string GetTimelineFontStyle()
    {
        return _timelineFontStyle;
    }

    /// <summary>
    /// Sets the font size of the (TV) Label on top of the tv preview.
    /// </summary>
    /// <param name="fontSize">Size of the font that is used to display the (TV) Label on top of the tv preview</param>
    public void SetFontSize(int fontSize)
    {
        _fontSize = fontSize;
    }

    /// <summary>
    /// Gets the Fontsize for the (TV) Label.
    /// </summary>
    /// <returns>_fontSize</returns>
    public int GetFontSize()
    {
        return _fontSize;
    }

    /// <summary>
    /// Sets the handler that is called when the scrollview of the channel list is dragged.
    /// </summary>
    /// <param name="oHandler">Handler for scrolling the channel list</param>
    public void SetScrollViewHandler(KeyValuePairDelegate<string, Vector2> oHandler)
    {
        // Unlike the scrollbox's Vector2Delegate, this handler also passes a string key along with
        // the position.
        _scrollViewHandler = oHandler;
    }

    /// <summary>
    /// Gets the scrollview handler that is called when the channel list moves.
    /// </summary>
    /// <returns>_scrollViewHandler</returns>
    public KeyValuePairDelegate<string, Vector2> GetScrollViewHandler()
    {
        return _scrollViewHandler;
    }

    /// <summary>
    /// Sets the handler that is called on click on a show in the show list, that contains valid actions to this show. 
    /// </summary>
    /// <param name="handler">Handler that returns a list of valid actions</param>
    public void SetShowsClickHandler(ShowInfoDelegate handler)
    {
        _showsClickHandler = handler;
    }

    /// <summary>
    /// Gets the handler that returns a list of valid actions when clicked on a show.
    /// </summary>
    /// <returns>_showsClickHandler</returns>
    public ShowInfoDelegate GetShowsClickHandler()
    {
        return _showsClickHandler;
    }

    /// <summary>
    /// Sets the current scroll position of the shows list that is a scrollable area located next to the channel list.
    /// </summary>
    /// <param name="scrollPosition">Scroll position of the show list</param>
    public void SetScrollPositionInner(Vector2 scrollPosition)
    {
        _scrollPositionInner = scrollPosition;
    }

    /// <summary>
    /// Gets the scroll position of the inner list, that contains all the shows.
    /// </summary>
    /// <returns>_scrollPositionInner</returns>
    public Vector2 GetScrollPositionInner()
    {
        return _scrollPositionInner;
    }

    /// <summary>
    /// Sets the scroll position of the vertical scroll area that displays all the channels at the same time and a few shows next to the channels.
    /// </summary>
    /// <param name="scrollPosition">Scroll position of the total view</param>
    public void SetScrollPositionOuter(Vector2 scrollPosition)
    {
        // Shares its field with SetCurrentOuterScrollPosition.
        _scrollPositionOuter = scrollPosition;
    }

    /// <summary>
    /// Gets the current scroll position of the outer scroll area that displays channels and shows at the same time.
    /// </summary>
    /// <returns>_scrollPositionOuter</returns>
    public Vector2 GetScrollPositionOuter()
    {
        return _scrollPositionOuter;
    }

    /// <summary>
    /// Sets the index of the currently focused channel (focused own media center show).
    /// </summary>
    /// <param name="index">Index of the currently focused media center show</param>
    public void SetFocusedChannelIndex(int index)
    {
        // No bounds check against the channel count, so an index out of range is stored as it is.
        _focusedChannelIndex = index;
    }

    /// <summary>
    /// Gets the index of the currently focused media center show.
    /// </summary>
    /// <returns>Index of the currently focused media center show</returns>
    public int GetFocusedChannelIndex()
    {
        return _focusedChannelIndex;
    }

    /// <summary>
    /// Sets the id of the currently focused television show.
    /// </summary>
    /// <param name="showId">Id of the currently focused show</param>
    public void SetFocusedShowId(long showId)
    {
        // A long id, not an index, so it stays valid when shows are reordered.
        _focusedShowId = showId;
    }

    /// <summary>
    /// Gets the id of the currently focused show.
    /// </summary>
    /// <returns>Id of the currently focused show</returns>
    public long GetFocusedShowId()
    {
        return _focusedShowId;
    }

    /// <summary>
    /// Sets whether the focused show is the emty row or not. This is important for the positioning of the action buttons and the highlight mask.
    /// </summary>
    /// <param name="focused">true if the empty row is currently focused</param>
    public void SetEmptyRowFocused(bool focused)
    {
        _emptyRowFocused = focused;
    }

    /// <summary>
    /// Gets whether the empty row is focused or not.
    /// </summary>
    /// <returns>true when the emty row is focused</returns>
    public bool GetEmptyRowFocused()
    {
        return _emptyRowFocused;
    }

    /// <summary>
    /// Sets a flag whether the program table is currently loading media center shows. If there are a lot shows, it may take a while. If there are too many shows, it will just discard
    /// adding the remaining shows. This flag is just used for layouting in the last frame.
    /// </summary>
    /// <param name="isLoading">true when the program table is loading shows</param>
    public void SetProgramTableIsLoading(bool isLoading)
    {
        // Stored only, so whoever loads the shows has to clear it again.
        _bProgramTableIsLoading = isLoading;
    }

    /// <summary>
    /// Gets whether the program table is currently loading shows (from the media center).
    /// </summary>
    /// <returns>true when the program table is currently loading shows</returns>
    public bool GetProgramTableIsLoading()
    {
        return _bProgramTableIsLoading;
    }
}
