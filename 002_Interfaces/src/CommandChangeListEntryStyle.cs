using UnityEngine;
using GUIStyle = UnityEngine.GUIStyle;

/*

Changes style of specified list entry.
It must be defined in list module xml
It will override previousely defined style for that entry if there was any other set

*/

public class CommandChangeListEntryStyle : Command
{
	//Private Members
	#region Private Members

	protected string entryName;			// name of the entry to change
	protected bool isVar;				// check so we know if it is variable
	protected string varName;			// variable

//xml
	protected string style;

	#endregion Private Members

	//	Constructors
	#region Constructors

	public CommandChangeListEntryStyle()
	{
	}

	#endregion Constructors

	//	Public Methods
	#region Public Methods

	/// <summary>
	///  Parses the command XML node which contains the entry (value or variable) and the style to apply.
	/// </summary>
	/// <param name="commandNode">Command XML node that contains the entry and the style</param>
	public override void Init(XMLNode commandNode)
	{
		base.Init(commandNode);

		// "value" wins over "variable": when both tags are present the variable is ignored and
		// isVar stays false.
		if(XMLPropertyManager.getInstance.hasTag(commandNode, "value"))
		{
			entryName = XMLPropertyManager.getInstance.GetString(commandNode, "value");
		}
		else
			if(XMLPropertyManager.getInstance.hasTag(commandNode, "variable"))
		{
			isVar = true;
			varName = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
		}

		// Without an "entrystyle" tag style stays null and OnExecute skips the change, and the
		// command still finishes.
		if(XMLPropertyManager.getInstance.hasTag(commandNode, "entrystyle"))
		{
			style = XMLPropertyManager.getInstance.GetString(commandNode, "entrystyle");
		}

	}

	/// <summary>
	/// Sets up the command to be generated in runtime
	/// </summary>
	public override void Init(Command command)
	{
		base.Init(command);

		// Copies every parsed field so a runtime clone behaves like the XML-defined original; the
		// cast assumes the source is the same command type.
		CommandChangeListEntryStyle c = command as CommandChangeListEntryStyle;

		entryName = c.entryName;
		isVar = c.isVar;
		varName = c.varName;
		style = c.style;
	}

	/// <summary>
	/// Changes the style of the entry in the list module
	/// </summary>
	protected override void OnExecute()
	{
		if(style == null)
		{
			FinishCommand();
			return;
		}

		// The variable is read at execute time, so the entry name follows the variable's current
		// value and overwrites entryName on each run.
		if(isVar)
			entryName = VariableDatabase.getInstance.GetValue<string>(varName);

		// Without an entry name the change is skipped, and the command still finishes.
		if(entryName == null)
		{
			FinishCommand();
			return;
		}


		// get list module we are refering to
		Module2DList mod = gameObject.GetComponent<Module2DList>();

		// Expects a Module2DList on the same GameObject as this command.
		mod.ChangeEntryStyle(entryName, style);


		FinishCommand();
	}

	#endregion Public Methods
}
