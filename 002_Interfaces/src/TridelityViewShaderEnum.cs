/// <summary>
/// Tridelity monitor type; the value is the pass index of the Tridelity shader. Parsed by name from
/// the config key TridelityMonitorType.
/// </summary>
public enum TridelityViewShaderEnum
{
  ML = 0
}
