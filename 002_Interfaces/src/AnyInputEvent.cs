/*
 * Fires the inherited trigger whenever checked while it is not yet triggered.
 */
using UnityEngine;

public class AnyInputEvent : SequenceTrigger {
    public AnyInputEvent(Command triggerCommand, bool reset = false)
        : base(triggerCommand, reset) {
	}

	public void CheckTrigger()
	{
		if(!IsTriggered)
			OnTrigger();
	}
}
