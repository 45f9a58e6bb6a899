/*
 * Turns a command node into a reflective call on a device class. Init resolves the type
 * Interfaces.Zenlara.<resource> and creates an instance. That instance's VerifyZenlaraCommand
 * checks the <cmd> method name and the <value>/<variable> parameters, then Init caches the
 * MethodInfo and a two-element argument array. OnExecute raises the shared active count and
 * invokes the method; the device's callback lowers the count and sets a flag, which Update turns
 * into FinishCommand. A missing <resource> or <cmd>, an unknown class or a failed verification
 * throws CommandParsingException.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Interfaces.Zenlara;

/// <summary>
/// Runs a method of a zenlara device class found by name through reflection, and finishes when the
/// device calls back.
/// </summary>
public class CommandZenlara : Command {
	
	/// <summary>
	/// Counts zenlara commands that have started and not called back yet; it is shared by all
	/// instances.
	/// </summary>
	public static int ActiveCommandZenlaraCount = 0;

	/// <summary>
	/// Created once per parsed command and shared by its copies. Update ticks it every frame.
	/// </summary>
	protected ZenlaraIF _ZenlaraIF;
	protected Type 	_ZenlaraClass;
	protected MethodInfo 	_ClassMethod;
	/// <summary>
	/// Keyed by each entry's name attribute. In the shown code these parameters reach the device
	/// only through the VerifyZenlaraCommand call; they are not in the invoke arguments.
	/// </summary>
	protected Dictionary<string, ZenlaraIF.ValueStruct> _Parameters;
	
	/// <summary>
	/// Always two entries: a CallbackMethod delegate and a string array of command name, scene name
	/// and line number. The invoked device method must accept exactly these.
	/// </summary>
	protected object[] 		_Parameter4Invoke;
	/// <summary>
	/// The resource name is prefixed with this namespace, so &lt;resource&gt;X&lt;/resource&gt;
	/// loads Interfaces.Zenlara.X.
	/// </summary>
	protected static string _namespaceReference = "Interfaces.Zenlara.";
	
	/// <summary>
	/// Set by CallbackMethod and consumed in Update, so FinishCommand runs on the next frame rather
	/// than inside the device's call.
	/// </summary>
	private bool _finishCommandRequested;
	
	public CommandZenlara() {
	}
	
	public override void Init(XMLNode commandNode) {
		base.Init(commandNode);					
		
		// Steps run in order: the class resolves, an instance exists, verification passes, and
		// only then are the MethodInfo and arguments built.
		string zenlaraClassName = CreateResourceName(commandNode);

		// Type.GetType with a namespace-qualified name and no assembly name returns null when the
		// type is not found; that null leads to the exception in the else branch.
		_ZenlaraClass = CreateZenlaraClassType(zenlaraClassName);
		if (_ZenlaraClass != null) {

			_ZenlaraIF = InstantiateZenlaraIF(_ZenlaraClass);
			
			string zenlaraMethodName = CreateCommandName(commandNode);
			_Parameters = CreateParameters(commandNode);					

			VerifyZenlaraCommand(zenlaraMethodName, _Parameters);

			// Looked up by name alone. It is null if the class has no public method of that name;
			// verification runs first and decides which names count as valid.
			_ClassMethod = CreateZenlaraClassMethodInfo(zenlaraMethodName);
			_Parameter4Invoke =	CreateInvokeParameters();

		}else {
			
			ThrowVerifyingException("Referencing invalid resource. Couldn't find resource: " + zenlaraClassName);
		}
	}
	
	public override void Init(Command command) {
		base.Init(command);			
		CommandZenlara cmd = command as CommandZenlara;	

		_ZenlaraClass = cmd._ZenlaraClass;
		_ClassMethod = cmd._ClassMethod;
		_Parameters = cmd._Parameters;
		// Copies share the same device instance and error-handling arguments, but get their own
		// callback delegate so the copy's finish flag is set by its callback.
		_ZenlaraIF = cmd._ZenlaraIF;
		_Parameter4Invoke =	new object[] { new ZenlaraIF.CallbackMethod(this.CallbackMethod), cmd._Parameter4Invoke[1] };
	}
	
	protected override void OnExecute() {			
		// The count is raised before Invoke, so a callback that fires during Invoke brings it back
		// down correctly.
		ActiveCommandZenlaraCount ++;
		_ClassMethod.Invoke(_ZenlaraIF, _Parameter4Invoke);
	}
	
	/// <summary>
	/// The device is ticked every frame while the command updates. The flag is cleared before
	/// FinishCommand so the command finishes once per callback.
	/// </summary>
	public override void Update() {
		base.Update();

		_ZenlaraIF.Update();

		if (_finishCommandRequested) {
			_finishCommandRequested = false;
			FinishCommand();
		}
	}
	
	
	// ******************************************************
	// Creation Methods
	// ******************************************************
	
//	----------------------------------------------
//	create Resource Name (class Name = typ)
//	----------------------------------------------
	private string CreateResourceName(XMLNode commandNode) {
		// Only the first <resource> child counts. A missing node and an empty text both throw,
		// with the command's line number.
		XMLNode resourceNode = commandNode.GetNode("resource>0");
		if (resourceNode == null) {
			string errorString = "Zenlara command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
			CommandParsingException ex = new CommandParsingException (errorString);
			throw ex;
		}
			
		string resourceValue = String.Empty;			
		resourceValue = resourceNode.GetValue("_text");
		if (String.IsNullOrEmpty(resourceValue)) {
			string errorString = "Zenlara command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
			CommandParsingException ex = new CommandParsingException (errorString);
			throw ex;
		}
		return resourceValue;
	}

//	----------------------------------------------
//	Create Command (Method Name)
//	----------------------------------------------
	private string CreateCommandName(XMLNode commandNode) {
		// The method name comes from the first <cmd> child, with the same checks as <resource>.
		XMLNode cmdNode = commandNode.GetNode("cmd>0");
		if (cmdNode == null) {
			string errorString = "Zenlara command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
			CommandParsingException ex = new CommandParsingException (errorString);
			throw ex;
		}
			
		string cmdValue = String.Empty;			
		cmdValue = cmdNode.GetValue("_text");
		if (String.IsNullOrEmpty(cmdValue)) {
			string errorString = "Zenlara command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
			CommandParsingException ex = new CommandParsingException (errorString);
			throw ex;
		}
		return cmdValue;
	}
	
//	----------------------------------------------
//	Create parameter - dictionary
//	----------------------------------------------
	private Dictionary<string, ZenlaraIF.ValueStruct>  CreateParameters(XMLNode commandNode) {
		
		XMLNodeList parameterNodes = new XMLNodeList() ;
		Dictionary<string,ZenlaraIF.ValueStruct> paramterDictionary = new  Dictionary<string, ZenlaraIF.ValueStruct>();

		// Fetch VALUE-Entries
		parameterNodes = commandNode.GetNodeList("value");
		if(parameterNodes != null) {
			foreach(XMLNode node in parameterNodes ) {
				string paramterName = node.GetValue("@name");
				string parameterValueString = node.GetValue("_text");	
				object parameterValue = ConvertToCorrectType(paramterName, parameterValueString);
				ZenlaraIF.ValueStruct stuct = new ZenlaraIF.ValueStruct();
				stuct.value = parameterValue;
				stuct.isVariable = false;
				paramterDictionary.Add(paramterName, stuct);	
			}
		}
		
		// Fetch VARIABLE-Entries
		parameterNodes = commandNode.GetNodeList("variable");
		if(parameterNodes != null) {
			foreach(XMLNode node in parameterNodes ) {
				string paramterName = node.GetValue("@name");
				string parameterVariableString = node.GetValue("_text");
				
				ZenlaraIF.ValueStruct stuct = new ZenlaraIF.ValueStruct();
				stuct.value = parameterVariableString;
				stuct.isVariable = true;
				
				paramterDictionary.Add(paramterName, stuct);
			}
		}
		
		return paramterDictionary;
	}


	
//	----------------------------------------------
//	Create Class Type
//	----------------------------------------------
	private Type CreateZenlaraClassType(string zenlaraClassName) {
		return Type.GetType(_namespaceReference + zenlaraClassName);
	}
	
//	----------------------------------------------
//	Create class method
//	----------------------------------------------
	private MethodInfo CreateZenlaraClassMethodInfo(string zenlaraMethodName) {
		return _ZenlaraClass.GetMethod(zenlaraMethodName);
	}
	
//	----------------------------------------------
//	Converts value to correct type
//	----------------------------------------------	
	private object ConvertToCorrectType (string paramterName, string parameterValue) {
		
		object returnObj;
		// Only a parameter named "Value" becomes an int, e.g. "5" gives 5 and "abc" throws
		// FormatException. "Variable" falls through to default, and every other name stays a
		// string.
		switch(paramterName) {			
			case "Value": returnObj = Convert.ToInt32(parameterValue); break; 
			case "Variable": 
			default: returnObj = parameterValue; break;			
		}
		return returnObj;
	}
		
//	----------------------------------------------
//	Create class instance of Zenlara-Class
//	----------------------------------------------	
	private ZenlaraIF InstantiateZenlaraIF(Type zenlaraClass) {
		// Needs a public parameterless constructor. The cast throws InvalidCastException if the
		// class does not derive from ZenlaraIF.
		return (ZenlaraIF)Activator.CreateInstance(zenlaraClass);
	}
	
//	----------------------------------------------
//	Create array of invoke parameters
//	----------------------------------------------	
	private object[] CreateInvokeParameters() {
		

		ZenlaraIF.CallbackMethod callback = new ZenlaraIF.CallbackMethod(this.CallbackMethod);
		
		object[] invokeParameters = new object[2];
		invokeParameters[0] = (ZenlaraIF.CallbackMethod) callback;
		invokeParameters[1] = (string[]) CreateErrorHandlingParameters();
		
		return invokeParameters;
	}
	
	private string[] CreateErrorHandlingParameters() {
		
		string[] errorHandlingParameters = new string[3];
		errorHandlingParameters[0] = CommandName;
		// Reads ReferingScene.Name, so the scene has to be assigned by the time Init builds the
		// invoke arguments.
		errorHandlingParameters[1] = ReferingScene.Name;
		errorHandlingParameters[2] = _CommandLineNumber.ToString();
		
		return errorHandlingParameters;
		
	}
	
//	----------------------------------------------
//	Check for errors
//	----------------------------------------------	
	private void VerifyZenlaraCommand (string zenlaraClassMethodName, Dictionary<string, ZenlaraIF.ValueStruct> parameterDictionary) {
		
		// The device class must expose a public VerifyZenlaraCommand taking the method name and
		// parameter dictionary and returning a string. A null or empty string means the command is
		// accepted.
		MethodInfo verifyMethodInfo = _ZenlaraClass.GetMethod ("VerifyZenlaraCommand");
		
		object[] invokeParameter = new object[2];
		invokeParameter [0] = zenlaraClassMethodName;
		invokeParameter [1] = parameterDictionary;
		
		string errorString = (string)verifyMethodInfo.Invoke (_ZenlaraIF, invokeParameter);
		
		
		if (!string.IsNullOrEmpty(errorString)) {
			ThrowVerifyingException(errorString);
		}	
	}
	
	
//	----------------------------------------------
//	Error-handling
//	----------------------------------------------	
	private void ThrowVerifyingException(string errorMessage) {
		// An empty message throws nothing and the caller simply continues.
		if (!string.IsNullOrEmpty(errorMessage)) {
			errorMessage += " Line: " + _CommandLineNumber.ToString();
			CommandParsingException ex = new CommandParsingException (errorMessage);
			throw ex;
		}
	}
	
	/// <summary>
	/// The device calls this when its work is done. It lowers the shared count and leaves the
	/// actual finish to the next Update.
	/// </summary>
	public void CallbackMethod(){
		ActiveCommandZenlaraCount --;
		_finishCommandRequested = true;
	}
}
