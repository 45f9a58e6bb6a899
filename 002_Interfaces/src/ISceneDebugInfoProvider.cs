using System.Collections.Generic;

/// <summary>
/// A scene that describes itself for the on-screen debugger.
/// </summary>
public interface ISceneDebugInfoProvider
{
  IEnumerable<IDebugInfo> CreateDebugInfos();
}
