/// <summary>
/// Empty message published when a fade-in reaches zero alpha; it names no sender.
/// </summary>
public class SceneFadeInCompleteMessage 
{
}
