/// <summary>
/// Debug line with a scene's name and level.
/// </summary>
public class SceneGlobalInfo : IDebugInfo
{
  private readonly string _name;
  private readonly int _level;

  public SceneGlobalInfo(string name, int level)
  {
    _name = name;
    _level = level;
  }

  public string GetAsString()
  {
    return "Scene: " + _name + " Level: " + _level;
  }
}
