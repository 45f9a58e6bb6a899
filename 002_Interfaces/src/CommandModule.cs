/// <summary>
/// Sequence trigger that fires when CheckTrigger gets a module name exactly equal to the one given
/// at construction, and only while not already triggered.
/// </summary>
public class CommandModule : SequenceTrigger {
	private readonly string _moduleName;

	public CommandModule(Command triggerCommand, string moduleName, bool reset = false) : base(triggerCommand, reset){
		_moduleName = moduleName;
	}
	
	public void CheckTrigger(string moduleName)
    {
        if (_moduleName == moduleName && !IsTriggered)
		{
            OnTrigger();
        }
	}
}
