/// <summary>
/// Runs its command when CheckTrigger gets a key value equal to the stored one; the stored value
/// must be non-null, since Equals is called on it.
/// </summary>
public class KeyEvent : SequenceTrigger {
    private readonly string _keyValue;

    public KeyEvent(Command triggerCommand, string keyValue, bool reset = false) : base(triggerCommand, reset) {
        _keyValue = keyValue;
    }

    public void CheckTrigger(string keyValue) {
        if (_keyValue.Equals(keyValue)) {
            if (!IsTriggered) {
                OnTrigger();
            }
        }
    }
}
