/*
 * Executing this command does nothing, because its OnExecute body is empty.
 */
using UnityEngine;

public class CommandInvalid : Command {
	
	public CommandInvalid() {
				
	}
	
	protected override void OnExecute()
	{	
	}

}
