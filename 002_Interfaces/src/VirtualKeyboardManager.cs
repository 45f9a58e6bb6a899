/// <summary>
/// Remembers the text label (keyboardlabel = true) that receives the input of the virtual keyboard.
/// </summary>
public class VirtualKeyboardManager
{
  private static VirtualKeyboardManager _instance;
  private Module2DText _focusedLabel;

  private VirtualKeyboardManager()
  {
  }

  public static VirtualKeyboardManager Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = new VirtualKeyboardManager();
      }
      return _instance;
    }
  }

  public void SetLabelFocused(Module2DText label)
  {
    _focusedLabel = label;
  }

  /// <summary>The label set last, or null.</summary>
  public Module2DText GetLabelFocused()
  {
    return _focusedLabel;
  }
}
