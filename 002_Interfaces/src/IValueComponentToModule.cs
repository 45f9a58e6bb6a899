/// <summary>
/// A module or media component whose value is bound to a VariableDatabase variable through a
/// ValueComponent.
/// </summary>
public interface IValueComponentToModule
{
  void SetValueComponent(ValueComponent comp);
  void UpdateValue(object value);
  string GetSceneName();
}
