/// <summary>
/// A module that takes keyboard navigation input ("up", "down", "left", "right", "ok", "back")
/// while it is active; FocusManager hands the keys on.
/// </summary>
public interface IUIFlowable
{
  void ProcessInput(string button);
}
