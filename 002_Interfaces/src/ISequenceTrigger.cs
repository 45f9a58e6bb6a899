/// <summary>
/// A trigger of a scene's Sequence that runs a command.
/// </summary>
public interface ISequenceTrigger
{
  Command TriggerCommand { get; set; }
  void Reset();
}
