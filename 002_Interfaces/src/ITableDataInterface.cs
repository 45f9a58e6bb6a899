using UnityEngine;

/// <summary>
/// Data source of a table module, named by the table's tableCallback tag; rows are read by field
/// id and row index.
/// </summary>
public interface ITableDataInterface
{
  void Initialize(Module module = null);
  void UpdateData();
  bool IsDirty();
  string GetText(string fieldId, int listIndex);
  int GetInt(string fieldId, int listIndex = 0);
  Texture2D GetImage(string fieldId, int listIndex);
  int GetCount();
}
