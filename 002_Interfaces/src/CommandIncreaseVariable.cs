/*
 * Adds an amount to a stored variable: ints and floats are summed and strings are appended. Init
 * parses the mandatory <variable> and <amount> tags and converts a literal amount once into
 * m_amount. When the amount's variable attribute is true, the text is kept as a variable name and
 * looked up at each execution. OnExecute reads both operands from VariableDatabase by type and
 * writes the result back to the same variable.
 */
using System;
using UnityEngine;

/// <summary>
/// Increase variable by X
/// 
/// Required TAGs
///  - variable name of variable to increase
///  - amount how much should be increased
///   	also specify attributes type="{int|float|string}" and variable="{true|false}"
///      if not string but variable name to increase by
/// 
/// Errors:
///  - error if variable name is not set
///  - error if amount has an unsupported type
///  - error if amount tag missing
/// </summary>
public class CommandIncreaseVariable : Command {

	private string m_varName;
	private object m_amount;
	/// <summary>
	/// This type is used when &lt;amount&gt; has no type attribute.
	/// </summary>
	private string m_type = "int";
	private string m_valueString;
	private bool m_bIsVar;
	private int m_lineNumber;
	
	public CommandIncreaseVariable() {
	}
	

	public override void Init(XMLNode commandNode)	{
		base.Init(commandNode);
		m_lineNumber = commandNode.LineNumber;
		
		
		// variable tag is mandatory
		if ( XMLPropertyManager.getInstance.hasTag(commandNode, "variable") )
		{
			m_varName = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
		}
		else
		{
			throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
		}
		
		// amount tag is mandatory
		if ( XMLPropertyManager.getInstance.hasTag(commandNode, "amount") )
		{
			m_valueString = XMLPropertyManager.getInstance.GetString(commandNode, "amount");
			XMLNode amountNode = XMLPropertyManager.getInstance.GetNode(commandNode, "amount");
			XMLPropertyAttributes amountAttr = XMLPropertyManager.getInstance.GetAttributes(amountNode);
			
			if (amountAttr.HasAttribute("type")) {
				m_type = amountAttr.GetString("type");
			}
			if (amountAttr.HasAttribute("variable")) {
				m_bIsVar = amountAttr.GetBool("variable");
			}
			
			// Only literal amounts are converted here. With variable="true" the type is not
			// checked until OnExecute, where an unsupported type throws CommandParsingException.
			if (!m_bIsVar){
				try {
					switch(m_type) {
						// Int parsing uses the current culture and float parsing uses the
						// invariant one, so a float such as "1.5" is read with a dot. Text like
						// "1.5" with type int raises a FormatException, which the
						// InvalidCastException catch below does not rewrap.
						case "int":	m_amount = Convert.ToInt32(m_valueString); break;
						case "float": m_amount = Convert.ToSingle(m_valueString, System.Globalization.CultureInfo.InvariantCulture); break;
						case "string": m_amount = m_valueString; break;
						default : throw new CommandParsingException("Type " + m_type + " is not supported. Line: " + commandNode.LineNumber);
					}
				} catch (System.InvalidCastException e){
					throw new System.InvalidCastException("Type Conversion is not supported. Line: " + commandNode.LineNumber + ". Info: " + e.Message);
				}
			}
		}
		else
		{
			throw new TagNotFoundException("Tag missing: <amount> Line: " + commandNode.LineNumber);
		}
	}
	
	public override void Init(Command command) {
		base.Init(command);		
		CommandIncreaseVariable ivcommand = command as CommandIncreaseVariable;
		
		m_varName = ivcommand.m_varName;
		m_amount = ivcommand.m_amount;
		m_type = ivcommand.m_type;
		m_valueString = ivcommand.m_valueString;
		m_bIsVar = ivcommand.m_bIsVar;
		m_lineNumber = ivcommand.m_lineNumber;
	}
	
	protected override void OnExecute() {

		object t = null;
		object s = null;
		
		// s stays null for variable amounts, which makes each case below look up m_valueString as
		// a variable.
		if (!m_bIsVar){
			s = m_amount;
		}
		
		switch (m_type) {
		case "int":
			t = VariableDatabase.getInstance.GetValue<int>(m_varName);
			if (s == null){
				s = VariableDatabase.getInstance.GetValue<int>(m_valueString);
			}
			// Example: a variable holding 5 and an amount of 3 give 8. For strings, "ab" and "c"
			// give "abc".
			t = (int) t + (int) s;
			break;
		case "float":
			t = VariableDatabase.getInstance.GetValue<float>(m_varName);
			if (s == null){
				s = VariableDatabase.getInstance.GetValue<float>(m_valueString);
			}
			t = (float) t + (float) s;
			break;
		case "string":
			t = VariableDatabase.getInstance.GetValue<string>(m_varName);
			if (s == null){
				s = VariableDatabase.getInstance.GetValue<string>(m_valueString);
			}
			t = (string) t + (string) s;
			break;
		default:
			throw new CommandParsingException("Value type " + m_type + " is not supported. Line: " + m_lineNumber);
		}
		VariableDatabase.getInstance.SetValue(m_varName, t);

		FinishCommand();
		enabled = false;
	}
}
