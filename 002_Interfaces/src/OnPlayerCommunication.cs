/// <summary>
/// Runs its command when CheckTrigger receives a status name equal to the stored one; reset
/// defaults to true, so each matching call fires again.
/// </summary>
public class OnPlayerCommunication : SequenceTrigger {

    private readonly string _statusName;

    public OnPlayerCommunication(Command triggerCommand, string statusName, bool reset = true) : base(triggerCommand, reset)
    {
        _statusName = statusName;
    }

    public void CheckTrigger(string statusName)
    {
        if (_statusName.Equals(statusName))
        {
            if (!IsTriggered)
            {
                OnTrigger();
            }
        }
    }
}
