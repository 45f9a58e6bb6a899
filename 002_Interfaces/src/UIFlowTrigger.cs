/// <summary>
/// Runs its command when CheckTrigger gets a matching module name and key, both kept in the
/// property dictionary; OnTrigger alone decides whether an already triggered instance runs again.
/// </summary>
public class UIFlowTrigger : SequenceTrigger {
    public UIFlowTrigger (Command triggerCommand, string moduleName, string key, bool reset = false) : base(triggerCommand, reset) {
        _PropertyDictionary.Add("moduleName" ,moduleName);
        _PropertyDictionary.Add("key", key);
    }

    public string ModuleName {
        get { return (string)_PropertyDictionary["moduleName"]; }
    }

    public string Key {
        get { return (string)_PropertyDictionary["key"]; }
    }

    public void CheckTrigger (string moduleName, string key) {
        if (moduleName.Equals (ModuleName) && key.Equals (Key)) {
            OnTrigger ();
        }
    }
}
