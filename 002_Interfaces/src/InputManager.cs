using UnityEngine;

/// <summary>
/// Passes the GUI input events on to the scenes: a key press is published as KeyboardEventMessage
/// with the upper-case key name (KeyCode name, e.g. "A", "RETURN", "UPARROW"; the form keyEvent
/// triggers are stored in), a mouse press or release as MouseEventMessage with the button number
/// and "MOUSEDOWN" or "MOUSEUP".
/// </summary>
public class InputManager
{
  private static InputManager _instance;

  private InputManager()
  {
  }

  public static InputManager Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = new InputManager();
      }
      return _instance;
    }
  }

  public void HandleInput(Event e)
  {
    if (e == null)
    {
      return;
    }
    switch (e.type)
    {
      case EventType.KeyDown:
        // IMGUI sends a typed character as a second KeyDown without key code; it is skipped.
        if (e.keyCode != KeyCode.None)
        {
          EventAggregator.Instance.Publish(new KeyboardEventMessage(e.keyCode.ToString().ToUpper()));
        }
        break;
      case EventType.MouseDown:
        EventAggregator.Instance.Publish(new MouseEventMessage(e.button.ToString(), "MOUSEDOWN"));
        break;
      case EventType.MouseUp:
        EventAggregator.Instance.Publish(new MouseEventMessage(e.button.ToString(), "MOUSEUP"));
        break;
    }
  }
}
