using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings a table module reads from its scene XML: layout, row template modules, datasets,
/// scrollbar settings, focus style and the data source class.
/// </summary>
public interface IModule2dTableRepository
{
  string LayoutStyle { get; set; }
  List<GameObject> TableModules { get; set; }
  XMLNodeList Datasets { get; set; }
  string ScrollbarOffset { get; set; }
  string ScrollbarStyleVertical { get; set; }
  string ScrollViewHeight { get; set; }
  int NodeLine { get; set; }
  string TableCallback { get; set; }
  string FocusStyle { get; set; }
}
