/// <summary>
/// Runs its command whenever CheckTrigger gets a string equal to the stored command; reset defaults
/// to true, so it can fire repeatedly.
/// </summary>
public class OnError : SequenceTrigger{
    private readonly string _command;

    public OnError(Command triggerCommand, string command, bool reset = true) : base(triggerCommand, reset)
    {
        _command = command;
    }

    public void CheckTrigger(string command)
    {
        if (_command.Equals(command))
        {
            if (!IsTriggered)
            {
                OnTrigger();
            }
        }
    }
}
