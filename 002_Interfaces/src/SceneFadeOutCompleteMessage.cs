/// <summary>
/// Empty message published when a fade-out reaches half opacity; it names no sender.
/// </summary>
public class SceneFadeOutCompleteMessage 
{
}
