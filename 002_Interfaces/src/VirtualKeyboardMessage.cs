/*
 * Wraps one event message string, which stays settable after construction.
 */
using System;

public class VirtualKeyboardMessage
{
	public String EventMessage {get;set;}
	
	public VirtualKeyboardMessage (String eventMessage)
	{
		this.EventMessage = eventMessage;
	}
}
