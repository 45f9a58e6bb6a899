/*
 * Builds a string from a variable and writes it to another variable. AddString appends literal
 * text, AddStringVariable appends another variable's value, and RemoveLastCharacter drops the last
 * character. Init requires <cmd>, <string> and <result>, then the extra tag the chosen cmd needs.
 * OnExecute reads the source and the current result from VariableDatabase, computes the new string
 * and stores it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/**
	Some functions to modify variables containing a string

	Commands:
		AddString: adds string to string, requieres string to add
			e.g. <string>A</string> + <stringToAdd>B</stringToAdd> = "AB"
			
		AddStringVariable: adds string to string, requieres string variable to add
			e.g. <string>A</string> + <stringVariableToAdd>varB</stringVariableToAdd> = "AB", if VariableDatabase.getInstance.GetValue<string>(varB) == "B"
		
	Errors:
		- If not all comand nodes are given: no cmd, no string, no result -> error
		- On unkown <cmd> arguemnt -> error
 */
public class CommandModifyString : Command {

	private string _cmd = string.Empty;
	private string _string = string.Empty;
	private string _stringToAdd = string.Empty;
	private string _stringVariableToAdd = string.Empty;
	private string _resultingStringVariable = string.Empty;
	
	private Dictionary<int, string> _strList = new Dictionary<int, string>();
	private Dictionary<int, string> _varList = new Dictionary<int, string>();
	
	public CommandModifyString() {
		
	}

	public override void Init(XMLNode commandNode)	{
		base.Init(commandNode);
		XMLPropertyManager mgr = XMLPropertyManager.getInstance;
		
		// required arguments
		
		if ( mgr.hasTag(commandNode, "cmd") ) {
			_cmd = mgr.GetString(commandNode, "cmd");
		}
		else{
			throw new CommandParsingException("CommandModifyString: no <cmd> found in line " + commandNode.LineNumber);
		}		
		
		if ( mgr.hasTag(commandNode, "string") ) {
			_string = mgr.GetString(commandNode, "string");
		}
		else{
			throw new CommandParsingException("CommandModifyString: no <string> found in line " + commandNode.LineNumber);
		}
		
		if ( XMLPropertyManager.getInstance.hasTag(commandNode, "result") ) {
			_resultingStringVariable = XMLPropertyManager.getInstance.GetString(commandNode, "result");
		}
		else{
			throw new CommandParsingException("some error");
		}
		
		// additional arguments
		switch(_cmd) {
		case "AddString": 
			if ( mgr.hasTag(commandNode, "stringToAdd") ) {
				_stringToAdd = mgr.GetString(commandNode, "stringToAdd");
			}
			else{
				throw new CommandParsingException("CommandModifyString: no <stringToAdd> found in line " + commandNode.LineNumber);
			}			
			break;
		case "AddStringVariable" :
			if ( mgr.hasTag(commandNode, "stringVariableToAdd") ) {
				_stringVariableToAdd = mgr.GetString(commandNode, "stringVariableToAdd");
			}
			else{
				throw new CommandParsingException("CommandModifyString: no <stringVariableToAdd> found in line " + commandNode.LineNumber);
			}		
		break;
		// RemoveLastCharacter needs no extra tag.
		case "RemoveLastCharacter":
		break;
		default: 
			throw new CommandParsingException("CommandModifyString: unknown <cmd> found in line " + commandNode.LineNumber);
		}
	}
	
	protected override void OnExecute() {
		
		string strVal = string.Empty;
		string strRes = string.Empty;
		
		// <string> names a variable. If that variable does not exist, the source counts as empty,
		// so AddString then stores only the added text.
		if (VariableDatabase.getInstance.Exists(_string)){
			strVal = VariableDatabase.getInstance.GetValue<string>(_string);
		}
		
		// The result starts from the variable's current value. RemoveLastCharacter on an empty
		// source therefore writes that value back unchanged.
		if (VariableDatabase.getInstance.Exists(_resultingStringVariable)){
			strRes = VariableDatabase.getInstance.GetValue<string>(_resultingStringVariable);
		}
	
		switch(_cmd) {
		case "AddString":
			strRes = strVal + _stringToAdd;
			break;
		case "AddStringVariable" :
			// Unlike the source and result, this variable is read without an Exists check.
			string stringVarStr = VariableDatabase.getInstance.GetValue<string>(_stringVariableToAdd);
			strRes = strVal + stringVarStr;
			break;
		case "RemoveLastCharacter" :
			if (strVal.Length > 0){
				// Example: "abc" becomes "ab".
				strRes = strVal.Remove(strVal.Length-1);
			}
			break;
		default:
			throw new CommandParsingException("CommandModifyString: unknown <cmd>");
		}	
		VariableDatabase.getInstance.SetValue(_resultingStringVariable, strRes);
	}
}
