/// <summary>
/// Transform anchor bit flags of a 2D element (the point it is rotated and scaled around); the
/// values match ALIGNMENT, so they are tested with int &amp; Anchor.X.
/// </summary>
public static class Anchor
{
  public const int AnchorCenter = 2;
  public const int AnchorRight = 4;
  public const int AnchorMiddle = 32;
  public const int AnchorBottom = 64;
}
