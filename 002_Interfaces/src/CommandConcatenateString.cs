using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;				// for convert/synytax in commands


/// <summary>
/// This command is used to concatenate variable data and string together.
/// EXAMPLE:
/// <command name="cmd1{00}-{01}" type="ConcatenateString">
///		<string index="0">VT500</string>
///		<string index="1">-</string>
///		<variable index="2">serialnumber</variable>
///		<output>result</output>
/// </command>
/// </summary>
public class CommandConcatenateString : Command 
{
	/// <summary>
	/// Index keys, shared between strings and variables, fix each piece's position in the output.
	/// </summary>
	private string _outputVar = string.Empty;
	private Dictionary<int, string> _strList = new Dictionary<int, string>();
	private Dictionary<int, string> _varList = new Dictionary<int, string>();

	/// <summary>
	/// default constructor
	/// </summary>
	public CommandConcatenateString() : base()
	{
	}
	
	
	/// <summary>
	/// This function initializes all the variabls 
	/// </summary>
	public override void Init(XMLNode commandNode)
	{
		base.Init(commandNode);

		string value;
		XMLNodeList stringList = new XMLNodeList();
		XMLNodeList variableList = new XMLNodeList();
		
		// lets get all the different variations
		stringList = commandNode.GetNodeList("string");
		variableList = commandNode.GetNodeList("variable");

		if(stringList != null)
		{
			foreach(XMLNode node in stringList)
			{
				// "_text" is the XML helper's key for an element's inner text.
				value = node.GetValue("_text");			// name = _text <- for those tags that have inner text
				int index = -1;
				XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(node);
				if(attributes.HasAttribute("index"))
				{
					index = attributes.GetInt("index");
				}
				else
				{
					throw new CommandParsingException("CommandConcatenate: <string> is missing attribute 'index', line "+node.LineNumber);
				}

				// A repeated index keeps the first occurrence and silently drops later ones.
				if(_strList.ContainsKey(index))
				{
					continue;
				}
				_strList.Add(index,value);

			}//for each
		}//if
		
		
		
		if(variableList != null)
		{
			foreach(XMLNode node in variableList)
			{
				value = node.GetValue("_text");			// name = _text <- for those tags that have inner text
				int index = -1;
				XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(node);
				if(attributes.HasAttribute("index"))
				{
					index = attributes.GetInt("index");
				}
				else
				{
					throw new CommandParsingException("CommandConcatenate: <variable> is missing attribute 'index', line "+node.LineNumber);
				}

				if(_varList.ContainsKey(index))
				{
					continue;
				}
				_varList.Add(index,value);
				
			}//for each
		}//if
		
		if(XMLPropertyManager.getInstance.hasTag(commandNode,"output"))
		{
			_outputVar = XMLPropertyManager.getInstance.GetString(commandNode,"output");
				
		}
		else
		{
			throw new CommandParsingException("some error");
		}
	}//init
	
	protected override void OnExecute()
	{
		// Indices are walked from 0 up to the total count; a gap stops the join, so "0,1,3" yields
		// only pieces 0 and 1.
		int argCount = _strList.Count + _varList.Count;
		string outputString = string.Empty;

		for(int i=0;i<argCount;++i)
		{
			string currentValue = string.Empty;
			// If the same index is both a string and a variable, the string is used.
			if(_strList.ContainsKey(i))
			{
				currentValue = _strList[i];
			}
			else 
			if(_varList.ContainsKey(i))
			{
				// Reads the variable when executed, so the result reflects values current at that
				// time.
				currentValue = VariableDatabase.getInstance.GetValue<string>(_varList[i]);
			}
			else
			{
				break;
			}

			outputString += currentValue;
		}

		// Store the result, then finish the command.
		VariableDatabase.getInstance.SetValue(_outputVar,outputString);
		FinishCommand();
	}
	


}
