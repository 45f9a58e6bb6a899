/*
 * Declares the exceptions that the XML property readers throw; each one only passes an optional
 * message on to Exception.
 */
using System;

public class AttributeNotFoundException : Exception
{
	public AttributeNotFoundException() { }			
	public AttributeNotFoundException(string fehlermeldung) : base(fehlermeldung) { }
}

public class WrongArraySizeException : Exception
{
	public WrongArraySizeException() { }			
	public WrongArraySizeException(string fehlermeldung) : base(fehlermeldung) { }
}

public class TagNotFoundException : Exception
{
	public TagNotFoundException() { }			
	public TagNotFoundException(string fehlermeldung) : base(fehlermeldung) { }
}

public class NodeNotDefinedException : Exception
{
	public NodeNotDefinedException() { }			
	public NodeNotDefinedException(string fehlermeldung) : base(fehlermeldung) { }
}

/// <summary>
/// Because this class is declared in the global namespace, an unqualified FormatException in these
/// files means this class even where using System applies.
/// </summary>
public class FormatException : Exception
{
	public FormatException() { }			
	public FormatException(string fehlermeldung) : base(fehlermeldung) { }
}
