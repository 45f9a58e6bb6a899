/// <summary>
/// What a compositor layer holds: nothing yet, 2D GUI elements or 3D objects.
/// </summary>
public enum ScreenLayerType
{
  empty,
  layer2d,
  layer3d
}
