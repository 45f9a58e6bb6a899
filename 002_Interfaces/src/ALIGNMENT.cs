/// <summary>
/// Alignment bit flags of the layout; one horizontal and one vertical value are OR-ed together
/// (e.g. ALIGN_LEFT | ALIGN_TOP = 17). Same values as the LayoutObject.ALIGN_* constants.
/// </summary>
public enum ALIGNMENT
{
  ALIGN_LEFT = 1,
  ALIGN_CENTER = 2,
  ALIGN_RIGHT = 4,
  ALIGN_TOP = 16,
  ALIGN_MIDDLE = 32,
  ALIGN_BOTTOM = 64
}
