/*
 * Fires its command when an incoming string, or a message's command name, equals the stored value;
 * the message overload also stores the message parameters as variables.
 */
using UnityEngine;

public class OnCommunicationEvent : SequenceTrigger {
	private readonly string _value;
    private readonly string _triggerCommandName;

	public OnCommunicationEvent (Command triggerCommand, string value, bool reset = true) : base(triggerCommand, reset) {
		_value = value;
        _triggerCommandName = triggerCommand.CommandName;
	}

	public void CheckTrigger (string value) {
		if (_value.Equals (value)) {
			if (!IsTriggered) {
				OnTrigger ();
			}
		}
	}

	public void CheckTrigger (CommunicationEventMessage message) {
		if (_value.Equals (message.GetCommandName ())) {
			if (!IsTriggered) {
				// Parameters go into VariableDatabase before OnTrigger, so the command can read
				// this message's values; each write also publishes a VariableChangedMessage.
				SetParameters (message.GetParameterList ());
				OnTrigger ();
			}
		}
	}

    private void SetParameters(System.Collections.Generic.List<string> parameterList)
    {
        int paramNumber = 1;
        foreach (string parameter in parameterList)
        {
            // Numbering starts at 1: command "Play" with value "start" gives
            // Play_start_Parameter1, Play_start_Parameter2 and so on.
            string variableName = _triggerCommandName + "_" + _value + "_" + "Parameter" + paramNumber;
            Debug.Log(variableName + ": " +parameter);
            VariableDatabase.getInstance.SetValue(variableName, parameter);

            paramNumber++;
        }
    }
}
