/// <summary>
/// Told which text label (keyboardlabel = true) receives the input of the virtual keyboard; the
/// player has no virtual keyboard, so nothing keeps it.
/// </summary>
public class VirtualKeyboardManager
{
  private static VirtualKeyboardManager _instance;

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
  }
}
