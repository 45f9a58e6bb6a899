/*
 * Holds a mouse value and an event type as strings, both settable after construction.
 */
using System;
public class MouseEventMessage {
	
	public MouseEventMessage (String mouseValue, String eventType)
	{
		this.MouseValue = mouseValue;
		this.EventType = eventType;
	}
	
	public String MouseValue {get;set;}
	
	public String EventType{get;set;}
}
