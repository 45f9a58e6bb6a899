/*
 * Holds one element's layout settings and the geometry computed from them. The settings live in a
 * LayoutInfo that GetLayout creates on first use, and the outer class's getters and setters
 * forward to it. UpdateLayout combines those settings with the parent's size to set Width and
 * Height. Margins and relative offsets are resolved to pixels on every read, either taken as
 * stored or as a percentage of LayoutEngine's screen size. GetGlobalBoundry maps the local
 * X/Y/Width/Height box through the parent container, and the stored layouted rect is what
 * ExecuteInfoCallback hands to the registered callback.
 */
using UnityEngine;
using Object = System.Object;

public class LayoutObject
{
	/// <summary>
	/// Per-object settings. Each margin and relative offset is an int plus a flag. When the flag is
	/// set, the int is a percentage of screen width for horizontal values or screen height for
	/// vertical ones; otherwise it is pixels.
	/// </summary>
	public class LayoutInfo {
		public float m_Width;
		public int m_nWidthMeasurement;
		public float m_Height;
		public int m_nHeightMeasurement;
		public int m_nMinWidth;
		public int m_nMaxWidth;
		public int m_nMinHeight;
		public int m_nMaxHeight;

		public int m_nAlign;
		public int m_nPositioning;
		public int m_nRelativeX;
		public int m_nRelativeY;
		public bool m_bRelativeXPercentage;
		public bool m_bRelativeYPercentage;
		public int m_nMarginLeft;
		public bool m_bMarginLeftPercentage;
		public int m_nMarginRight;
		public bool m_bMarginRightPercentage;
		public int m_nMarginTop;
		public bool m_bMarginTopPercentage;
		public int m_nMarginBottom;
		public bool m_bMarginBottomPercentage;

		/// <summary>
		/// Both axes start content-measured, so UpdateLayout ignores the width and height passed
		/// here until a SetExplicit or SetPercentage call switches the measurement. A minimum of 0
		/// and a maximum of int.MaxValue mean MergeSize does not limit explicit sizes.
		/// </summary>
		public LayoutInfo(int nWidth = VALUE_UNDEFINED, int nHeight = VALUE_UNDEFINED)
		{
			m_nAlign = LayoutObject.ALIGN_DEFAULT;

			m_Width = nWidth;
			m_nWidthMeasurement = MEASUREMENT_CONTENT;
			m_nMinWidth = 0;
			m_nMaxWidth = int.MaxValue;

			m_Height = nHeight;
			m_nHeightMeasurement = MEASUREMENT_CONTENT;
			m_nMinHeight = 0;
			m_nMaxHeight = int.MaxValue;

			m_nPositioning = POSITIONING_DEFAULT;
			m_nRelativeX = 0;
			m_bRelativeXPercentage = false;
			m_nRelativeY = 0;
			m_bRelativeYPercentage = false;

			m_nMarginLeft = 0;
			m_bMarginLeftPercentage = false;
			m_nMarginRight = 0;
			m_bMarginRightPercentage = false;
			m_nMarginTop = 0;			
			m_bMarginTopPercentage = false;
			m_nMarginBottom = 0;
			m_bMarginBottomPercentage = false;
		}

		/// <summary>
		/// Adds the resolved margins, so percentage margins are converted to pixels before they are
		/// summed.
		/// </summary>
		public int GetHorizontalMargin()
		{
			return GetMarginLeft() + GetMarginRight();
		}

		public int GetVerticalMargin()
		{
			return GetMarginTop() + GetMarginBottom();
		}

		public int GetRelativeX()
		{
			if (!m_bRelativeXPercentage)
			{
				return m_nRelativeX;
			}
			return GetScreenWidthPercentage(m_nRelativeX);
		}

		public int GetRelativeY()
		{
			if (!m_bRelativeYPercentage)
			{
				return m_nRelativeY;
			}
			return GetScreenHeightPercentage(m_nRelativeY);
		}

		public int GetMarginLeft()
		{
			if (!m_bMarginLeftPercentage) {
				return m_nMarginLeft;
			}
			return GetScreenWidthPercentage(m_nMarginLeft);
		}

		public int GetMarginRight()
		{
			if (!m_bMarginRightPercentage) {
				return m_nMarginRight;
			}
			return GetScreenWidthPercentage(m_nMarginRight);
		}

		public int GetMarginTop()
		{
			if (!m_bMarginTopPercentage) {
				return m_nMarginTop;
			}
			return GetScreenHeightPercentage(m_nMarginTop);
		}

		public int GetMarginBottom()
		{
			if (!m_bMarginBottomPercentage) {
				return m_nMarginBottom;
			}
			return GetScreenHeightPercentage(m_nMarginBottom);
		}

		/// <summary>
		/// Rounds by adding 0.5 before the int cast, e.g. screen width 1024 at 15% gives 153.6 +
		/// 0.5 = 154.1, which becomes 154. The screen size is read on each call, so the result
		/// follows later changes to LayoutEngine._screenWidth.
		/// </summary>
		public int GetScreenWidthPercentage(int nPercentage)
		{
			return (int) (LayoutEngine._screenWidth * nPercentage / 100f + 0.5f);
		}

		public int GetScreenHeightPercentage(int nPercentage)
		{
			return (int) (LayoutEngine._screenHeight * nPercentage / 100f + 0.5f);
		}
	}

	// properties
	// ==========

	private GC2dDisplaylist.DisplaylistObject dObj;
	
	public const int ALIGN_LEFT = 1;
	public const int ALIGN_CENTER = 2;
	public const int ALIGN_RIGHT = 4;
	/// <summary>
	/// The horizontal flags use bits 1, 2 and 4 and the vertical flags use 16, 32 and 64, so one
	/// horizontal and one vertical flag can be OR-ed into a single value; ALIGN_DEFAULT is 17.
	/// </summary>
	public const int ALIGN_TOP = 16;
	public const int ALIGN_MIDDLE = 32;
	public const int ALIGN_BOTTOM = 64;
	public const int ALIGN_DEFAULT = ALIGN_TOP | ALIGN_LEFT;

	public const int MEASUREMENT_PERCENTAGE = 0;
	public const int MEASUREMENT_CONTENT = 1;
	public const int MEASUREMENT_EXPLICIT = 2;

	public const int POSITIONING_RELATIVE = 0;
	public const int POSITIONING_LAYOUTED = 1;
	public const int POSITIONING_DEFAULT = POSITIONING_LAYOUTED;

	/// <summary>
	/// Sentinel for "no size". MergeSize tests for it with exact equality, so only this exact value
	/// means undefined.
	/// </summary>
	public const int VALUE_UNDEFINED = 99999999;

	// Names the layout code reads for the constants above.
	public const int TYPE_PERCENT = MEASUREMENT_PERCENTAGE, TYPE_AUTO = MEASUREMENT_CONTENT, TYPE_ABSOLUTE = MEASUREMENT_EXPLICIT, NO_SIZE = VALUE_UNDEFINED;
	public const int PC_PERCENTAGE = MEASUREMENT_PERCENTAGE, PC_EXPLICIT = MEASUREMENT_EXPLICIT, PC_RELATIVE = POSITIONING_RELATIVE, PC_LAYOUTED = POSITIONING_LAYOUTED;

	public delegate void LayoutInfoCallback(Rect oLayoutedRect);
	
	private RenderParams m_oRenderParams;

	private LayoutObject m_oParent;
	private string m_strName = string.Empty;
	private string m_strParentId = string.Empty;

	private int m_nX;
	private int m_nY;
	/// <summary>
	/// Stays at the sentinel until UpdateLayout or the Width/Height setters assign a real size.
	/// </summary>
	private float m_Width = VALUE_UNDEFINED;
	private float m_Height = VALUE_UNDEFINED;

	/// <summary>
	/// Read it only through GetLayout, which creates it if it does not exist yet.
	/// </summary>
	private LayoutInfo m_oLayout;

	private Rect m_oLayoutedRect;

	private LayoutInfoCallback m_InfoCallback;

	public LayoutObject()
	{

	}
	
	public GC2dDisplaylist.DisplaylistObject DisplayObject
	{
		get { return dObj; }
		set { dObj = value; }
	}

	public void SetInfoCallback(LayoutInfoCallback oCallback)
	{
		m_InfoCallback = oCallback;
	}

	/// <summary>
	/// Passes whatever rect SetLayoutedRect last stored, so call SetLayoutedRect first for the
	/// callback to see the new rect. Does nothing when no callback is set.
	/// </summary>
	public void ExecuteInfoCallback()
	{
		if (m_InfoCallback != null)
		{
			m_InfoCallback(m_oLayoutedRect);
		}
	}
	
	public void SetParentId(string strParentId)
	{
		m_strParentId = strParentId;
	}
	
	public string GetParentId()
	{
		return m_strParentId;
	}
	
	public void SetRenderParams(RenderParams oParams)
	{
		m_oRenderParams = oParams;
	}
	
	public RenderParams GetRenderParams()
	{
		return m_oRenderParams;
	}
	
	public void SetLayoutedRect(Rect oRect)
	{
		m_oLayoutedRect = oRect;
	}
	
	public Rect GetLayoutedRect()
	{
		return m_oLayoutedRect;
	}
	
	/// <summary>
	/// Creates the settings lazily, so every forwarding member below works on a fresh object and
	/// sees the LayoutInfo defaults.
	/// </summary>
	public LayoutInfo GetLayout() {
		if (m_oLayout == null) {
			m_oLayout = new LayoutInfo();
		}
		return m_oLayout;
	}
	
	public void SetAlign(int align) {
		GetLayout().m_nAlign = align;
	}
	
	public void SetPositioning(int positioning) {
		GetLayout().m_nPositioning = positioning;
	}
	
	public int GetPositioning() {
		return GetLayout().m_nPositioning;
	}
	
	public int GetRelativeX() {
		return GetLayout().GetRelativeX();
	}
	
	public int GetRelativeY() {
		return GetLayout().GetRelativeY();
	}
	
	public void SetRelativeX(int nX) {
		GetLayout().m_nRelativeX = nX;
	}
	
	public void SetRelativeY(int nY) {
		GetLayout().m_nRelativeY = nY;
	}
	
	public void SetRelativeXPercentage(bool bPercentage) {
		GetLayout().m_bRelativeXPercentage = bPercentage;
	}
	
	public void SetRelativeYPercentage(bool bPercentage) {
		GetLayout().m_bRelativeYPercentage = bPercentage;
	}
	
	/// <summary>
	/// Sets the measurement mode and the value together. The margin setters further down change
	/// only the number, and their percentage flags are set separately, in either order.
	/// </summary>
	public void SetExplicitWidth(float width) {
		GetLayout().m_nWidthMeasurement = MEASUREMENT_EXPLICIT;
		GetLayout().m_Width = width;
	}
	
	public void SetExplicitHeight(float height) {
		GetLayout().m_nHeightMeasurement = MEASUREMENT_EXPLICIT;
		GetLayout().m_Height = height;
	}
	
	public void SetPercentageWidth(float width) {
		GetLayout().m_nWidthMeasurement = MEASUREMENT_PERCENTAGE;
		GetLayout().m_Width = width;
	}
	
	public void SetPercentageHeight(float height) {
		GetLayout().m_nHeightMeasurement = MEASUREMENT_PERCENTAGE;
		GetLayout().m_Height = height;
	}

	public LayoutObject Parent {
		get {return this.m_oParent;}
		set {this.m_oParent = value;
		}
	}
	
	public string Name {
		get {return this.m_strName;}
		set {this.m_strName = value;}
	}
	
	public int X {
		get {return this.m_nX;}
		set {this.m_nX = value;}
	}

	public int Y {
		get {return this.m_nY;}
		set {this.m_nY = value;}
	}

	public float Width {
		get {return this.m_Width;}
		set {this.m_Width = value;}
	}
	
	public float Height {
		get {return this.m_Height;}
		set {this.m_Height = value;}
	}

	public int GetHorizontalMargin()
	{
		return GetLayout().GetHorizontalMargin();
	}
	
	public int GetVerticalMargin()
	{
		return GetLayout().GetVerticalMargin();
	}

	/// <summary>
	/// Before UpdateLayout runs, m_Width still holds VALUE_UNDEFINED, so this returns the sentinel
	/// plus the margins.
	/// </summary>
	public float GetWidthIncludingMargins()
	{
		return m_Width + GetHorizontalMargin();
	}

	public float GetHeightIncludingMargins()
	{
		return m_Height + GetVerticalMargin();
	}
	
	public int GetLeftMargin()
	{
		return GetLayout().GetMarginLeft();
	}

	public int GetRightMargin()
	{
		return GetLayout().GetMarginRight();
	}

	public int GetTopMargin()
	{
		return GetLayout().GetMarginTop();
	}

	public int GetBottomMargin()
	{
		return GetLayout().GetMarginBottom();
	}

	public void SetLeftMargin(int nMargin)
	{
		GetLayout().m_nMarginLeft = nMargin;
	}

	public void SetRightMargin(int nMargin)
	{
		GetLayout().m_nMarginRight = nMargin;
	}

	public void SetTopMargin(int nMargin)
	{
		GetLayout().m_nMarginTop = nMargin;
	}

	public void SetBottomMargin(int nMargin)
	{
		GetLayout().m_nMarginBottom = nMargin;
	}

	public void SetMarginLeftPercentage(bool bPercentage)
	{
		GetLayout().m_bMarginLeftPercentage = bPercentage;
	}

	public void SetMarginRightPercentage(bool bPercentage)
	{
		GetLayout().m_bMarginRightPercentage = bPercentage;
	}

	public void SetMarginTopPercentage(bool bPercentage)
	{
		GetLayout().m_bMarginTopPercentage = bPercentage;
	}

	public void SetMarginBottomPercentage(bool bPercentage)
	{
		GetLayout().m_bMarginBottomPercentage = bPercentage;
	}

	/// <summary>
	/// With no parent, returns an all-zero Rect. The cast throws InvalidCastException if the parent
	/// is not a LayoutContainer. Width and height are the differences between the two transformed
	/// corners, so they follow whatever mapping ToGlobalPoint applies.
	/// </summary>
	public Rect GetGlobalBoundry() {
		Rect oBoundry = new Rect();
		
		LayoutContainer parentContainer = (LayoutContainer) Parent;
		if (parentContainer == null) {
			return oBoundry;
		}
	
		Vector2 leftTop = parentContainer.ToGlobalPoint(new Vector2(X, Y));
		Vector2 rightBottom = parentContainer.ToGlobalPoint(new Vector2(X + Width, Y + Height));
		oBoundry.x = leftTop.x;
		oBoundry.y = leftTop.y;
		oBoundry.width = rightBottom.x - leftTop.x;
		oBoundry.height = rightBottom.y - leftTop.y;
		
		return oBoundry;
	}
	
	/// <summary>
	/// Returns true for every instance of this class.
	/// </summary>
	public bool IsLayoutable()
	{
		return true;
	}
	
	/// <summary>
	/// Percentage width example: parent width 800 at 25% gives 200.5, cast to 200, and left and
	/// right margins of 10 each reduce it to 180. Percentage height subtracts no vertical margins.
	/// Content measurement produces the sentinel, which MergeSize turns into the minimum size, 0 by
	/// default. Explicit sizes pass through unchanged and are then clamped to the min/max range.
	/// </summary>
	public virtual void UpdateLayout(float parentExplicitWidth, float parentExplicitHeight) {
		LayoutInfo layout = GetLayout();
		float explicitWidth = VALUE_UNDEFINED;
		switch (layout.m_nWidthMeasurement) {
		case MEASUREMENT_PERCENTAGE:
			// The cast truncates after 0.5 is added, which rounds the positive percentage result
			// to the nearest whole pixel.
			explicitWidth = (int)(parentExplicitWidth * (layout.m_Width/100.0f) + 0.5f);
			explicitWidth -= GetHorizontalMargin();
			break;
		case MEASUREMENT_CONTENT:
			explicitWidth = VALUE_UNDEFINED;
			break;
		case MEASUREMENT_EXPLICIT:
			explicitWidth = layout.m_Width;
			break;
		}

		float explicitHeight = VALUE_UNDEFINED;
		switch (layout.m_nHeightMeasurement) {
		case MEASUREMENT_PERCENTAGE:
			explicitHeight = (int)(parentExplicitHeight * (layout.m_Height/100.0f) + 0.5f);
			break;
		case MEASUREMENT_CONTENT:
			explicitHeight = VALUE_UNDEFINED;
			break;
		case MEASUREMENT_EXPLICIT:
			explicitHeight = layout.m_Height;
			break;
		}
		
		// Overwrites Width and Height on every call, including any values assigned earlier through
		// the setters.
		Width = MergeSize(explicitWidth, layout.m_nMinWidth, layout.m_nMaxWidth);
		Height = MergeSize(explicitHeight, layout.m_nMinHeight, layout.m_nMaxHeight);
	}

	/// <summary>
	/// An undefined size returns nMin. Otherwise the size is clamped to [nMin, nMax], e.g. an
	/// explicit 500 with min 0 and max 300 gives 300, and 50 with min 100 gives 100. Because Max is
	/// applied last, nMin wins when nMin exceeds nMax.
	/// </summary>
	public float MergeSize(float nExplicit, int nMin, int nMax)
	{
		if (nExplicit == VALUE_UNDEFINED) {
			return nMin;
		}
		return Mathf.Max(nMin, Mathf.Min(nMax, nExplicit));
	}

}
