/// <summary>
/// A condition of a scene, read from its Conditions section.
/// </summary>
public interface ICondition
{
  void Init(XMLNode node);
  bool IsValid();
}
