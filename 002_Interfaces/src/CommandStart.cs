/// <summary>
/// Runs its command when CheckTrigger gets a string equal to the stored command; with reset false
/// it then stays triggered until Reset.
/// </summary>
public class CommandStart : SequenceTrigger {
    private readonly string _command;

    public CommandStart(Command triggerCommand, string command, bool reset = false) : base(triggerCommand, reset) {
        _command = command;
    }

    public void CheckTrigger(string command) {
        if (_command == command) {
            if (!IsTriggered) {
                OnTrigger();
            }
        }
    }
}
