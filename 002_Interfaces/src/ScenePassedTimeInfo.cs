/// <summary>
/// Debug line with the time a scene has been playing.
/// </summary>
public class ScenePassedTimeInfo : IDebugInfo
{
  private readonly float _timePassed;

  public ScenePassedTimeInfo(float timePassed)
  {
    _timePassed = timePassed;
  }

  public string GetAsString()
  {
    return "Time passed: " + _timePassed.ToString("0.00");
  }
}
