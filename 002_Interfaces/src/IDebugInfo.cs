/// <summary>
/// One line of the on-screen debugger.
/// </summary>
public interface IDebugInfo
{
  string GetAsString();
}
