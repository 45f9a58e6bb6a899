using System;
using UnityEngine;

/// <summary>
/// Swipe scrolling for scrollable modules. While the left mouse button is held after a press
/// inside the view, the scroll position follows the drag; after release the last drag speed keeps
/// scrolling and decays. Positions are GUI coordinates (origin top left).
/// </summary>
public class GUIScrollHelper
{
  /// <summary>
  /// Scroll state of one module; the module keeps it and passes it by ref every frame.
  /// </summary>
  public struct ScrollInfo
  {
    public Vector2 vScrollPosition;   // current scroll offset of the content
    public Vector2 vScrollVelocity;   // pixels per second, used after release
    public Vector2 vClickSize;        // size of the visible view
    public Vector2 vClickOffset;      // scrollbar width (x) and height (y), cut off the click area
    public Vector2 vViewPosition;     // top left corner of the view on screen
    public Vector2 vAreaSize;         // size of the whole content
    public bool bScrollStarted;       // the button went down inside the view and is still held
    public bool bIsScrolling;         // the drag moved far enough to count as scrolling (clicks are ignored)
    public Vector2 vLastMouse;        // mouse position of the previous frame while dragging
    public Vector2 vPressMouse;       // mouse position where the press started

    public ScrollInfo(Vector2 scrollPosition, bool isScrolling)
    {
      vScrollPosition = scrollPosition;
      bIsScrolling = isScrolling;
      vScrollVelocity = Vector2.zero;
      vClickSize = Vector2.zero;
      vClickOffset = Vector2.zero;
      vViewPosition = Vector2.zero;
      vAreaSize = Vector2.zero;
      bScrollStarted = false;
      vLastMouse = Vector2.zero;
      vPressMouse = Vector2.zero;
    }
  }

  /// <summary>Drag distance in pixels before a press counts as scrolling.</summary>
  public float DragThreshold = 8f;
  /// <summary>Share of the velocity left after one second of free scrolling.</summary>
  public float DecayPerSecond = 0.05f;
  /// <summary>Below this speed (pixels per second) free scrolling stops.</summary>
  public float MinVelocity = 10f;

  private static GUIScrollHelper _instance;

  public static GUIScrollHelper Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = new GUIScrollHelper();
      }
      return _instance;
    }
  }

  public void UpdateScroller(ref ScrollInfo info)
  {
    float dt = Time.deltaTime;
    Vector3 mouse3 = Input.mousePosition;
    // Input has its origin bottom left, the GUI top left.
    Vector2 mouse = new Vector2(mouse3.x, Screen.height - mouse3.y);

    if (Input.GetMouseButton(0))
    {
      if (!info.bScrollStarted)
      {
        if (IsInClickArea(ref info, mouse))
        {
          info.bScrollStarted = true;
          info.bIsScrolling = false;
          info.vScrollVelocity = Vector2.zero;
          info.vPressMouse = mouse;
          info.vLastMouse = mouse;
        }
        return;
      }

      float dx = mouse.x - info.vLastMouse.x;
      float dy = mouse.y - info.vLastMouse.y;
      info.vLastMouse = mouse;
      if (!info.bIsScrolling)
      {
        float px = mouse.x - info.vPressMouse.x;
        float py = mouse.y - info.vPressMouse.y;
        if (Math.Sqrt(px * px + py * py) < DragThreshold)
        {
          return;
        }
        info.bIsScrolling = true;
        // The drag that passed the threshold moves the content by the whole way since the press.
        dx = px;
        dy = py;
      }
      // Dragging the content down scrolls up, as on a touch screen.
      info.vScrollPosition.x -= dx;
      info.vScrollPosition.y -= dy;
      info.vScrollVelocity = dt > 0f ? new Vector2(-dx / dt, -dy / dt) : Vector2.zero;
      Clamp(ref info);
      return;
    }

    // Button up: the drag ends, the content keeps moving with a decaying speed.
    info.bScrollStarted = false;
    if (!info.bIsScrolling)
    {
      info.vScrollVelocity = Vector2.zero;
      return;
    }
    float speed = (float)Math.Sqrt(info.vScrollVelocity.x * info.vScrollVelocity.x + info.vScrollVelocity.y * info.vScrollVelocity.y);
    if (speed < MinVelocity || dt <= 0f)
    {
      info.vScrollVelocity = Vector2.zero;
      info.bIsScrolling = false;
      return;
    }
    info.vScrollPosition.x += info.vScrollVelocity.x * dt;
    info.vScrollPosition.y += info.vScrollVelocity.y * dt;
    float decay = (float)Math.Pow(DecayPerSecond, dt);
    info.vScrollVelocity = new Vector2(info.vScrollVelocity.x * decay, info.vScrollVelocity.y * decay);
    Clamp(ref info);
  }

  private static bool IsInClickArea(ref ScrollInfo info, Vector2 mouse)
  {
    float width = info.vClickSize.x - info.vClickOffset.x;
    float height = info.vClickSize.y - info.vClickOffset.y;
    return mouse.x >= info.vViewPosition.x && mouse.x < info.vViewPosition.x + width
      && mouse.y >= info.vViewPosition.y && mouse.y < info.vViewPosition.y + height;
  }

  /// <summary>
  /// Keeps the offset between 0 and content size minus view size, on each axis whose content size
  /// is known; the speed on a blocked axis is dropped.
  /// </summary>
  private static void Clamp(ref ScrollInfo info)
  {
    if (info.vAreaSize.x > 0f)
    {
      float max = Math.Max(0f, info.vAreaSize.x - (info.vClickSize.x - info.vClickOffset.x));
      if (info.vScrollPosition.x < 0f || info.vScrollPosition.x > max)
      {
        info.vScrollPosition.x = Math.Min(Math.Max(info.vScrollPosition.x, 0f), max);
        info.vScrollVelocity.x = 0f;
      }
    }
    if (info.vAreaSize.y > 0f)
    {
      float max = Math.Max(0f, info.vAreaSize.y - (info.vClickSize.y - info.vClickOffset.y));
      if (info.vScrollPosition.y < 0f || info.vScrollPosition.y > max)
      {
        info.vScrollPosition.y = Math.Min(Math.Max(info.vScrollPosition.y, 0f), max);
        info.vScrollVelocity.y = 0f;
      }
    }
  }
}
