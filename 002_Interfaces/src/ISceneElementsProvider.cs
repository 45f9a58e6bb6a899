using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene that hands out its modules and commands.
/// </summary>
public interface ISceneElementsProvider
{
  List<GameObject> Modules { get; }
  Dictionary<string, Command> Commands { get; }
}
