/*
 * Defines read-only event argument classes, each derived from EventArgs, that carry one or more
 * values from an event's sender to its handlers. Every value is set once in a constructor and
 * exposed only through a getter, so handlers cannot change what they receive. No class checks its
 * arguments, so a null passed in comes back unchanged from the matching property.
 */
using System;

namespace EditorUserInterface.StandardUI {
#region MediaComponentEventArgs

/// <summary>
/// Carries the MediaComponent given to the constructor, and the property returns that same
/// reference.
/// </summary>
public class MediaComponentEventArgs : EventArgs
{
	#region private members

	private MediaComponent _mediaComponent;

	#endregion private members
	#region constructors

	public MediaComponentEventArgs( MediaComponent mediaComponent )
	{
		this._mediaComponent = mediaComponent;
	}

	#endregion constructors
	#region public accessors

	public MediaComponent MediaComponent
	{
		get{ return this._mediaComponent; }
	}

	#endregion public accessors

}

#endregion MediaComponentEventArgs

#region MediaLibraryEventArgs

public class MediaLibraryEventArgs : EventArgs
{
	#region private members

	/// <summary>
	/// The empty-string start value is always replaced by the constructor argument, so Filename
	/// returns whatever the caller passed, null included.
	/// </summary>
	private string _fullFilename = string.Empty;
	private bool _isLink;

	#endregion private members
	#region constructors

	/// <summary>
	/// Single-argument form: IsLink is false here, while the two-argument constructor lets the
	/// caller set it.
	/// </summary>
	public MediaLibraryEventArgs( string fullFilename )
	{
		this._fullFilename = fullFilename;
		this._isLink = false;
	}

	public MediaLibraryEventArgs( string fullFilename, bool isLink)
	{
		this._fullFilename = fullFilename;
		this._isLink = isLink;
	}

	#endregion constructors
	#region public accessors

	public bool IsLink{
		get{ return this._isLink; }
	}

	public string Filename
	{
		get{ return this._fullFilename; }
	}

	#endregion public accessors

}

#endregion MediaLibraryEventArgs

#region MessageBoxEventArgs

public class MessageBoxEventArgs : EventArgs
{
	#region nested enum

	/// <summary>
	/// The answers a message box can report; Result holds the one given to the constructor.
	/// </summary>
	public enum ResultEnum{ OK, Cancel, Yes, No }

	#endregion nested enum

	#region private members

	private ResultEnum _result;

	#endregion private members

	#region public accessors

	public ResultEnum Result
	{
		get{ return this._result; }
	}

	#endregion public accessors
	#region constructors

	public MessageBoxEventArgs( ResultEnum result )
	{
		this._result = result;
	}
	#endregion constructors
}
#endregion MessageBoxEventArgs

#region ModuleEventArgs

public class ModuleEventArgs : EventArgs
{
	#region private members

	private Module _module;

	#endregion private members
	#region constructors

	public ModuleEventArgs(Module module)
	{
		this._module = module;
	}

	#endregion constructors
	#region public accessors

	public Module Module
	{
		get{ return this._module; }
	}

	#endregion public accessors

}

#endregion ModuleEventArgs

#region ObjectEventArgs

/// <summary>
/// Wraps any value as object, so handlers must cast Object back to the type the sender used.
/// </summary>
public class ObjectEventArgs : EventArgs
{
	#region private members

	private object _object;

	#endregion private members
	#region constructors

	public ObjectEventArgs( object obj )
	{
		this._object = obj;
	}

	#endregion constructors
	#region public accessors

	public object Object
	{
		get{ return this._object; }
	}

	#endregion public accessors

}

#endregion ObjectEventArgs

#region RadioButtonGroupEventArgs

public class RadioButtonGroupEventArgs : EventArgs
{
	#region private members

	/// <summary>
	/// Holds the element name passed in, which is returned as SelectedElement.
	/// </summary>
	private string _selectedElementName;

	#endregion private members

	#region public accessors

	public string SelectedElement
	{
		get{ return this._selectedElementName; }
	}

	#endregion public accessors

	#region constructors

	public RadioButtonGroupEventArgs( string elementName )
	{
		this._selectedElementName = elementName;
	}

	#endregion constructors
}
#endregion RadioButtonGroupEventArgs

#region TriggerEventArgs

/// <summary>
/// Always carries a SequenceTrigger, with Command and Module as optional companions that depend on
/// the constructor used.
/// </summary>
public class TriggerEventArgs : EventArgs
{

	#region private members
	private SequenceTrigger _sequenceTrigger;
	private Command _command;
	private Module _module;
	#endregion private members

	#region constructors
	/// <summary>
	/// Trigger only: Command and Module both stay null, so handlers must check them before use.
	/// </summary>
	public TriggerEventArgs( SequenceTrigger sequenceTrigger )
	{
		this._sequenceTrigger = sequenceTrigger;
		this._command = null;
		this._module = null;
	}

	/// <summary>
	/// Trigger with a command, leaving Module null.
	/// </summary>
	public TriggerEventArgs( SequenceTrigger sequenceTrigger, Command command )
	{
		this._sequenceTrigger = sequenceTrigger;
		this._command = command;
		this._module = null;
	}

	/// <summary>
	/// Trigger with a module, leaving Command null.
	/// </summary>
	public TriggerEventArgs( SequenceTrigger sequenceTrigger, Module module )
	{
		this._sequenceTrigger = sequenceTrigger;
		this._command = null;
		this._module = module;
	}
	/// <summary>
	/// Sets all three values, and any of them may still be null if the caller passes null.
	/// </summary>
	public TriggerEventArgs( SequenceTrigger sequenceTrigger, Command command, Module module )
	{
		this._sequenceTrigger = sequenceTrigger;
		this._command = command;
		this._module = module;
	}
	#endregion constructors

	#region public accessors
	public SequenceTrigger SequenceTrigger
	{
		get{ return this._sequenceTrigger; }
	}

	public Command Command
	{
		get{ return this._command; }
	}

	public Module Module
	{
		get{ return this._module; }
	}

	#endregion public accessors

}
#endregion TriggerEventArgs
}
