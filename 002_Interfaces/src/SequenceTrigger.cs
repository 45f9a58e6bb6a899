using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A SequenceTrigger execute the given SequenceCommand by a given event. Within the CommandManager will trigger the update method of
/// the SequenceTrigger class and get the information if the commands should be started or not.
/// </summary>
public class SequenceTrigger : ISequenceTrigger {

    /// <summary>
    /// All state lives in this dictionary so subclasses and GetPropertyDictionary share one view;
    /// the keys below must exist before the typed accessors are used.
    /// </summary>
    protected Dictionary<string, Object> _PropertyDictionary;

    public SequenceTrigger(Command triggerCommand, bool reset) {
        _PropertyDictionary = new Dictionary<string, object>();
		_PropertyDictionary.Add("TriggerCommand", triggerCommand);
		_PropertyDictionary.Add("IsTriggered", false);
		_PropertyDictionary.Add("TriggerLooped", reset);
    }

    #region Accessors

	/// <summary>
	/// Gets or sets the trigger command.
	/// </summary>
	public Command TriggerCommand {
		get {
			return (Command)_PropertyDictionary ["TriggerCommand"];
		} set {
			_PropertyDictionary ["TriggerCommand"] = value;
		}
	}

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SequenceTrigger"/> is triggered.
    /// </summary>
    /// <value><c>true</c> if is triggered; otherwise, <c>false</c>.</value>
	public bool IsTriggered {
		get {
			return (bool) _PropertyDictionary ["IsTriggered"];
		} set {
			_PropertyDictionary ["IsTriggered"] = value;
		}
	}

    /// <summary>
    /// Gets or sets a value indicating whether this command should trigger multiple times
    /// <see cref="SequenceTrigger"/> is triggered.
    /// </summary>
	public bool TriggerLooped {
		get {
			return (bool) _PropertyDictionary ["TriggerLooped"];
		} set {
			_PropertyDictionary ["TriggerLooped"] = value;
		}
	}

    #endregion

    public virtual void Reset() {
		IsTriggered = false;
    }

	/// <summary>
	/// The command runs only when not latched. A looped trigger clears the latch again at once and
	/// so can fire on every match; a non-looped one stays latched until Reset.
	/// </summary>
	public void OnTrigger() {
		if (!IsTriggered)
			TriggerCommand.Execute ();
        if (TriggerLooped)
            IsTriggered = false;
        else
            IsTriggered = true;
    }

    /// <summary>
    /// Sets a property within the property dictionary
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="protertyValue"></param>
    public void SetProperty(string propertyName, object protertyValue)
    {
        _PropertyDictionary[propertyName] = protertyValue;
    }

    /// <summary>
    /// Retrieves a property from the property dictionary
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parameterName"></param>
    /// <returns></returns>
    public T GetProperty<T>(string parameterName )
    {
        // Returns default(T) for a missing key; Convert.ChangeType throws if the stored value
        // cannot convert to T.
        var result = default(T);

        if(_PropertyDictionary.ContainsKey(parameterName))
            result = (T) Convert.ChangeType(_PropertyDictionary[parameterName], typeof (T));

        return result;
    }

    /// <summary>
    /// Retrieves the dictionary in which the propety are stored in
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, object> GetPropertyDictionary()
    {
        return _PropertyDictionary;
    }

    /// <summary>
    /// Generates generic Xml Node for a SequenceTrigger, which can be used by derived classes
    /// </summary>
    /// <returns>Returns a generic Xml Node.</returns>
    /// <param name="document">Document.</param>
    public virtual XmlNode GenerateXmlNode(XmlDocument document) {
        XmlNode trigger = document.CreateElement("Trigger");
        trigger.InnerText = this.TriggerCommand.CommandName;
        XmlAttribute resetAttribute = document.CreateAttribute("reset");
        // The reset attribute holds the looped flag as "True" or "False".
        resetAttribute.InnerText = this.TriggerLooped.ToString();
        trigger.Attributes.Append(resetAttribute);
        return trigger;
    }
}
