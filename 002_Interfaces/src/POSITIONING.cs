/// <summary>
/// Positioning of a layout element: relative to its parent, or placed by the layout. Same values as
/// LayoutObject.POSITIONING_RELATIVE and POSITIONING_LAYOUTED.
/// </summary>
public enum POSITIONING
{
  PC_RELATIVE = 0,
  PC_LAYOUTED = 1
}
