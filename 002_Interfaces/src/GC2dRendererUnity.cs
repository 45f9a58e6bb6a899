/*
 * Draws a sorted display list of 2D items with Unity's immediate-mode GUI into render textures,
 * one per layer and per stereo view. OnGUI runs for each GUI event. It feeds the event to the
 * focus and input managers, sorts the list, clears the layer textures on Repaint and calls
 * RenderDisplayList once for each view the stereo type needs. RenderDisplayList places each item
 * from its position, offset transform, anchor and stereo shift, binds its layer's texture and
 * draws it by type, passing user changes to the item's handlers. CreateLayerTexture makes textures
 * lazily, and Clear blanks the next repaint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GC2dRendererUnity : GC2dRenderer
{
	/// <summary>
	/// Five arrays of 24 layer textures, picked by stereo side: 0 outer left, 1 left, 2 middle, 3
	/// right, 4 outer right, the same numbers RenderDisplayList takes. The index is the item's
	/// layer, so layers run from 0 to 23, and a larger layer makes GetRenderTexture throw
	/// IndexOutOfRangeException. Entries stay null until CreateLayerTexture fills them, and a null
	/// entry is never cleared or bound.
	/// </summary>
	private RenderTexture[] _layerTexturesLeftOuter = new RenderTexture[24];
	private RenderTexture[] _layerTexturesLeft = new RenderTexture[24];
	private RenderTexture[] _layerTexturesMiddle = new RenderTexture[24];
	private RenderTexture[] _layerTexturesRight = new RenderTexture[24];
	private RenderTexture[] _layerTexturesRightOuter = new RenderTexture[24];

    /// <summary>
    /// Holds the active render texture saved by BeginRenderTextureGUI and put back by
    /// EndRenderTextureGUI. OnGUI also writes it while clearing on Repaint. That clearing step
    /// restores it before any RenderDisplayList call begins.
    /// </summary>
    private RenderTexture m_PreviousActiveTexture;

    /// <summary>
    /// Fetched in Init. When it is not null, RenderDisplayList sets it as GUI.skin at the start of
    /// every pass, so the skin label, button, toggle and scrollbar styles used as fallbacks below
    /// come from it.
    /// </summary>
    protected GUISkin _playerUISkin           = null;

	/// <summary>
	/// Set by Clear. The next Repaint event still clears every layer texture, but it then resets
	/// the flag and returns before any display list is drawn, so exactly one repainted frame shows
	/// empty layers. Input and layout events that arrive before that repaint are handled as usual.
	/// </summary>
	private bool              _requestClear   = false;

	private GUIStyle focusStyle;

	/// <summary>
	/// Draws Image items and combobox icons. It is created in Init, so Init has to run before an
	/// OnGUI pass reaches such an item.
	/// </summary>
	private TextureRenderer _textureRenderer;

	private Texture myTexture;

	/// <summary>
	/// A 1x1 texture for the program table's loading overlay, built on first use and then reused on
	/// every later GUI event.
	/// </summary>
	private Texture2D _loadingOverlayTexture;

	public GC2dRendererUnity()
	{}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Runs the base initialisation first, then takes the skin from the style library, makes the
	/// texture renderer and drops any pending clear request.
	/// </summary>
	public override void Init()
	{
		base.Init();
		_playerUISkin           = StyleLibrary.Instance.GetGUISkin();

        _textureRenderer = new TextureRenderer();
		_requestClear    = false;
	}

	/// <summary>
	/// Returns only the side 1 array, the one that mono rendering and the side-by-side left view
	/// draw into. The other four arrays are reachable only inside this class.
	/// </summary>
	public override RenderTexture[] GetRenderTextures()
	{
		return _layerTexturesLeft;
	}

    /// <summary>
    /// Remembers the currently active render texture, then binds the target. With a null target the
    /// active texture stays as it is, but the save still happens, so the matching
    /// EndRenderTextureGUI restores that same texture.
    /// </summary>
    protected void BeginRenderTextureGUI(RenderTexture targetTexture)
    {
        m_PreviousActiveTexture = RenderTexture.active;
        if (targetTexture != null)
        {
            RenderTexture.active = targetTexture;
        }
    }
    
    /// <summary>
    /// Rebinds whichever texture was saved last, by BeginRenderTextureGUI or by OnGUI's clearing
    /// step.
    /// </summary>
    protected void EndRenderTextureGUI()
    {		
        RenderTexture.active = m_PreviousActiveTexture;		
    }

	/// <summary>
	/// Unity calls this for every GUI event of a frame (layout, repaint, mouse, keyboard), not once
	/// per frame. Every item is issued on every event because immediate-mode controls are matched
	/// between events by the order in which they are drawn. Only the clearing step is tied to
	/// Repaint.
	/// </summary>
	void OnGUI()
	{
        // Tab, whether it arrives as a key code or as a typed character, is marked used. Later
        // controls then see it as EventType.Used, and the GUI's own tab navigation does not move
        // keyboard focus, which leaves focus movement to FocusManager.
        if (Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t')
        {
            Event.current.Use();
        }
        
        //detect focus killing
        if (Event.current.type == EventType.MouseDown && Event.current.button == 0)
        {
            // A left-button press anywhere deactivates FocusManager before FocusManager processes
            // the same event at the next step.
            FocusManager.getInstance.Deactivate();
        }
        
        // Focus handling runs before general input handling, and both run before any item is
        // drawn, so the controls issued in this same event see the state they change.
        FocusManager.getInstance.CheckAndProcessInput(Event.current);
		InputManager.Instance.HandleInput(Event.current);

        // Called on every event, before this method binds any layer texture.
        StartUpManager.Instance.OnErrorGUI();

        if (DisplaylistToRender != null)
        {
            // The list is sorted on every event so its order stays the same across the events of a
            // frame, which keeps controls matched. Sorting also groups the items of one layer
            // together, so the bound texture changes only at layer boundaries. Later items in a
            // layer draw over earlier ones.
            DisplaylistToRender.SortByLayerAndRenderPriority();
        }

		// Clearing happens only on Repaint, so each drawn frame starts from blank layer textures.
		// Other event types produce no drawing that would need wiping.
		if(Event.current.type == EventType.Repaint)
		{
            // clear the rendertextures on repaint
            m_PreviousActiveTexture = RenderTexture.active;
            // Layer 0 is cleared to opaque black, and layers 1 to 23 to grey with zero alpha. Only
            // the bottom layer is opaque, and every upper layer starts fully transparent.
            for (int i = 0; i < 24; i++)
			{
				Color clearColor;
				if(i == 0)
				{
					clearColor = new Color(0.0f,0.0f,0.0f,1.0f);
				}
				else
				{
					clearColor = new Color(0.5f,0.5f,0.5f,0.0f);
				}

                // Without a side argument this is side 1, so the left or mono texture of each
                // layer is cleared in every mode. The switch adds side 3 for side-by-side, and
                // sides 0, 2, 3 and 4 for the five-view mode. ClearTexture ignores layers that
                // were never created.
                RenderTexture texture = GetRenderTexture(i);
                ClearTexture(texture, clearColor);

				// The views cleared here depend only on the compositor's stereo type, without the
				// IsStereoEnabled check used for drawing below. Extra views are therefore cleared
				// even when stereo drawing is off.
				switch(ScreenCompositor.GetInstance().m_StereoType)
				{
					case StereoTypeEnum.SideBySide:
						ClearTexture(GetRenderTexture(i, 3), clearColor);
					break;
					case StereoTypeEnum.Tridelity:
			        ClearTexture(GetRenderTexture(i, 0), clearColor);
					ClearTexture(GetRenderTexture(i, 2), clearColor);
					ClearTexture(GetRenderTexture(i, 3), clearColor);
					ClearTexture(GetRenderTexture(i, 4), clearColor);
					break;
				}
			}
            // ClearTexture leaves the last cleared texture bound, so this restores the texture
            // that was active before the loop.
            RenderTexture.active = m_PreviousActiveTexture;
			if(_requestClear)
			{
				_requestClear = false;
				return;
			}
		}

		// Mono draws view 1 only. With stereo on, side-by-side draws views 1 and 3, the five-view
		// mode draws views 0 to 4, and any other stereo type draws nothing. Each call issues every
		// item's controls again, so in stereo one item's control is issued once per view on each
		// event.
		if(IsStereoEnabled())
		{
			switch(ScreenCompositor.GetInstance().m_StereoType)
			{
				case StereoTypeEnum.SideBySide:
					RenderDisplayList(1);
					RenderDisplayList(3);
				break;
				case StereoTypeEnum.Tridelity:
					RenderDisplayList(0);
					RenderDisplayList(1);
					RenderDisplayList(2);
					RenderDisplayList(3);
					RenderDisplayList(4);
				break;
			}
		}
		else
		{
			RenderDisplayList(1);
		}
	}

    /// <summary>
    /// Binds the texture and clears only its colour, leaving depth untouched. The texture stays
    /// bound afterwards, so the caller has to restore RenderTexture.active. A null texture is
    /// skipped and the active texture is left as it was.
    /// </summary>
    private void ClearTexture(RenderTexture texture, Color clearColor)
    {
        if (texture != null)
        {
            RenderTexture.active = texture;
            GL.Clear(false, true, clearColor);
        }
    }

	/// <summary>
	/// Renders the display list.
	/// </summary>
	/// <param name="nStereoSide">
	/// 0 outer left
	/// 1 left
	/// 2 middle
	/// 3 right
	/// 4 outer right
	/// </param>
	private void RenderDisplayList(int nStereoSide = 1)
	{
		// Draws every item of the display list for one view, nStereoSide 0 to 4, into that view's
		// layer textures. With no list it does nothing, not even switching textures.
		if (DisplaylistToRender != null)
        {
			if (_playerUISkin != null)
            {
                // GUI.skin stays set after this pass, so every skin style used as a fallback below
                // comes from the player skin whenever that skin exists.
                GUI.skin = _playerUISkin;
            }

			#region FOCUS_HANDLING
			// The texture bound for the previous item. Null means BeginRenderTextureGUI has not
			// yet been called in this pass.
			RenderTexture  layerLastTexture = null;
			RenderTexture  currentLayerTexture = null;
            #endregion

            // Asks for keyboard focus on the control named "focused". Items with Focus set give
            // their control that name through SetNextControlName below. When FocusManager reports
            // an empty focus, keyboard focus is cleared instead.
            if (FocusManager.getInstance.IsActive)
            {
                GUI.FocusControl("focused");
                if (FocusManager.getInstance.GetFocus() == String.Empty)
                {
                    GUI.FocusControl(String.Empty);
                }
            }

			// The screen position of a Scrollbox whose scroll view is still open. Items drawn
			// while that view is open sit inside it, so subtracting this makes their positions
			// local to it. It returns to zero when the view closes.
			Vector2 boxOffset = Vector2.zero;

            // The index i also names each control, so control names depend on an item's sorted
            // position, not on the item itself.
            for (int i=0;i <  DisplaylistToRender.Displaylist.Count;i++)
	        {
                // Reset transformation.
                GUI.matrix = Matrix4x4.identity;

				var item = DisplaylistToRender.Displaylist[i];

				// This is the side 1 texture by default. When the first items have no texture,
				// nothing is bound and they draw into whatever texture is already active. Once a
				// texture has been bound, a later null texture sets RenderTexture.active to null.
				currentLayerTexture = GetRenderTexture(item.Layer, nStereoSide);

                if (layerLastTexture != currentLayerTexture)
                {
                    // Only the first switch goes through BeginRenderTextureGUI, and later switches
                    // assign directly. That way m_PreviousActiveTexture keeps the texture from
                    // before the pass, for EndRenderTextureGUI to restore.
                    if (layerLastTexture == null)
                    {
                        BeginRenderTextureGUI(currentLayerTexture);
                    }
                    else
                    {
                        RenderTexture.active = currentLayerTexture;
                    }
                    layerLastTexture = currentLayerTexture;
                }

                // The render position is the item position plus its offset transform's position,
                // and the size is scaled by the transform's lossy scale. Example: position (100,
                // 50), offset (10, 0), size (200, 40) and scale 1.5 give position (110, 50) and
                // size (300, 60).
                Vector2 positionToRender = item.Position;
                positionToRender.x += item.Offset.position.x;
                positionToRender.y += item.Offset.position.y;

                Vector2 sizeToRender = item.Size;
                sizeToRender.x *= item.Offset.lossyScale.x;
                sizeToRender.y *= item.Offset.lossyScale.y;

                // The rotation pivot, placed on the anchor point of the unscaled rect. For top and
                // left anchors it stays at the item position.
                Vector2 placementPosition = item.Position;

                // Anchors keep the matching edge or centre still while the item scales. Middle
                // moves the rect up by half the growth, and bottom by all of it. Continuing the
                // example with growth 20, middle gives y 40, and bottom gives y 30, so the bottom
                // edge stays at 90. Middle is tested first, so it wins when both bits are set.
                if ((item.TransformAnchor & Anchor.AnchorMiddle) != 0)
                {
                    placementPosition.y = item.Position.y + item.Size.y / 2;
                    positionToRender.y -= (sizeToRender.y - item.Size.y) / 2;
                }
                else if ((item.TransformAnchor & Anchor.AnchorBottom) != 0)
                {
                    placementPosition.y = item.Position.y + item.Size.y;
                    positionToRender.y -= (sizeToRender.y - item.Size.y);
                }

                // The same rule applies on x: centre shifts left by half the width growth, and
                // right by all of it. Example: x 110 with width growing from 200 to 300 gives x 60
                // for centre and x 10 for right, which keeps the right edge at 310.
                if ((item.TransformAnchor & Anchor.AnchorCenter) != 0)
                {
                    placementPosition.x = item.Position.x + item.Size.x / 2;
                    positionToRender.x -= (sizeToRender.x - item.Size.x) / 2;
                }
                else if ((item.TransformAnchor & Anchor.AnchorRight) != 0)
                {
                    placementPosition.x = item.Position.x + item.Size.x;
                    positionToRender.x -= (sizeToRender.x - item.Size.x);
                }

				// Inside an open Scrollbox view, this turns the screen position into one local to
				// that view.
				positionToRender -= boxOffset;

                // The rotation in degrees about z of the offset transform. Labels and images apply
                // it around the pivot, and the matrix reset at the top of the loop keeps it from
                // carrying over to the next item.
                float rotation = item.Offset.rotation.eulerAngles.z;
                // oldColor is always white, so every item that changes GUI.color leaves it white
                // afterwards, not at its earlier value.
                Color oldColor = Color.white;

                // Horizontal parallax, with a shift equal to ZPosition times the stereo strength.
                // Views 1 and 3 move left and right by that shift, views 0 and 4 by twice it, and
                // view 2 not at all. Example: Z 2 and strength 3 move x by -12, -6, 0, +6 and +12
                // for views 0 to 4. The check reads the base class field m_stereoType, not the
                // compositor.
                if (m_stereoType != StereoTypeEnum.None && nStereoSide!=2)
                {
                    float stereoStrength = item.ZPosition * m_fStereoStrength;
                    if(nStereoSide == 0)
                    {
                        positionToRender.x -= stereoStrength*2;
                    }	
                    else if(nStereoSide == 4)
                    {
                        positionToRender.x += stereoStrength*2;
                    }	
                    else if(nStereoSide == 1)
                    {
                        positionToRender.x -= stereoStrength;
                    }	
                    else if(nStereoSide == 3)
                    {
                        positionToRender.x += stereoStrength;
                    }	
                }

                // Names each control after its index unless high performance mode is on. For
                // focused items, the "focused" name set just after this replaces it, because only
                // the last name given before a control applies.
                if (!HighPerformance.active)
                {
                    GUI.SetNextControlName("element" + i);
                }

                switch (DisplaylistToRender.Displaylist[i].Type)            
                {
                    
                    case GC2dDisplaylist.DisplaylistObjectType.Label:
                        GC2dDisplaylist.DisplaylistObjectLabel label = (GC2dDisplaylist.DisplaylistObjectLabel)item;
                        if (label.Focus)
                        {
                            GUI.SetNextControlName("focused");
                        }

                        // The label style comes from the library when Style is set and found,
                        // otherwise from the skin's label style. The object is not copied, so the
                        // content offset, font, alignment, wrapping and clipping written below
                        // stay on it for later users of the same style.
                        GUIStyle style = null;

                        if (!String.IsNullOrEmpty(label.Style))
                        {
                           style = StyleLibrary.Instance.GetGUIStyle(label.Style); 
                        }

						// The library style's own font size is saved here so it can be put back at
						// the end of this case, after the auto-shrink and FontSize changes. A
						// value of -1 marks a skin fallback, whose size is not put back.
						int fontSize = -1;
						if(style != null)
						{
							fontSize = style.fontSize;
						}
                        
						if(style == null)
						{
							style = GUI.skin.label;
						}

						style.contentOffset = label.ContentOffset;

                        // A FontSize of -1 keeps the style's own size.
                        if (label.FontSize != -1)
                        {
                            style.fontSize = label.FontSize;
                        } 

                        if (label.Font != null)
                        {
                            style.font = label.Font;
                        }

                        // Tints everything drawn for this label, including the focus border.
                        GUI.color = label.Color2d;

                        style.alignment = label.TextAlignment;
                        style.wordWrap = label.WordWrap;
                        style.clipping = label.Overflow ? TextClipping.Overflow : TextClipping.Clip;

                        if (rotation != 0)
                        {
                            GUIUtility.RotateAroundPivot(rotation, new Vector2(placementPosition.x, placementPosition.y));
                        }

                        // Auto-shrink for single-line labels that don't scroll, wrap or overflow.
                        // Line breaks are removed, then the font size drops by one while the
                        // measured width exceeds the render width, down to a floor of 4. After the
                        // first step the measurement includes a trailing "..." that is never
                        // drawn. Example: a width of 100 and text 120 wide at size 20 steps
                        // through 19, 18 and so on until the text plus dots fits. The stripped
                        // text is written back into the item.
                        if (!String.IsNullOrEmpty(label.Text) && label.Text.Length > 0 && !label.Scrollable && !label.WordWrap && !label.Overflow)
                        {
                            string toTestText = label.Text.Substring(0);
                            // remove all newlines
                            toTestText = toTestText.Replace("\n", string.Empty);
                            toTestText = toTestText.Replace("\r", string.Empty);
                            // Measured with only the font and size, without the style's padding or
                            // content offset.
                            float stringsize = GetTextWidth(toTestText, style.fontSize, style.font);

                            while (sizeToRender.x < stringsize && style.fontSize > 4)
                            {
                                style.fontSize--;

                                stringsize = GetTextWidth(toTestText + "...", style.fontSize, style.font);
                            }

                            label.Text = toTestText;
                        }

                        // Scrolling labels draw inside a scroll view whose content is the full
                        // height of the wrapped text. The item, not the renderer, stores the
                        // scroll position.
                        if (label.Scrollable)
                        {
                            GUIStyle style_scroll_vert_label = null;
                            GUIStyle style_scroll_thumb_label = null;

                            // Scrollbar styles come from the item's four textures when all of them
                            // are set, otherwise from the library by name and by name plus
                            // "Thumb", otherwise from the skin. Scroll lists, comboboxes and
                            // scroll boxes use the same order.
                            if (label.NormalVertical != null && label.HoverVertical != null && label.ActiveVertical != null && label.ScrollBarVertical != null)
                            {
                                style_scroll_thumb_label = new GUIStyle();
                                style_scroll_thumb_label.normal.background = label.NormalVertical;
                                style_scroll_thumb_label.hover.background = label.HoverVertical;
                                style_scroll_thumb_label.active.background = label.ActiveVertical;

                                style_scroll_vert_label = new GUIStyle();
                                style_scroll_vert_label.normal.background = label.ScrollBarVertical;
                            }
                            else if (!String.IsNullOrEmpty(label.StyleScrollVertical))
                            {
                                style_scroll_vert_label = StyleLibrary.Instance.GetGUIStyle(label.StyleScrollVertical);

                                style_scroll_thumb_label = StyleLibrary.Instance.GetGUIStyle(label.StyleScrollVertical + "Thumb");
                            }

                            if (style_scroll_vert_label == null)
                            {
                                style_scroll_vert_label = GUI.skin.verticalScrollbar;
                            }
                            if (style_scroll_thumb_label == null)
                            {
                                style_scroll_thumb_label = GUI.skin.verticalScrollbarThumb;
                            }

                            // A negative ScrollBarWidth keeps the styles' own widths.
                            if (label.ScrollBarWidth >= 0)
                            {
                                style_scroll_vert_label.fixedWidth = label.ScrollBarWidth;
                                style_scroll_thumb_label.fixedWidth = label.ScrollBarWidth;
                            }

                            // The content width is the view width minus the bar and one pixel, and
                            // the height is what the style needs to wrap the text at that width.
                            // Example: a view 300 wide with a 12 px bar gives 287.
                            float height = style.CalcHeight(new GUIContent(label.Text), sizeToRender.x - style_scroll_vert_label.fixedWidth - 1);

                            Vector2 sizeText = new Vector2(sizeToRender.x - style_scroll_vert_label.fixedWidth - 1, height);
                            Vector2 sizeRec = new Vector2(sizeToRender.x - style_scroll_vert_label.fixedWidth - 1, positionToRender.y);

                            // Hands the computed position and sizes back to the item.
                            label.RectPosition(positionToRender);
                            label.RecSize(sizeRec);
                            label.TextSize(sizeText);

                            // Neither bar is forced, so the vertical bar appears only when the
                            // text height exceeds the view height.
                            Vector2 scrollPos = GUI.BeginScrollView(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), label.CurrentScrollPos, new Rect(0, 0, sizeToRender.x - style_scroll_vert_label.fixedWidth - 1, height), false, false, GUI.skin.horizontalScrollbar, style_scroll_vert_label);

                            GUI.Label(new Rect(0, 0, sizeToRender.x - style_scroll_vert_label.fixedWidth - 1, height), label.Text, style);

                            GUI.EndScrollView();

                            // A changed scroll position, whether from dragging or the wheel, is
                            // reported to the item. The next event passes the stored
                            // CurrentScrollPos back in.
                            if (scrollPos != label.CurrentScrollPos)
                            {
                                label.ScrollViewHandler(scrollPos);
                            }
                        }
                        else
                        {
                            GUI.Label(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), label.Text, style);
                        }

                        // The focus border is four 2 px strips drawn from the style's focused
                        // background. Example: for rect (10, 20, 100, 30), the top strip is (10,
                        // 20, 100, 2) and the bottom strip is (10, 48, 100, 2). The left and right
                        // strips sit at x 10 and 108, starting at y 22 with height 28.
                        if (label.Focus)
                        {
                            int borderWidth = 2;
                            int borderHeight = 2;

                            Rect leftBorder = new Rect(positionToRender.x, positionToRender.y+borderWidth, borderHeight, sizeToRender.y-borderWidth);
                            Rect rightBorder = new Rect(positionToRender.x + sizeToRender.x - borderHeight, positionToRender.y+borderWidth, borderHeight, sizeToRender.y-borderWidth);
                            Rect topBorder = new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, borderWidth);
                            Rect bottomBorder = new Rect(positionToRender.x, positionToRender.y + sizeToRender.y - borderWidth, sizeToRender.x, borderWidth);

                            GUI.DrawTexture(leftBorder, style.focused.background);
                            GUI.DrawTexture(rightBorder, style.focused.background);
                            GUI.DrawTexture(topBorder, style.focused.background);
                            GUI.DrawTexture(bottomBorder, style.focused.background);
                        }

                        // Puts back the library style's size that was changed above. Skin
                        // fallbacks are left at the changed size.
                        if (style != null && fontSize != -1)
                        {
                            style.fontSize = fontSize;
                        }
                        
                        style = null;

                        GUI.color = oldColor;
                    break;
                    
                    
                    case GC2dDisplaylist.DisplaylistObjectType.Image:
                        GC2dDisplaylist.DisplaylistObjectImage image = (GC2dDisplaylist.DisplaylistObjectImage)item;

                        // Unity's object test is false for a null or destroyed texture, and then
                        // nothing is drawn for this item.
                        if (image.Image)
						{
							GUI.color = image.Color2d;

							if(rotation != 0)
							{
								GUIUtility.RotateAroundPivot(rotation, new Vector2(placementPosition.x, placementPosition.y));
							}
														
							// Flipping moves the top to the bottom edge and negates the height, so
							// the texture is drawn upside down. Example: y 50 with height 40
							// becomes y 90 with height -40.
							if(image.FlipTexture)
							{
								positionToRender.y += sizeToRender.y;
								
								sizeToRender.y = sizeToRender.y * -1.0f;
							}
							
							_textureRenderer.RenderArea(m_stereoType, image.StereoType, nStereoSide,  new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), image.Image, image.Blend, image.YUVFormatted, image.ScaleMode, image.Aspect);
								
								GUI.color = oldColor;
						}
                    break;

                    case GC2dDisplaylist.DisplaylistObjectType.Button:

                        GC2dDisplaylist.DisplaylistObjectButton button = (GC2dDisplaylist.DisplaylistObjectButton)item;

                        if (button.Focus)
                        {
                            GUI.SetNextControlName("focused");
                        } 

                        GUI.enabled = button.Enabled;
                        GUIStyle buttonStyle = null;
                        if (!String.IsNullOrEmpty(button.Style))
                        {
                            // Buttons work on a copy of the library or skin style, so the texture
                            // and offset changes below stay local to this draw.
                            buttonStyle = new GUIStyle(StyleLibrary.Instance.GetGUIStyle(button.Style));
                        }


                        if (buttonStyle == null)
                        {
                            buttonStyle = new GUIStyle(GUI.skin.button);
                        }

                        // Custom textures replace the style's backgrounds only when all three
                        // states are given.
                        if (button.Normal != null && button.Hover != null && button.Active != null)
                        {
                            buttonStyle.normal.background = button.Normal;
                            buttonStyle.hover.background = button.Hover;
                            buttonStyle.active.background = button.Active;
                        }
                        
                        if(button.FocusTexture != null)
                        {
                            buttonStyle.focused.background = button.FocusTexture;
                        }

                        buttonStyle.contentOffset = button.ContentOffset;


                        GUI.color = button.Color2d;

                        Rect rectDim = new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y);

                        // Scale to fit shrinks the rect to the aspect of the normal background.
                        // The returned x is added once for centre anchors, twice for right anchors
                        // and not at all for left anchors, while y is always added. Example: a
                        // returned x of 15 moves a centred button 15 px and a right-anchored one
                        // 30 px.
                        if (button.ScaleMode == ScaleMode.ScaleToFit)
                        {
                            Rect scaledRect = TextureRenderer.ScaleToFit(rectDim, buttonStyle.normal.background.width, buttonStyle.normal.background.height);
							if((item.TransformAnchor & Anchor.AnchorCenter) != 0)
							{
								rectDim.x += scaledRect.x;
							}
							else if((item.TransformAnchor & Anchor.AnchorRight) != 0)
							{
								rectDim.x += scaledRect.x * 2;
							}
                            rectDim.y += scaledRect.y;
                            rectDim.size = scaledRect.size;
                        }

                        // A repeat button returns true while it is held, so the handler can run
                        // many times per press. A plain button reports once, on release.
                        if (button.Repeat)
                        {
                            if (GUI.RepeatButton(rectDim, new GUIContent(button.Content), buttonStyle))
                            {
                                button.Handler(button.TableIndex);
                            }
                        }
                        else
                        {
							if (GUI.Button(rectDim, new GUIContent(button.Content), buttonStyle))
							{
								button.Handler(button.TableIndex);
							}
                        }


						// The final render position is handed back on every event, whether or not
						// the button was clicked.
						if(button.PositionDelegate != null)
						{
							button.PositionDelegate(positionToRender);
						}

						GUI.color = oldColor;

                        GUI.enabled = true;
                        buttonStyle = null;
                        break;
                    case GC2dDisplaylist.DisplaylistObjectType.ToggleButton:
                        GC2dDisplaylist.DisplaylistObjectToggleButton toggle = (GC2dDisplaylist.DisplaylistObjectToggleButton)item;

                        if (toggle.Focus)
                        {
                            GUI.SetNextControlName("focused");
                        }

                        GUI.enabled = toggle.Enabled;

                        GUIStyle toggleButtonStyle = null;

                        // With both state textures set, StateOn is the background when Value is
                        // false and StateOff when it is true, because the GUI uses the on-states
                        // for a true toggle.
                        if (toggle.StateOn != null && toggle.StateOff != null)
                        {
                            toggleButtonStyle = new GUIStyle();
                            
                            toggleButtonStyle.normal.background = toggle.StateOn;
                            toggleButtonStyle.onNormal.background = toggle.StateOff;
                            toggleButtonStyle.onHover.background = toggle.StateOff;
                            toggleButtonStyle.onActive.background = toggle.StateOff;
                        }
                        else if(!string.IsNullOrEmpty(toggle.Style))
                        {
                            toggleButtonStyle = StyleLibrary.Instance.GetGUIStyle(toggle.Style);
                        }

                        // From here down, toggleButtonStyle may be a shared library or skin style that is
                        // changed in place. Its focus textures and offset persist afterwards.
                        if (toggleButtonStyle == null)
                        {
                            toggleButtonStyle = GUI.skin.toggle;
                        }

                        if (toggle.StateOffFocus != null)
                        {
                            toggleButtonStyle.onFocused.background = toggle.StateOffFocus;
                        }

                        if (toggle.StateOnFocus != null)
                        {
                            toggleButtonStyle.focused.background = toggle.StateOnFocus;
                        }

                        toggleButtonStyle.contentOffset = toggle.ContentOffset;

                        // In either value, a focused toggle draws from a copy whose normal and
                        // on-normal states take the focused ones. The swap therefore never touches
                        // the style it was copied from.
                        if (!toggle.Value && toggle.Focus)
                        {
                            toggleButtonStyle = new GUIStyle(toggleButtonStyle);
                            toggleButtonStyle.normal = toggleButtonStyle.focused;
                            toggleButtonStyle.onNormal = toggleButtonStyle.onFocused;
                        }
                        else if(toggle.Value && toggle.Focus)
                        {
                            toggleButtonStyle = new GUIStyle(toggleButtonStyle);
                            toggleButtonStyle.normal = toggleButtonStyle.focused;
                            toggleButtonStyle.onNormal = toggleButtonStyle.onFocused;
                        }

                        GUI.color = toggle.Color2d;

                        Rect scaledTextureRect = new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y);
                        // Unlike buttons, toggles add the fitted rect's x offset whatever the
                        // anchor.
                        if (toggle.ScaleMode == ScaleMode.ScaleToFit)
                        {
                            Rect scaledRect = TextureRenderer.ScaleToFit(scaledTextureRect, toggleButtonStyle.normal.background.width, toggleButtonStyle.normal.background.height);
                            scaledTextureRect.x += scaledRect.x;
                            scaledTextureRect.y += scaledRect.y;
                            scaledTextureRect.size = scaledRect.size;
                        }

                        // The renderer never writes Value. A change is only reported through
                        // Handler with the item's table index, so the item has to update Value
                        // itself, or the toggle shows the old state again on the next event.
                        if (GUI.Toggle(scaledTextureRect, toggle.Value, new GUIContent(toggle.Content), toggleButtonStyle) != toggle.Value)
						{
                            toggle.Handler(toggle.TableIndex);
						}

                        GUI.color = oldColor;
                        
                        GUI.enabled = true;
                        break;
                    case GC2dDisplaylist.DisplaylistObjectType.Slider:
                        GC2dDisplaylist.DisplaylistObjectSlider slider = (GC2dDisplaylist.DisplaylistObjectSlider) item;

                        // The "focused" name is given only while Activated is false.
                        if (slider.Focus && !slider.Activated)
                        {
                            GUI.SetNextControlName("focused");
                        }

                        GUI.enabled = slider.Enabled;

                        GUIStyle sliderStyle = null;
                        GUIStyle styleThumb = null;

                        // Thumb and bar styles come from all four textures when set, otherwise
                        // from the library by name and by name plus a lowercase "thumb", otherwise
                        // from the skin.
                        if (slider.Normal != null && slider.Hover != null && slider.Active!= null && slider.SliderBar!=null)
                        {
                            styleThumb = new GUIStyle();
                            styleThumb.normal.background = slider.Normal;
                            styleThumb.hover.background = slider.Hover;
                            styleThumb.active.background = slider.Active;

                            sliderStyle = new GUIStyle();
                            sliderStyle.normal.background = slider.SliderBar;
                        }
                        else if(!string.IsNullOrEmpty(slider.Style))
                        {
                            sliderStyle = StyleLibrary.Instance.GetGUIStyle(slider.Style);

                            styleThumb = StyleLibrary.Instance.GetGUIStyle(slider.Style + "thumb");
                        }

                        if (sliderStyle == null)
                        {
                            sliderStyle = GUI.skin.horizontalSlider;
                        }

                        if(styleThumb == null)
                        {
                            styleThumb = GUI.skin.horizontalSliderThumb;
                        }

						// A positive ThumbWidth or ThumbHeight sets a fixed size on the thumb
						// style. Both are set to 0 after drawing, whatever they were before, and a
						// library or skin style keeps that 0.
						styleThumb.fixedWidth = slider.ThumbWidth > 0.0f ? slider.ThumbWidth : styleThumb.fixedWidth;
						styleThumb.fixedHeight = slider.ThumbHeight > 0.0f ? slider.ThumbHeight : styleThumb.fixedHeight;

                        // The thumb is drawn with a copy of its style. While Activated, the copy's
                        // normal state takes the on-focused look.
                        GUIStyle styleThumbFocus = new GUIStyle(styleThumb);

                        if (slider.Activated)
                        {
                            styleThumbFocus.normal = styleThumb.onFocused;
                        }   


                        GUI.color = slider.Color2d;

                        Rect thumbRect = new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y);
                        float value = GUI.HorizontalSlider(thumbRect, slider.CurrentValue, slider.LeftValue, slider.RightValue, sliderStyle, styleThumbFocus);

                        // Input.mousePosition counts y from the bottom of the screen, while the
                        // GUI counts from the top, so y is flipped. Example: a screen height of
                        // 1080 and mouse y of 1000 give GUI y 80.
                        Vector2 mousePosition = (Vector2)Input.mousePosition;
                        mousePosition.y = Screen.height - mousePosition.y; 

                        // The value is reported only while the left button is down and either the
                        // pointer is on the slider rect or the item is dragging. A drag that
                        // leaves the rect therefore keeps updating. BoolHandler gets true or false
                        // on every event.
                        if ((Input.GetMouseButton(0) && thumbRect.Contains(mousePosition)) || (Input.GetMouseButton(0) && slider.Dragging))
                        {
                            slider.Handler(value);
                            slider.BoolHandler(true);
                        }
                        else
                        {
                            slider.BoolHandler(false);
                        }
                        styleThumb.fixedWidth = 0.0f;
                        styleThumb.fixedHeight = 0.0f;

                        GUI.color = oldColor;
                        GUI.enabled = true;
                        break;
					case GC2dDisplaylist.DisplaylistObjectType.Textfield:
                        GC2dDisplaylist.DisplaylistObjectTextfield field = (GC2dDisplaylist.DisplaylistObjectTextfield)item;

                        // A focused field that is not activated loses keyboard control, so it
                        // shows focus without taking keystrokes.
                        if (field.Focus)
                        {
                            GUI.SetNextControlName("focused");

                            if (!field.Activated )
                            {
                                GUIUtility.keyboardControl = 0;
                            }
                        }

						GUIStyle textfieldStyle = null;

                        if (!String.IsNullOrEmpty(field.Style))
                        {
							textfieldStyle = StyleLibrary.Instance.GetGUIStyle(field.Style);
                        }
                        
						if(textfieldStyle == null)
						{ 
							textfieldStyle = GUI.skin.textField;
						}

						textfieldStyle.contentOffset = field.ContentOffset;
                        
                        if (field.FontSize > 0)
                        {
                            textfieldStyle.fontSize = field.FontSize;
                        }

                        if(field.Font != null)
						{
                            textfieldStyle.font = field.Font;
                        }
                        
                        GUI.enabled = field.Enabled;

                        GUI.color = field.Color2d;
                        
                        
                        string editValue = field.StringToEdit;

						// While the field is not activated, any left-button mouse event inside the
						// half-open rect [x, x+width) by [y, y+height) calls Handler with the
						// unchanged text and true.
						if (!field.Activated && Event.current.isMouse && Event.current.button == 0)
						{
							if(Event.current.mousePosition.x >= positionToRender.x)
                            if(Event.current.mousePosition.x < positionToRender.x + sizeToRender.x)
                            if(Event.current.mousePosition.y >= positionToRender.y)
                            if(Event.current.mousePosition.y < positionToRender.y + sizeToRender.y)
			                {
			                    field.Handler(field.StringToEdit, true);
			                }
						}

						// Saves the normal state's background and text colour, plus the skin's
						// cursor and selection settings, and puts them back after drawing. The
						// focus look and cursor options below change them on style and skin
						// objects that other items use.
						Texture2D backgroundTexture = textfieldStyle.normal.background;
						Color textColorNormal = textfieldStyle.normal.textColor;
				
						// A field that is focused but not activated shows the focused look in its
						// normal and hover states.
						if(field.Focus && !field.Activated)
						{
							textfieldStyle.normal = textfieldStyle.focused;
							textfieldStyle.hover = textfieldStyle.focused;
						}
						
						Color caret = GUI.skin.settings.cursorColor;
						float flash = GUI.skin.settings.cursorFlashSpeed;
                        Color selectionInactive = GUI.skin.settings.selectionColor;

						try
						{
							// Cursor colour and flash speed change only when CursorActive is set,
							// while the selection colour is always white during this draw.
							if(field.CursorActive)
							{
								GUI.skin.settings.cursorColor = field.CursorColor;
								GUI.skin.settings.cursorFlashSpeed = field.CursorSpeed;
							}
							
                            GUI.skin.settings.selectionColor = Color.white;
                        
							if(!field.IsPassword)
							{
								// Placeholder mode covers empty text with a non-empty EmptyText
								// and no focus, and draws EmptyText in grey italics through a
								// copied style. If the control returns something longer than
								// EmptyText, only its first character is kept as the new text;
								// otherwise the text stays empty. Example: EmptyText "Search"
								// returned as "aSearch" gives "a".
								if(field.StringToEdit.Length==0 && field.EmptyText!=string.Empty && !field.Focus)
								{
									GUIStyle emptyStyle = new GUIStyle(textfieldStyle);
									emptyStyle.normal.textColor = Color.gray;
                                    emptyStyle.fontStyle = FontStyle.Italic;
									editValue = GUI.TextArea(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y),  field.EmptyText, field.StringLength, emptyStyle);

									if(editValue.Length>field.EmptyText.Length)//buffer overflow
									{
										editValue = editValue[0].ToString();
									}
									else
									{
										editValue = string.Empty;
									}
								}
								else
								{
									// TextArea accepts multi-line input, and StringLength caps its
									// length.
									editValue = GUI.TextArea(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y),  field.StringToEdit, field.StringLength, textfieldStyle);
								}
							}
							else
							{
								// Password mode draws MaskChar for each character and has no
								// placeholder.
								editValue = GUI.PasswordField(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), field.StringToEdit, field.MaskChar, field.StringLength, textfieldStyle);
							}


							// Moves the caret of the control that holds keyboard focus to the end
							// of its text, by asking for the largest possible position.
							if(field.CursorEnd)
							{
							    TextEditor te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
							    te.MoveCursorToPosition(new Vector2(float.MaxValue, float.MaxValue));
							}
						}
						catch(Exception e)
						{
							// An ArgumentOutOfRangeException drops the last character of the value
							// reached so far. Other exceptions are swallowed and that value is
							// kept. The settings below are restored in both cases.
							if(e is ArgumentOutOfRangeException)
							{
								editValue = editValue.Substring(0, editValue.Length - 1);
							}
						}

                        GUI.skin.settings.selectionColor = selectionInactive;
                        GUI.skin.settings.cursorFlashSpeed = flash;
						GUI.skin.settings.cursorColor = caret;
						textfieldStyle.normal.background = backgroundTexture;
						textfieldStyle.normal.textColor = textColorNormal;
						textfieldStyle.hover.background = backgroundTexture;
						textfieldStyle.hover.textColor = textColorNormal;

						// Edits are reported only when the field is activated and the text really
						// changed.
						if(field.Activated)
						{
			                if(editValue != field.StringToEdit)
			                {
			                    field.Handler(editValue, true);
			                }
						}
						
                        GUI.color = oldColor;
                        GUI.enabled = true;

						break;
                    case GC2dDisplaylist.DisplaylistObjectType.Progressbar:
                        GC2dDisplaylist.DisplaylistObjectProgressbar progressbar = (GC2dDisplaylist.DisplaylistObjectProgressbar)item;
						
                        GUI.enabled = progressbar.Enabled;
                        GUI.color = progressbar.Color2d;
						
                        // The filled width is the render width times Progress, used without
                        // clamping. Example: width 200 and progress 0.25 fill 50 px, and the
                        // background covers the remaining 150 from x + 50.
                        float upperPart = sizeToRender.x * progressbar.Progress;
                        GUI.DrawTexture(new Rect(positionToRender.x, positionToRender.y, upperPart, sizeToRender.y), Texture2D.whiteTexture);
						
                        if (progressbar.HasBackground)
                        {
							// The background takes the item's alpha. The assignment writes into
							// the item's own BackgroundColor field.
							progressbar.BackgroundColor.a = progressbar.Color2d.a;
                            GUI.color = progressbar.BackgroundColor;
                            GUI.DrawTexture(new Rect(positionToRender.x + upperPart, positionToRender.y, sizeToRender.x - upperPart, sizeToRender.y), Texture2D.whiteTexture);
                        }

                        GUI.color = oldColor;
                        GUI.enabled = true;
                        break;
                    case GC2dDisplaylist.DisplaylistObjectType.ScrollList:
                        GUIUtility.RotateAroundPivot(0.0f, new Vector2(0, 0));

                        GC2dDisplaylist.DisplaylistObjectList scrollList = (GC2dDisplaylist.DisplaylistObjectList)item;
						
                        GUI.enabled = scrollList.Enabled;
                        GUI.color = scrollList.Color2d;

                        GUIStyle style_scroll = GUI.skin.scrollView;
                        GUIStyle toggleStyle = null;
                        GUIStyle style_scroll_vert = null;
                        GUIStyle style_scroll_thumb = null;

                        // The background goes onto the skin's scrollView style object itself,
                        // which other users of that style share.
                        if (scrollList.Background != null)
                        {
                            style_scroll.normal.background = scrollList.Background;
                        }

                        if (scrollList.NormalVertical != null && scrollList.HoverVertical != null && scrollList.ActiveVertical != null && scrollList.SliderBarVertical != null)
                        {
                            style_scroll_thumb = new GUIStyle();
                            style_scroll_thumb.normal.background = scrollList.NormalVertical;
                            style_scroll_thumb.hover.background = scrollList.HoverVertical;
                            style_scroll_thumb.active.background = scrollList.ActiveVertical;

                            style_scroll_vert = new GUIStyle();
                            style_scroll_vert.normal.background = scrollList.SliderBarVertical;
                        }
						else if(!string.IsNullOrEmpty(scrollList.StyleScrollVertical))
                        {
							style_scroll_vert = StyleLibrary.Instance.GetGUIStyle(scrollList.StyleScrollVertical);
							
							style_scroll_thumb = StyleLibrary.Instance.GetGUIStyle(scrollList.StyleScrollVertical + "Thumb");
                        }

						if(style_scroll_vert == null)
						{
							style_scroll_vert = GUI.skin.verticalScrollbar;
						}
						if(style_scroll_thumb == null)
						{
							style_scroll_thumb = GUI.skin.verticalScrollbarThumb;
						}
						
                        // ScrollBarWidth always sets the bar widths here, even on library or skin
                        // styles.
                        style_scroll_vert.fixedWidth = scrollList.ScrollBarWidth;
						style_scroll_thumb.fixedWidth = scrollList.ScrollBarWidth;

                        // Selected fills the normal state and NotSelected fills the on-states, so
                        // an entry whose Value is true shows NotSelected.
                        if (scrollList.Selected != null && scrollList.NotSelected != null)
                        {
                            toggleStyle = new GUIStyle();
                            toggleStyle.normal.background = scrollList.Selected;
                            toggleStyle.onNormal.background = scrollList.NotSelected;
                            toggleStyle.onHover.background = scrollList.NotSelected;
                            toggleStyle.onActive.background = scrollList.NotSelected;
                        }
						else if(!string.IsNullOrEmpty(scrollList.EntryStyle))
                        {
							toggleStyle = StyleLibrary.Instance.GetGUIStyle(scrollList.EntryStyle);
                        }

						if(toggleStyle == null)
						{
							toggleStyle = GUI.skin.toggle;
						}

                        toggleStyle.contentOffset = new Vector2(scrollList.TextOffset, toggleStyle.contentOffset.y);
						toggleStyle.font = scrollList.EntryFont;
						toggleStyle.fontSize = scrollList.EntryFontSize;

                        Vector2 scrollPosList = GUI.BeginScrollView(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), scrollList.CurrentScrollPos, scrollList.ViewRect, GUI.skin.horizontalScrollbar, style_scroll_vert);

                        // The entry width leaves room for the bar and ScrollBarOffset, and entry j
                        // sits at j times (height + EntryOffset). Example: EntrySize (300, 40),
                        // offset 5, bar 12 and bar offset 4 give width 284, with entry 3 at y 135.
                        float width = scrollList.EntrySize.x - style_scroll_vert.fixedWidth-scrollList.ScrollBarOffset;

					    for (int j = 0; j < scrollList.ListEntries.Count; j++)
					    {
					        GC2dDisplaylist.DisplaylistObjectToggleButton toggleButt = scrollList.ListEntries[j];
					        Rect rec = new Rect(0,(j* (scrollList.EntrySize.y+scrollList.EntryOffset)), width, scrollList.EntrySize.y);

                            GUIStyle toggleStyleNext = toggleStyle;

                            // An entry with its own non-empty Style gets that library style, or
                            // the skin toggle if the lookup fails. The list's text offset, font
                            // and size are written onto it.
                            if (toggleButt.Style != null && !String.IsNullOrEmpty(toggleButt.Style) && !toggleButt.Style.Equals(toggleStyle))
                            {
                                toggleStyleNext = StyleLibrary.Instance.GetGUIStyle(toggleButt.Style);

                                if (toggleStyleNext == null)
                                {
                                    toggleStyleNext = GUI.skin.toggle;
                                }

                                toggleStyleNext.contentOffset = new Vector2(scrollList.TextOffset, toggleStyle.contentOffset.y);
                                toggleStyleNext.font = scrollList.EntryFont;
                                toggleStyleNext.fontSize = scrollList.EntryFontSize;
                            }

					        // A click reports the entry's index through ListButtonHandler. The
					        // entry's Value is not changed here.
					        if (GUI.Toggle(rec, toggleButt.Value, new GUIContent(toggleButt.Content), toggleStyleNext) != toggleButt.Value)
					        {
					            scrollList.ListButtonHandler(j);
					        }
					    }

                        GUI.EndScrollView();
                        if (scrollPosList != scrollList.CurrentScrollPos)
                        {
                            scrollList.ScrollViewHandler(scrollPosList);
                        }

                        GUI.color = oldColor;
                        GUI.enabled = true;
                        
                        break;

                    case GC2dDisplaylist.DisplaylistObjectType.ProgramTable:

                        GC2dDisplaylist.DisplaylistObjectProgramTable programTable = (GC2dDisplaylist.DisplaylistObjectProgramTable)item;
                        GUI.enabled = programTable.Enabled;

                        // The tick textures come from the backgrounds of the small and big pin
                        // styles.
                        GUIStyle styleHour = StyleLibrary.Instance.GetGUIStyle(programTable.StyleTimelinePinSmall);
                        GUIStyle styleMinute = StyleLibrary.Instance.GetGUIStyle(programTable.StyleTimelinePinBig);

                        Texture2D colorHour = styleHour.normal.background;
                        Texture2D colorMinute = styleMinute.normal.background;
						GUIStyle styleFont = StyleLibrary.Instance.GetGUIStyle(programTable.TimelineFontStyle);

                        System.DateTime now = DateTime.Now;
                        System.DateTime startOfTimeline = programTable.TimelineStart;
                        int hour = startOfTimeline.Hour;
                        int minute = startOfTimeline.Minute;

                        // The pixel position of the current time on the timeline: minutes since
                        // TimelineStart times PixelPerMinute. Example: a start of 18:00, a time of
                        // 19:30 and 4 px per minute give 360. The value is negative before the
                        // start.
                        float markerPosition = (float)((now.Subtract(startOfTimeline).TotalMinutes) * programTable.PixelPerMinute);

                        float widthMarker = 2.0f;

						GUIStyle styleVert = StyleLibrary.Instance.GetGUIStyle(programTable.StyleScrollbarVert);
						GUIStyle styleHor = StyleLibrary.Instance.GetGUIStyle(programTable.StyleScrollbarHor);

						// The general scrollbar styles fetched by these names get a fixed size of
						// zero. So widthScrollVertical below is 0 + 1 = 1, and the scrollbar sizes
						// reported later are zero.
						GUIStyle styleScrollbarHor = StyleLibrary.Instance.GetGUIStyle("horizontalscrollbar");
                        styleScrollbarHor.fixedHeight = 0;
						GUIStyle styleScrollbarVert = StyleLibrary.Instance.GetGUIStyle("verticalscrollbar");
                        styleScrollbarVert.fixedWidth = 0;

                        float widthScrollVertical = styleScrollbarVert.fixedWidth + 1.0f;
                        float heightScrollHorizontal = styleHor.fixedHeight + 1.0f;

						GUIStyle styleLabelNumeration = StyleLibrary.Instance.GetGUIStyle(programTable.LabelNumerationStyle);
						GUIStyle styleListEntryNormal = StyleLibrary.Instance.GetGUIStyle(programTable.StyleShowListEntryNormal);

						GUIStyle styleListEntryChannel = StyleLibrary.Instance.GetGUIStyle(programTable.StyleChannelListEntry);

						GUIStyle styleListEntryError = StyleLibrary.Instance.GetGUIStyle(programTable.StyleShowListEntryError);

						Texture2D textureIsLive = StyleLibrary.Instance.GetGUIStyle(programTable.StyleChannelLive).normal.background;
                        Texture2D textureIsOnRecord = StyleLibrary.Instance.GetGUIStyle(programTable.StyleShowOnRecord).normal.background;

                        float innerY = 0.0f;

						string profileName = VariableDatabase.getInstance.GetValue<string>(programTable.VarProfileName);
						if ( (profileName == null) || (profileName.Length == 0) )
						{
							profileName = "None";
						}

						float localChannelY = programTable.SizeTimeline.y/2;
						float fixyBecauseMaxSmallfont = localChannelY*1.10f;

						// The header passes TimelineFontStyle, a string, where a style is
						// expected. GUIStyle converts it by looking the name up in the current
						// skin.
						GUI.Label (new Rect(positionToRender.x,
						                    positionToRender.y,
						                    (programTable.LabelNumerationWidth+programTable.OffsetX+programTable.SizeChannelList.x),
						                     fixyBecauseMaxSmallfont), programTable.DisplayTime, programTable.TimelineFontStyle);

                        Vector2 scrollPosOuter;
						// The outer view sits under the timeline and is as large as the table
						// minus the timeline. It scrolls vertically through the channel column and
						// always shows its vertical bar, while its content width is just the
						// channel list width.
						scrollPosOuter = GUI.BeginScrollView(
							new Rect(positionToRender.x,
                               positionToRender.y + programTable.SizeTimeline.y,
							   
							   programTable.Size.x,
							   programTable.Size.y - programTable.SizeTimeline.y),
							         programTable.OuterScrollPosition,
							         new Rect(0,0, programTable.SizeChannelList.x, (programTable.ViewRect.height+heightScrollHorizontal)),
						false,
                       true,
						styleScrollbarHor,
						styleVert);

                        int lineCount = 1;
                        // One row per channel key. The row number label is drawn before culling,
                        // and innerY and the count advance before it too, so skipped rows still
                        // keep later rows in place. Rows fully above the scroll position are
                        // skipped, and the first row starting below the visible height ends the
                        // loop. Example: with height 40, OffsetY 5 and scroll 100, the row at 45
                        // is skipped because 45 < 60, and the row at 90 is drawn.
                        foreach (string keyChannel in programTable.Shows.Keys)
                        {
                            GUI.Label(new Rect(0,
                                innerY,
                                programTable.LabelNumerationWidth,
                                programTable.SizeChannelListEntry.y),
                                lineCount.ToString(), styleLabelNumeration);

                            Rect rec = new Rect(programTable.LabelNumerationWidth + programTable.OffsetX,
                                                innerY,
                                                programTable.SizeChannelListEntry.x,
                                                programTable.SizeChannelListEntry.y);
                            innerY += programTable.SizeChannelListEntry.y + programTable.OffsetY;
                            
                            ++lineCount;
                            // don't draw if it is outside the visible area of the outer scrollview
                            if (rec.y < scrollPosOuter.y - rec.height)
                            {
                                continue;
                            }

                            if (rec.y > scrollPosOuter.y + programTable.SizeShowList.y)
                            {
                                break;
                            }

                            GUI.Label(rec, new GUIContent(GetTextForWidth(styleListEntryChannel, keyChannel, rec.width)), styleListEntryChannel);

                            //displaying isLive
                            if (programTable.Shows[keyChannel].bIsLive)
                            {
                                // The live icon sits at the row's right edge, inset by the icon
                                // offsets.
                                Rect recLive = new Rect(rec.x + rec.width - programTable.SizeIcons.x - programTable.OffsetIcons.x, rec.y + programTable.OffsetIcons.y, programTable.SizeIcons.x, programTable.SizeIcons.y);
                                GUI.DrawTexture(recLive, textureIsLive);
                            }
                        }

                        Vector2 scrollPosInner;
                        // The inner view is nested in the outer one, to the right of the channel
                        // column. It scrolls horizontally through the shows and always shows its
                        // horizontal bar. Its height grows by the amount the outer view is
                        // scrolled.
                        scrollPosInner = GUI.BeginScrollView(new Rect(programTable.SizeChannelList.x + programTable.OffsetX,
							                                               0,
                                                                           programTable.SizeShowList.x - widthScrollVertical, programTable.SizeShowList.y + scrollPosOuter.y - programTable.SizeTimeline.y),
															programTable.InnerScrollPosition,
															programTable.ViewRect,
									true, false,styleHor, styleScrollbarVert);

                        innerY = 0f;
                        lineCount = 0;

                        bool brk = false;
                        // Shows are laid out row by row, iterating the same Shows dictionary as
                        // the channel column. innerY advances once per channel.
                        foreach (KeyValuePair<string, Module2DProgramTable.EpgDataStruct> channelShows in programTable.Shows)
                        {
                            int drawnShowCount = 0;
                            foreach (var showEntry in channelShows.Value.Shows)
                            {
                                ZenlaraEPG.ShowInfo show = showEntry.ShowInfo;
                                
                                // x is the minutes from TimelineStart to the show's start, times
                                // PixelPerMinute. The width is the duration times PixelPerMinute,
                                // less OffsetX, and at least 0. Example: a start of 18:00, a show
                                // from 18:30 to 19:00, 4 px per minute and OffsetX 2 give x 120
                                // and width 118.
                                float localStartX = (float)(show.startdate.Subtract(startOfTimeline)).TotalMinutes;
                                float localEndX = (float)((show.enddate).Subtract(show.startdate)).TotalMinutes;

                                float localWidthX = Mathf.Max(0.0f,(programTable.PixelPerMinute * localEndX) - programTable.OffsetX);
                                float localOffsetWidth = 0.0f;
                                float localPosX = (localStartX * programTable.PixelPerMinute) + localOffsetWidth;

                                Rect showRect = new Rect(localPosX, innerY, localWidthX, programTable.SizeChannelListEntry.y);

                                string title = showEntry.ShowInfo.title;
                                // don't draw if it is outside the visible area of the scrollviews
                                if (showRect.y < scrollPosOuter.y - showRect.height)
                                {
                                    continue;
                                }

                                // Vertical culling works as for channels, except that reaching
                                // below the view sets brk, which stops the channel loop too.
                                if (showRect.y > scrollPosOuter.y + programTable.SizeShowList.y)
                                {
                                    brk = true;
                                    break;
                                }

                                // Shows that end left of the horizontal scroll are skipped. The
                                // first show that starts past the visible width ends this channel,
                                // so a channel's shows need to be in start order for none to be
                                // missed.
                                if (showRect.x < scrollPosInner.x - showRect.width)
                                {
                                    continue;
                                }

                                if (showRect.x > scrollPosInner.x + programTable.SizeShowList.x)
                                {
                                    break;
                                }

                                title = GetTextForWidth(styleListEntryNormal, title, showRect.width);
                                GUIContent content;
                                content = new GUIContent(title);

								// The show with FocusedShowId gets the "focused" name. While
								// EmptyRowFocused is set, only an invalid entry with that id gets
								// it, and a valid one gets no name. Every other show is named
								// "not_focused".
								if(showEntry.ShowInfo.showid == programTable.FocusedShowId)
								{
									if(!programTable.EmptyRowFocused)
									{
										GUI.SetNextControlName("focused");
									}
									else if(!showEntry.IsValid)
									{
										GUI.SetNextControlName("focused");
									}
								}
								else
								{
									GUI.SetNextControlName("not_focused");
								}

								// Only valid shows react to clicks. Invalid ones draw as buttons
								// in the error style, and their result is ignored.
								if(showEntry.IsValid)
								{
	                            	if (GUI.Button(showRect, content, styleListEntryNormal))
	                            	{
	                                	programTable.ShowsClickHandler(showEntry.ShowInfo);
	                            	}
								}
								else
								{
	                            	GUI.Button(showRect, content, styleListEntryError);
								}

								if (showEntry.IsOnRecord)
								{
									Rect recLive = new Rect(showRect.x + showRect.width - programTable.SizeIcons.x - programTable.OffsetIcons.x, showRect.y + programTable.OffsetIcons.y, programTable.SizeIcons.x, programTable.SizeIcons.y);
									GUI.DrawTexture(recLive, textureIsOnRecord);
								}
								
								drawnShowCount++;
                            }

                            if (brk)
                            {
                                break;
                            }
                            
                            innerY += programTable.SizeChannelListEntry.y + programTable.OffsetY;

                            ++lineCount;
                        }

						// The position and the zeroed scrollbar sizes are reported on every event.
						programTable.HandlerDelegate(new KeyValuePair<string, Vector2>("position", positionToRender));
						programTable.HandlerDelegate(new KeyValuePair<string, Vector2>("scrollbar_width", new Vector2(styleScrollbarVert.fixedWidth, styleScrollbarHor.fixedHeight)));

                        // Drawn inside the inner view so it scrolls with the shows. The overlay
                        // covers the past, from 0 to the marker, and then a 2 px border marks the
                        // current time. Nothing is drawn when the current time is at or before the
                        // start.
                        if (markerPosition > 0)
                        {
                            GUI.DrawTexture(new Rect(0,
                                                      0,
                                                      markerPosition,
                                                      programTable.ViewRect.height), programTable.TextureOverlay);

                            GUI.DrawTexture(new Rect(markerPosition, 0, widthMarker, programTable.ViewRect.height), programTable.TextureOverlayBorder);
                        }

                        // Closes the inner view first and the outer one second, mirroring the
                        // order of the Begin calls.
                        GUI.EndScrollView();
						GUI.EndScrollView();
						
                        // The timeline strip sits above the shows, aligned with the inner view.
                        // Its own scroll stays at zero. Instead, smx, the negated inner scroll x,
                        // shifts every tick, so the timeline moves with the show grid.
                        GUI.BeginScrollView(
                            new Rect(positionToRender.x + programTable.SizeChannelList.x + programTable.OffsetX,
							                    positionToRender.y,
                                                programTable.SizeShowList.x - widthScrollVertical,
                                                programTable.SizeTimeline.y), Vector2.zero, new Rect(0, 0, programTable.SizeShowList.x - widthScrollVertical, programTable.SizeTimeline.y));

                        float smx = -scrollPosInner.x;
                        float smy = 0;

                        Vector2 tickDimTime = new Vector2();
                        // Ticks are five minutes' worth of pixels apart. Every sixth tick, thirty
                        // minutes, uses the big pin texture and a time label, after which the
                        // label time advances 30 minutes, with the hour wrapping at 24. Other
                        // ticks use the small pin texture. Example: a start of 23:45 gives labels
                        // 23:45, 00:15 and 00:45.
                        tickDimTime.x = programTable.PixelPerMinute * 5;
                        tickDimTime.y = programTable.SizeTimeline.y-programTable.HeightTimelineText;

                        Vector2 tickPos = Vector2.zero;
                        tickPos.y = programTable.HeightTimelineText;

                        float offsetWidth = 5 * tickDimTime.x;
                        for (int x = 0; x < 313; x++)
                        {
                            // Tick
                            if (x % 6 != 0)
                            {
                                GUI.DrawTexture(new Rect(x * tickDimTime.x + smx + tickPos.x, smy + tickPos.y, 1, tickDimTime.y), colorHour);
                            }
                            else
                            {
                                GUI.DrawTexture(new Rect(x * tickDimTime.x + smx + tickPos.x, smy + tickPos.y, 1, tickDimTime.y), colorMinute);
                                // The label box spans five ticks, giving the text room.
                                GUI.Label(new Rect(x * tickDimTime.x + smx, smy, offsetWidth, programTable.HeightTimelineText), hour.ToString("00") + ':' + minute.ToString("00"), styleFont);
                               
                                minute += 30;
                                if (minute >= 60)
                                {
                                    hour++;
                                    hour = hour % 24;
                                    minute -= 60;
                                }
                            }
                        }

                        Texture2D timeindicator = StyleLibrary.Instance.GetGUIStyle(programTable.StyleTimeIndicator).normal.background;
                        float requiredHeight = programTable.SizeTimeline.y - programTable.SizeTimeIndicator.y;
                        
                        // The time indicator is centred on the current-time position, shifted by
                        // the scroll, and sits at the bottom of the strip. Unlike the overlay, it
                        // is drawn even when the current time is before the start.
                        Rect recIndicator = new Rect(markerPosition - (programTable.SizeTimeIndicator.x / 2) + smx, requiredHeight, programTable.SizeTimeIndicator.x, programTable.SizeTimeIndicator.y);
                        GUI.DrawTexture(recIndicator, timeindicator);

                        GUI.EndScrollView();

                        if (programTable.ProgramTableIsLoading)
                        {
                            // A 1x1 75 % black texture is created once and reused while loading.
                            // It dims the whole table behind a centred 200x20 message.
                            if (_loadingOverlayTexture == null)
                            {
                                _loadingOverlayTexture = new Texture2D(1, 1);
                                _loadingOverlayTexture.SetPixel(0,0, new Color (0,0,0, 0.75f));
                                _loadingOverlayTexture.Apply();
                            }
                            Texture2D tex = _loadingOverlayTexture;

                            Rect rectWholePTable = new Rect(positionToRender.x, positionToRender.y,sizeToRender.x,sizeToRender.y);
                            GUI.DrawTexture(rectWholePTable, tex);

                            // Centres the 200 by 20 message by taking half the table size minus
                            // half the message size. Example: a table at (0, 0) sized 800 by 400
                            // puts it at (300, 190).
                            Rect recLoading = new Rect(positionToRender.x+sizeToRender.x/2-100,positionToRender.y+sizeToRender.y/2-10, 200, 20);
                            GUIStyle styleDbText = new GUIStyle();
							styleDbText.normal.textColor = new Color(0.73f, 0.27f, 0.09f);
                            // The font size is 1.5 times the error entry style's size, truncated
                            // to an integer.
                            styleDbText.fontSize = (int)(styleListEntryError.fontSize*1.5);
                            GUI.Label(recLoading, StringDatabase.getInstance.GetDatabaseString("$db.EPGTableLoadingText"), styleDbText);

                        }
                         

                        // Changed scroll positions are reported separately. The inner one has y
                        // forced to 0, since that view only scrolls sideways.
                        if (scrollPosOuter != programTable.OuterScrollPosition)
                        {
                            programTable.HandlerDelegate(new KeyValuePair<string, Vector2>("outer", scrollPosOuter));
                        }

                        if (scrollPosInner != programTable.InnerScrollPosition)
                        {
                            programTable.HandlerDelegate(new KeyValuePair<string, Vector2>("inner", new Vector2(scrollPosInner.x, 0)));
                        }
                        
						GUI.color = oldColor;
                        GUI.enabled = true;
                        break;

                    case GC2dDisplaylist.DisplaylistObjectType.Combobox:

                        GUIUtility.RotateAroundPivot(0.0f, new Vector2(0, 0));

                        GC2dDisplaylist.DisplaylistObjectCombobox combobox = (GC2dDisplaylist.DisplaylistObjectCombobox)item;

                        GUI.enabled = combobox.Enabled;
						if(combobox.Focus)
						{
							GUI.SetNextControlName("focused");
						}
                        GUI.enabled = combobox.Enabled;
                        GUI.color = combobox.Color2d;

                        GUIStyle style_scroll_a = GUI.skin.scrollView;
                        GUIStyle toggleStyle_a = null;
                        GUIStyle style_scroll_vert_a = null;
                        GUIStyle style_scroll_thumb_a = null;

                        // The background goes onto the skin's scrollView style object itself, as
                        // it does for scroll lists.
                        if (combobox.Background != null)
                        {
                            style_scroll_a.normal.background = combobox.Background;
                        }

                        if (combobox.NormalVertical != null && combobox.HoverVertical != null && combobox.ActiveVertical != null && combobox.SliderBarVertical != null)
                        {
                            style_scroll_thumb_a = new GUIStyle();
                            style_scroll_thumb_a.normal.background = combobox.NormalVertical;
                            style_scroll_thumb_a.hover.background = combobox.HoverVertical;
                            style_scroll_thumb_a.active.background = combobox.ActiveVertical;

                            style_scroll_vert_a = new GUIStyle();
                            style_scroll_vert_a.normal.background = combobox.SliderBarVertical;
                        }
						else if(!string.IsNullOrEmpty(combobox.StyleScrollVertical))
                        {
							style_scroll_vert_a = StyleLibrary.Instance.GetGUIStyle(combobox.StyleScrollVertical);
							
							style_scroll_thumb_a = StyleLibrary.Instance.GetGUIStyle(combobox.StyleScrollVertical + "Thumb");
                        }

						if(style_scroll_vert_a == null)
						{
							style_scroll_vert_a = GUI.skin.verticalScrollbar;
						}
						if(style_scroll_thumb_a == null)
						{
							style_scroll_thumb_a = GUI.skin.verticalScrollbarThumb;
						}
						
                        style_scroll_vert_a.fixedWidth = combobox.ScrollBarWidth;
						style_scroll_thumb_a.fixedWidth = combobox.ScrollBarWidth;

                        if (combobox.Selected != null && combobox.NotSelected != null)
                        {
                            toggleStyle_a = new GUIStyle();
                            toggleStyle_a.normal.background = combobox.Selected;
                            toggleStyle_a.onNormal.background = combobox.NotSelected;
                            toggleStyle_a.onHover.background = combobox.NotSelected;
                            toggleStyle_a.onActive.background = combobox.NotSelected;
                        }
						else if(!string.IsNullOrEmpty(combobox.EntryStyle))
                        {
							toggleStyle_a = StyleLibrary.Instance.GetGUIStyle(combobox.EntryStyle);
                        }

						if(toggleStyle_a == null)
						{
							toggleStyle_a = GUI.skin.toggle;
						}

                        toggleStyle_a.contentOffset = new Vector2(combobox.TextOffset, toggleStyle_a.contentOffset.y);
						
						// Unlike scroll lists, font and size change only when given, with -1
						// meaning keep the current size.
						if(combobox.EntryFont != null)
						{
							toggleStyle_a.font = combobox.EntryFont;
						}
						
						if(combobox.EntryFontSize != -1)
						{
							toggleStyle_a.fontSize = combobox.EntryFontSize;
						}
						
						GUIStyle comboboxStyle = null;

                        if (!string.IsNullOrEmpty(combobox.Style))
                        {
							comboboxStyle = StyleLibrary.Instance.GetGUIStyle(combobox.Style);
                        }
						
						if(comboboxStyle == null)
						{
							comboboxStyle = GUI.skin.toggle;
						}

						// A focused header toggle draws from a copy that shows the focused looks.
						if(combobox.Focus)
						{
							comboboxStyle = new GUIStyle(comboboxStyle);

							comboboxStyle.normal = comboboxStyle.focused;
							comboboxStyle.onNormal = comboboxStyle.onFocused;
						}

                        // The header is a toggle for Open that shows Selection. A flip is reported
                        // as index -1, which keeps it apart from entry indexes 0 and up.
                        if (GUI.Toggle(new Rect(positionToRender.x, positionToRender.y, sizeToRender.x, sizeToRender.y), combobox.Open, combobox.Selection, comboboxStyle) != combobox.Open)
						{
							combobox.ListButtonHandler(-1);
						}

						if(!string.IsNullOrEmpty(combobox.IconStyle))
						{

							GUIStyle iconStyle = StyleLibrary.Instance.GetGUIStyle(combobox.IconStyle);

							Texture iconTexture;
							if(!combobox.Open)
							{
								iconTexture = iconStyle.normal.background;
							}
							else
							{
								iconTexture = iconStyle.onNormal.background;
							}

							// The icon is a square with side equal to the header height, placed at
							// the header's right end. Its background switches from normal to
							// on-normal while the list is open.
							_textureRenderer.RenderArea(m_stereoType, StereoTypeEnum.None, nStereoSide, new Rect(positionToRender.x + (sizeToRender.x - sizeToRender.y), positionToRender.y, sizeToRender.y, sizeToRender.y), iconTexture, true, false, ScaleMode.ScaleToFit, 0.0f);
						}

                        // The open list is drawn in a GUI window whose function runs as a separate
                        // callback, so the item, its styles and the rect are passed through
                        // fields. When several comboboxes are open, the fields hold the last one.
                        if (combobox.Open)
                        {
							_combobox = combobox;
							_comboboxScrollStyleVert = style_scroll_vert_a;
							_comboboxEntryStyle = toggleStyle_a;
                            // The dropdown sits directly under the header, as wide as the header
                            // and ViewRect.height tall.
                            _comboboxRect = new Rect(positionToRender.x, positionToRender.y + sizeToRender.y, sizeToRender.x, combobox.ViewRect.height);
							GUI.Window(0, _comboboxRect, DrawComboboxWindow, string.Empty);
						}
						
                        GUI.color = oldColor;
                        GUI.enabled = true;
                        break;

                    case GC2dDisplaylist.DisplaylistObjectType.Scrollbox:
                        GC2dDisplaylist.DisplaylistObjectScrollbox scrollbox = (GC2dDisplaylist.DisplaylistObjectScrollbox)item;

                        GUIStyle styleShowList = null;

                        if (!string.IsNullOrEmpty(scrollbox.Style))
                        {
							styleShowList = StyleLibrary.Instance.GetGUIStyle(scrollbox.Style);
                        }
                        
						if(styleShowList == null)
						{
							styleShowList =  GUI.skin.label;
						}

						styleShowList.contentOffset = scrollbox.ContentOffset;
                        
                        if (scrollbox.FontSize != -1)
                        {
                            styleShowList.fontSize = scrollbox.FontSize;
                        }

						if(scrollbox.Font != null)
						{
                          styleShowList.font = scrollbox.Font;
                        }

						GUI.color = Color.white;

                        styleShowList.alignment = scrollbox.TextAlignment;
                        
                        styleShowList.wordWrap = scrollbox.WordWrap;
                        styleShowList.clipping = scrollbox.Overflow ? TextClipping.Overflow : TextClipping.Clip;

                        GUIStyle style_scroll_vert_b = null;
                        GUIStyle style_scroll_thumb_b = null;

                        if (scrollbox.NormalVertical != null && scrollbox.HoverVertical != null && scrollbox.ActiveVertical != null && scrollbox.ScrollBarVertical != null)
                        {
                            style_scroll_thumb_b = new GUIStyle();
                            style_scroll_thumb_b.normal.background = scrollbox.NormalVertical;
                            style_scroll_thumb_b.hover.background = scrollbox.HoverVertical;
                            style_scroll_thumb_b.active.background = scrollbox.ActiveVertical;

                            style_scroll_vert_b = new GUIStyle();
                            style_scroll_vert_b.normal.background = scrollbox.ScrollBarVertical;
                        }
						else if(!string.IsNullOrEmpty(scrollbox.StyleScrollVertical))
                        {
							style_scroll_vert_b = StyleLibrary.Instance.GetGUIStyle(scrollbox.StyleScrollVertical);
							
							style_scroll_thumb_b = StyleLibrary.Instance.GetGUIStyle(scrollbox.StyleScrollVertical + "Thumb");
                        }

						if(style_scroll_vert_b == null)
						{
							style_scroll_vert_b = GUI.skin.verticalScrollbar;
						}
						if(style_scroll_thumb_b == null)
						{
							style_scroll_thumb_b = GUI.skin.verticalScrollbarThumb;
						}

						// Reports the placed position and the scrollbar's fixed width and height
						// to the item.
						scrollbox.LayoutedPositionHandler(new KeyValuePair<string, Vector2>("position",positionToRender));
						scrollbox.LayoutedPositionHandler(new KeyValuePair<string, Vector2>("scrollbar_width",new Vector2(style_scroll_vert_b.fixedWidth, style_scroll_vert_b.fixedHeight)));

						// When the content is taller than the view, the view widens by the bar
						// width so the bar sits beside the content. Example: size (300, 200),
						// ScrollViewHeight 500 and a 12 px bar give a view 312 wide and content
						// 300 - ScrollBarOffset - 13 wide.
						float addedWidth = style_scroll_vert_b.fixedWidth;
						float scrollBoxWidth = sizeToRender.x;
						if(sizeToRender.y < scrollbox.ScrollViewHeight)
						{
							scrollBoxWidth += addedWidth;
						}

                        Vector2 scrollPosBox = GUI.BeginScrollView(new Rect(positionToRender.x, positionToRender.y, scrollBoxWidth, sizeToRender.y), scrollbox.CurrentScrollPos, new Rect(0, 0, sizeToRender.x - scrollbox.ScrollBarOffset - addedWidth - 1, scrollbox.ScrollViewHeight), false, false, GUI.skin.horizontalScrollbar, style_scroll_vert_b);

						// The view stays open after this case. The items that follow are drawn
						// inside it, with positions made local by boxOffset, until an item with
						// LastBoxElement closes it. CloseView closes it at once instead.
						boxOffset = positionToRender;

                        if (scrollPosBox != scrollbox.CurrentScrollPos)
                        {
                            scrollbox.ScrollViewHandler(scrollPosBox);
                        }

                        if (scrollbox.CloseView)
                        {
                            GUI.EndScrollView();
                            boxOffset = Vector2.zero;
                        }

						GUI.color = oldColor;
                        break;
					case GC2dDisplaylist.DisplaylistObjectType.FocusTexture:
                    	GC2dDisplaylist.DisplayListObjectFocusTexture texture = (GC2dDisplaylist.DisplayListObjectFocusTexture) item;
                	    // Focus textures draw a 2 px border like the label one, but from the raw
                	    // item position and size. They ignore the offset, anchor, stereo shift and
                	    // scroll box offset.
                	    GUIStyle styleFocus = StyleLibrary.Instance.GetGUIStyle(texture.Style);

			            if (texture.Focus)
			            {
			                int borderWidth = 2;
                            int borderHeight = 2;
			                Rect leftBorder = new Rect(texture.Position.x, texture.Position.y + borderWidth, borderHeight, texture.Size.y - borderWidth);
			                Rect rightBorder = new Rect(texture.Position.x + texture.Size.x - borderHeight, texture.Position.y + borderWidth, borderHeight, texture.Size.y-borderWidth);
                            Rect topBorder = new Rect(texture.Position.x, texture.Position.y, texture.Size.x, borderWidth);
                            Rect bottomBorder = new Rect(texture.Position.x, texture.Position.y + texture.Size.y - borderWidth, texture.Size.x, borderWidth);
			                GUI.DrawTexture(leftBorder, styleFocus.focused.background);
			                GUI.DrawTexture(rightBorder, styleFocus.focused.background);
			                GUI.DrawTexture(topBorder, styleFocus.focused.background);
			                GUI.DrawTexture(bottomBorder, styleFocus.focused.background);
			            }
					break;
                    default:
                    break;
                }

				// The view is closed after the item's own case, so the last box element is itself
				// drawn inside the view.
				if(item.LastBoxElement)
				{
					GUI.EndScrollView();
                    boxOffset = Vector2.zero;
				}
	        }
            // Rebinds the texture from before the pass. If no item changed texture, it puts back
            // whatever was saved last, by OnGUI's clearing step or by an earlier pass.
            EndRenderTextureGUI();
		}
	}

    /// <summary>
    /// State handed from the combobox case to DrawComboboxWindow. It describes only the combobox
    /// opened most recently.
    /// </summary>
    private GC2dDisplaylist.DisplaylistObjectCombobox _combobox;
    private GUIStyle _comboboxScrollStyleVert;
    private GUIStyle _comboboxEntryStyle;
    private Rect _comboboxRect;
    
    /// <summary>
    /// The window function for the open combobox takes focus and comes to the front each time it
    /// runs. It moves the rect to the origin because window content uses window-local coordinates.
    /// This changes the field, which the combobox case sets again before the next window call.
    /// Entries are laid out and reported like scroll list entries.
    /// </summary>
    private void DrawComboboxWindow(int windowID)
    {   
        GUI.FocusWindow(windowID);
        GUI.BringWindowToFront(windowID);
        
        _comboboxRect.x = 0;
        _comboboxRect.y = 0;
            
        Vector2 scrollPosA;
        scrollPosA = GUI.BeginScrollView(_comboboxRect, _combobox.CurrentScrollPos, _combobox.ViewRect, GUI.skin.horizontalScrollbar, _comboboxScrollStyleVert);
            
        float widthA = _combobox.EntrySize.x - _comboboxScrollStyleVert.fixedWidth - _combobox.ScrollBarOffset;
        
        for (int j = 0; j < _combobox.ListEntries.Count; j++)
        {
            GC2dDisplaylist.DisplaylistObjectToggleButton toggleButt = _combobox.ListEntries[j];
            Rect rec = new Rect(0, (j * (_combobox.EntrySize.y + _combobox.EntryOffset)), widthA, _combobox.EntrySize.y);
            
            if (GUI.Toggle(rec, toggleButt.Value, new GUIContent(toggleButt.Content), _comboboxEntryStyle) != toggleButt.Value)
            {
                _combobox.ListButtonHandler(j);
            }
        }
        
        GUI.EndScrollView();
        
        if (scrollPosA != _combobox.CurrentScrollPos)
        {
            _combobox.ScrollViewHandler(scrollPosA);
        }
    }

    /// <summary>
    /// Measures with a new style that holds only the font and size, so any real style's padding,
    /// margins and wrapping are left out.
    /// </summary>
    private static Vector2 GetTextSize(string strText, int nFontSize, Font oFont)
    {
        GUIStyle olocalCommonStyle = new GUIStyle();

        GUIContent ogui = new GUIContent(strText);

        olocalCommonStyle.font = oFont;
        olocalCommonStyle.fontSize = nFontSize;

        return olocalCommonStyle.CalcSize(ogui);
    }

    /// <summary>
    /// Shortens text to fit a width, ending it with "...". A limit of at most four dots gives an
    /// empty string. Otherwise room for three dots and the content x offset is taken off the limit,
    /// and characters are added one by one while they fit; at the first one that doesn't, "..." is
    /// added. Text that fits is returned without dots. Example: 4 px dots, limit 50, offset 0 and 8
    /// px characters leave 38 px, four characters fit, and the result is "abcd...".
    /// </summary>
    private string GetTextForWidth(GUIStyle styleComplete, string text, float limit)
    {
        GUIStyle localCommonStyle = new GUIStyle();

        localCommonStyle.font = styleComplete.font;
        localCommonStyle.fontSize = styleComplete.fontSize;

        float singleW = localCommonStyle.CalcSize(new GUIContent(".")).x;
        string resultString = string.Empty;

        if (4 * singleW < limit)
        {
            limit -= 3 * singleW;
            limit -= styleComplete.contentOffset.x;

            float tempSum = 0;

            for (int i = 0; i < text.Length; i++)
            {
                // Characters are measured one at a time, so the spacing between character pairs is
                // not counted.
                float addW = localCommonStyle.CalcSize(new GUIContent(text[i].ToString())).x;
                if (tempSum + addW > limit)
                {
                    resultString += "...";
                    break;
                }

                tempSum += addW;

                resultString += text[i];
            }
        }

        return resultString;
    }

    /// <summary>Determines height of a text with the specified variables.</summary>
    /// <returns>The height of the text in Unity-px.</returns>
    /// <param name="strText">The nonempty text.</param>
    /// <param name="nFontSize">The size of the font.</param>
    /// <param name="oFont">The font to use.</param>
    public static float GetTextHeight(string strText, int nFontSize, Font oFont)
    {
        return GetTextSize(strText, nFontSize, oFont).y;
    }

    /// <summary>Determines width of a text with the specified variables.</summary>
    /// <returns>The width of the text in Unity-px.</returns>
    /// <param name="strText">The nonempty text.</param>
    /// <param name="nFontSize">The size of the font.</param>
    /// <param name="oFont">The font to use.</param>
    public static float GetTextWidth(string strText, int nFontSize, Font oFont)
    {
        // The label auto-shrink uses this width.
        return GetTextSize(strText, nFontSize, oFont).x;
    }

	/// <summary>
	/// Sides outside 0 to 4 return null. Layers outside 0 to 23 throw IndexOutOfRangeException from
	/// the array.
	/// </summary>
	private RenderTexture GetRenderTexture(int layer, int nStereoSide = 1)
	{
		RenderTexture LayerTexture = null;

		if(nStereoSide == 0)
		{
			LayerTexture = _layerTexturesLeftOuter[layer];
		}
		else if (nStereoSide == 1)
		{
			LayerTexture = _layerTexturesLeft[layer];
		}
		else if(nStereoSide == 2)
		{
			LayerTexture = _layerTexturesMiddle[layer];
		}
		else if(nStereoSide == 3)
		{
			LayerTexture = _layerTexturesRight[layer];
		}
		else if(nStereoSide == 4)
		{
			LayerTexture = _layerTexturesRightOuter[layer];
		}

		return LayerTexture;
	}

	/// <summary>
	/// Sides outside 0 to 4 store nothing.
	/// </summary>
	private void SetRenderTexture(RenderTexture layerTexture, int layer, int nStereoSide = 1)
	{
		if(nStereoSide == 0)
		{
			_layerTexturesLeftOuter[layer] = layerTexture;
		}
		else if (nStereoSide == 1)
		{
			_layerTexturesLeft[layer] = layerTexture;
		}
		else if(nStereoSide == 2)
		{
			_layerTexturesMiddle[layer] = layerTexture;
		}
		else if(nStereoSide == 3)
		{
			_layerTexturesRight[layer] = layerTexture;
		}
		else if(nStereoSide == 4)
		{
			_layerTexturesRightOuter[layer] = layerTexture;
		}
	}

	/// <summary>
	/// Makes a layer texture only when its slot is empty, and returns an existing one whatever
	/// width and height are asked for. New textures have no depth buffer, point filtering and no
	/// anti-aliasing. Sizes are truncated, so 1280.7 becomes 1280.
	/// </summary>
	public override RenderTexture CreateLayerTexture(int layer, float width, float height, int nStereoSide = 1)
	{
		RenderTexture LayerTexture = GetRenderTexture(layer, nStereoSide);

		if(LayerTexture == null)
		{
			LayerTexture = new RenderTexture((int)width, (int)height, 0);
			LayerTexture.filterMode = FilterMode.Point;
		    LayerTexture.antiAliasing = 1;
		    SetRenderTexture(LayerTexture, layer, nStereoSide);
		}

		return LayerTexture;
	}

	/// <summary>
	/// The base clear runs first. The flag then makes the next Repaint clear the layers without
	/// drawing.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		_requestClear = true;
	}
}
