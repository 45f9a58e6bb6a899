/*
 * Copies a value out of the Module2DTable on the same game object into a variable. Init throws
 * unless that table exists and both <variable> and <tablevariablename> are given. At execution the
 * value read for the table variable is written to the named variable, then the command finishes
 * and disables itself.
 */
using UnityEngine;

public class CommandGetTableValue : Command
{
	private string m_varName;
	private string m_tableVarname;
	private string m_type;
	private int m_lineNumber;	
	private Module2DTable _table;
	
	public CommandGetTableValue() {
	}
	

	public override void Init(XMLNode commandNode)	{
		base.Init(commandNode);
		m_lineNumber = commandNode.LineNumber;
		
		// The table is looked up at parse time, so a command not placed on a 2d-table fails while
		// loading rather than when run.
		_table = gameObject.GetComponent<Module2DTable>();

		if (_table == null){
			throw new CommandParsingException("Command needs to be added to 2d-table");
		}
		
		if ( XMLPropertyManager.getInstance.hasTag(commandNode, "variable") )
		{
			m_varName = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
		}
		else
		{
			throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
		}	
		
		if ( XMLPropertyManager.getInstance.hasTag(commandNode, "tablevariablename") )
		{
			m_tableVarname = XMLPropertyManager.getInstance.GetString(commandNode, "tablevariablename");
		}
		else
		{
			throw new TagNotFoundException("Tag missing: <tablevariablename> Line: " + commandNode.LineNumber);
		}
		
	}
	
	public override void Init(Command command) {
		base.Init(command);
		// _table is the table this copy sits on, so a copied command can execute directly.
		CommandGetTableValue gtvcommand = command as CommandGetTableValue;
		_table = gameObject.GetComponent<Module2DTable>();
		m_varName = gtvcommand.m_varName;
		m_tableVarname = gtvcommand.m_tableVarname;
		m_lineNumber = gtvcommand.m_lineNumber;
	}
	
	protected override void OnExecute() {

		string cellValue = _table.GetDataAtRow(m_tableVarname, -1);
		VariableDatabase.getInstance.SetValue(m_varName, cellValue);

		FinishCommand();
		enabled = false;
	}
}
