using System;

/// <summary>
/// Exception types for errors in a scene's styles, modules, commands, triggers, conditions and
/// media. Their message text comes from the callers and carries the name and line number.
/// </summary>
public class StyleException : Exception
{
	public StyleException(string message) : base(message) { }
}

public class ModuleException : Exception
{
	public ModuleException(string message) : base(message) { }
}

public class ComponentException : Exception
{
	public ComponentException(string message) : base(message) { }
}

public class CommandNotFoundException : Exception
{
	public CommandNotFoundException(string message) : base(message) { }
}

public class ModuleNotFoundException : Exception
{
	public ModuleNotFoundException(string message) : base(message) { }
}

public class TriggerParsingException : Exception
{
	public TriggerParsingException(string message) : base(message) { }
}

public class UnknownTriggerExcption : Exception
{
	public UnknownTriggerExcption(string message) : base(message) { }
}

public class CommandParsingException : Exception
{
	public CommandParsingException(string message) : base(message) { }
}

public class ConditionException : Exception
{
	public ConditionException(string message) : base(message) { }
}

/// <summary>
/// A media file could not be loaded. It is reported once: whoever reports it marks it handled.
/// </summary>
public class MediaNotFoundException : Exception
{
	private bool _handled;

	public MediaNotFoundException(string message) : base(message) { }

	public bool IsExceptionHandled()
	{
		return _handled;
	}

	public void SetExceptionHandled()
	{
		_handled = true;
	}
}
