namespace PririVia.Debugging
{
  /// <summary>
  /// Forwards to the global Debugging.RalvavioDebug, so that both "using PririVia.Debugging;" and
  /// "Debugging.RalvavioDebug.Log" inside namespace PririVia bind to the same logger.
  /// </summary>
  public static class RalvavioDebug
  {
    public static void Log(string message) { global::Debugging.RalvavioDebug.Log(message); }
  }
}
