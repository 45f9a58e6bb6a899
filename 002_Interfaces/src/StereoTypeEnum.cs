/// <summary>
/// Stereo output mode of the compositor and renderer. None (the default) means mono.
/// </summary>
public enum StereoTypeEnum
{
  None = 0,
  SideBySide,
  Tridelity
}
