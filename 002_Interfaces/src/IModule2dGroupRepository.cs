using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings a group module reads from its scene XML: the layout style and the member modules.
/// </summary>
public interface IModule2dGroupRepository
{
  string LayoutStyle { get; set; }
  List<GameObject> GroupModules { get; set; }
}
