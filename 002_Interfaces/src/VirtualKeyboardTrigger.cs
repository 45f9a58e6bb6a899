/// <summary>
/// Runs its command when CheckTrigger receives a message equal to the stored one.
/// </summary>
public class VirtualKeyboardTrigger : SequenceTrigger{
    public VirtualKeyboardTrigger (Command triggerCommand, string eventMessage, bool reset = true) : base(triggerCommand, reset) {
        _PropertyDictionary.Add("eventMessage" ,eventMessage.ToLower());
    }

    public string EventMessage {
        get { return (string)_PropertyDictionary["eventMessage"]; }
    }

    public void CheckTrigger (string eventMessage) {
        // The comparison is case-sensitive against the value lowercased in the constructor, so
        // "Enter" never matches "enter"; callers must pass lowercase.
        if (EventMessage.Equals(eventMessage)) {
            OnTrigger ();
        }
    }
}
