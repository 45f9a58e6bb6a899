/*
 * Runs a conference operation found by reflection. Init(XMLNode) resolves the class, creates one
 * instance of it and lets that class validate the command through its own VerifyWellaRaCommand. It
 * then caches the MethodInfo and the argument array. OnExecute invokes the method with a callback
 * delegate and an error-info array. The interface later calls CallbackMethod, which only sets a
 * flag, and the next Update finishes the command.
 */
using UnityEngine;
using System.Collections.Generic;
using System; 
using System.Reflection;
using Interfaces.EvveRoConference;


/// <summary>
/// Calls a method of a conference class chosen by name from XML. &lt;resource&gt; picks the class
/// in Interfaces.EvveRoConference, &lt;cmd&gt; picks the method, and &lt;value&gt; and
/// &lt;variable&gt; supply the parameters.
/// </summary>
public class CommandWellaRa : Command
{
    /// <summary>
    /// Static, so it is shared by every instance. It rises on each OnExecute and falls on each
    /// CallbackMethod call: with two executions running and one callback received, it reads 1.
    /// </summary>
    public static int ActiveCommandWellaRaCount = 0;

    /// <summary>
    /// One instance is created per XML Init, and copies made with Init(Command) share it.
    /// </summary>
    protected WellaRaInterface _WellaRaInterface;
    protected Type _WellaRaClass;
    protected MethodInfo _ClassMethod;
    /// <summary>
    /// Keyed by the name attribute. &lt;value&gt; and &lt;variable&gt; entries share one key space.
    /// </summary>
    protected Dictionary<string, WellaRaInterface.ValueStruct> _Parameters;
    /// <summary>
    /// A two-element array. Element 0 is a callback delegate bound to the owning command, and
    /// element 1 is the string array {CommandName, scene name, XML line number}.
    /// </summary>
    protected object[] _Parameter4Invoke;

    /// <summary>
    /// Set by the callback and consumed in Update, so FinishCommand runs from Update and not from
    /// inside the callback.
    /// </summary>
    bool _FinishCommandRequested;
    protected static string _NamespaceReference = "Interfaces.EvveRoConference.";

    /// <summary>
    /// set the command data
    /// </summary>
    public override void Init(XMLNode commandNode)
    {
     
        // The base runs first so that _CommandLineNumber and CommandName are set before the
        // helpers use them. ReferingScene must already be assigned, because
        // CreateErrorHandlingParameters reads ReferingScene.Name and the base XML Init does not
        // set it.
        base.Init(commandNode);
        string resourceName = CreateResourceName(commandNode);
        _WellaRaClass = CreateWellaRaClassType(resourceName);

        if (_WellaRaClass != null)
        {
            _WellaRaInterface = InstantiateWellaRaInterface(_WellaRaClass);
            string zenlaraCommand = CreateCommandName(commandNode);
            _Parameters = CreateParameters(commandNode);
            // Verification happens before the method is looked up. A non-empty message from the
            // class throws CommandParsingException.
            VerifyWellaRaCommand(zenlaraCommand, _Parameters);
            // Type.GetMethod finds public methods only. It returns null when no method has that
            // name and throws AmbiguousMatchException when the name is overloaded.
            _ClassMethod = CreateWellaRaClassMethodInfo(zenlaraCommand);
            _Parameter4Invoke = CreateInvokeParameters();
        }
        else
        {
            // resourceName is never empty here, since CreateResourceName throws on empty text, so
            // this always throws.
            ThrowVerifyingException("Referencing invalid resource. Couldn't find resource: " + resourceName);
   
        }
      
    }
    /// <summary>
    /// copies the command data
    /// </summary>
    public override void Init(Command command)
    {
        base.Init(command);
        // The source must be a CommandWellaRa, because a null result from 'as' makes the next
        // field reads throw.
        CommandWellaRa myCommand = command as CommandWellaRa;

        // The copy shares the interface instance and the method with the source.
        // The invoke array is copied and its callback is bound to this command.
        _WellaRaClass = myCommand._WellaRaClass;
        _ClassMethod = myCommand._ClassMethod;
        _Parameters = myCommand._Parameters;
        _WellaRaInterface = myCommand._WellaRaInterface;
        // Clone is shallow, so element 1, the error-info string array, remains the same array as
        // the source's.
        _Parameter4Invoke = (object[])myCommand._Parameter4Invoke.Clone();
        _Parameter4Invoke[0] = new WellaRaInterface.CallbackMethod(CallbackMethod);
     
    }
    /// <summary>
    /// start the execution of the command
    /// </summary>
    protected override void OnExecute()
    {
        ActiveCommandWellaRaCount ++;
        // Invoke passes the cached array as the argument list. A method whose parameter list does
        // not match (callback, string[]) makes Invoke throw.
        _ClassMethod.Invoke(_WellaRaInterface, _Parameter4Invoke);
    }

    private WellaRaInterface InstantiateWellaRaInterface(Type wellaRaClass)
    {
        // The class needs a public parameterless constructor and must derive from
        // WellaRaInterface, or the creation or the cast throws.
        return (WellaRaInterface)Activator.CreateInstance(wellaRaClass);
    }

    /// <summary>
    /// update the conference interface every frame
    /// </summary>
    public override void Update()
    {
        base.Update();
        // Runs only while the component is enabled, from DeferredExecution until FinishCommand.
        // Copies share one interface, so each enabled copy pumps that same instance every frame.
        _WellaRaInterface.Update();

        if (_FinishCommandRequested == true)
        {
            _FinishCommandRequested = false;
            // The base FinishCommand uses this command's own name, so it always publishes the end
            // message.
            base.FinishCommand();
        }
    }

    /// <summary>
    /// Callback, which is raised from the conference interface when the command should be finished
    /// </summary>
    public void CallbackMethod()
    {
        // Each call decrements the counter, so the counter follows callback calls, not distinct
        // commands.
        ActiveCommandWellaRaCount --;
        _FinishCommandRequested = true;
    }



    private string CreateResourceName(XMLNode commandNode)
    {
        XMLNode resourceNameNode = commandNode.GetNode("resource>0");

        if (resourceNameNode == null)
        {
            string errorMessage = "Zenlara command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException commandParseException = new CommandParsingException(errorMessage);
            throw commandParseException;
        }

        string resourceName = string.Empty;

        resourceName = resourceNameNode.GetValue("_text");        
        
        // A missing node and empty text produce the same error message.
        if (string.IsNullOrEmpty(resourceName))
        {
            string errorMessage = "Zenlara command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException commandParseException = new CommandParsingException(errorMessage);
            throw commandParseException;
        }

        return resourceName;
    }

    private string CreateCommandName(XMLNode commandNode)
    {
        XMLNode commandNameNode = commandNode.GetNode("cmd>0");

        if (commandNameNode == null)
        {
            string errorMessage = "WellaRa command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException commandParseException = new CommandParsingException(errorMessage);
            throw commandParseException;
        }

        string commandName = string.Empty;

        commandName = commandNameNode.GetValue("_text");        
        
        if (string.IsNullOrEmpty(commandName))
        {
            string errorMessage = "WellaRa command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException commandParseException = new CommandParsingException(errorMessage);
            throw commandParseException;
        }

        return commandName;
    }

    /// <summary>
    /// &lt;value&gt; entries get isVariable false and &lt;variable&gt; entries get true. All values
    /// stay strings. For example, &lt;value name="a"&gt;5&lt;/value&gt; and &lt;variable
    /// name="b"&gt;score&lt;/variable&gt; give a → ("5", false) and b → ("score", true).
    /// </summary>
    private Dictionary<string, WellaRaInterface.ValueStruct> CreateParameters(XMLNode commandNode)
    {
        XMLNodeList parameterNodes = new XMLNodeList();
        Dictionary<string, WellaRaInterface.ValueStruct> valueDictionary = new Dictionary<string, WellaRaInterface.ValueStruct>();

        //Fill the dictionary with < value >
        parameterNodes = commandNode.GetNodeList("value");
        if (parameterNodes != null)
        {
            foreach (XMLNode valueNode in parameterNodes)
            {
                string parameterName = valueNode.GetValue("@name");
                string parameterValue = valueNode.GetValue("_text");
                WellaRaInterface.ValueStruct valueStruct = new WellaRaInterface.ValueStruct();
                valueStruct.value = parameterValue;
                valueStruct.isVariable = false;

                // A name that is already present, from either list, makes Dictionary.Add throw
                // ArgumentException.
                valueDictionary.Add(parameterName, valueStruct); 
            }            
        }

        //Fill the dictionary with <variables>
        parameterNodes = commandNode.GetNodeList("variable");
        if (parameterNodes != null)
        {
            foreach (XMLNode valueNode in parameterNodes)
            {
                string parameterName = valueNode.GetValue("@name");
                string parameterValue = valueNode.GetValue("_text");
                WellaRaInterface.ValueStruct valueStruct = new WellaRaInterface.ValueStruct();
                valueStruct.value = parameterValue;
                valueStruct.isVariable = true;
                valueDictionary.Add(parameterName, valueStruct);
            }
        }
        return valueDictionary;
    }

    private Type CreateWellaRaClassType(string wellaRaClassName)
    {
        // The name is namespace-qualified only, so Type.GetType finds the class only in the
        // calling assembly or mscorlib. Otherwise it returns null. For example, resource "Quiz"
        // looks up "Interfaces.EvveRoConference.Quiz".
        return Type.GetType(_NamespaceReference + wellaRaClassName);
    }

    private MethodInfo CreateWellaRaClassMethodInfo(string wellaRaMethodName)
    {
        // Looks up a public method by name on the resolved class.
        return _WellaRaClass.GetMethod(wellaRaMethodName);
    }

    private object ConvertToCorrectType(string paramterName, string parameterValue)
    {
        object convertedValue;
        // Only the name "Value" triggers a conversion. "42" becomes the int 42, and non-numeric
        // text makes Convert.ToInt32 throw FormatException. Every other name returns the string
        // unchanged.
        switch (paramterName)
        {
            case "Value":
                convertedValue = Convert.ToInt32(parameterValue);
                break;

            case "Variable":
                convertedValue = parameterValue;
                break;
            default:
                convertedValue = parameterValue;
                break;
        }
        return convertedValue;
    }

    private object[] CreateInvokeParameters()
    {
        object[] parameters = new object[2];

        // Bound to this instance's CallbackMethod. Init(Command) replaces this element in copies
        // so that each copy receives its own callback.
        WellaRaInterface.CallbackMethod callback = new WellaRaInterface.CallbackMethod(CallbackMethod);
        parameters[0] = callback;

        parameters[1] = CreateErrorHandlingParameters();
        return parameters;
    }

    private string[] CreateErrorHandlingParameters()
    {
        string[] errorParamters = new string[3];
        errorParamters[0] = CommandName;
        errorParamters[1] = ReferingScene.Name;
        // The line number is stored as text, for example "12".
        errorParamters[2] = _CommandLineNumber.ToString();

        return errorParamters;
    }

    private void VerifyWellaRaCommand(string zenlaraClassMethodName, Dictionary<string, WellaRaInterface.ValueStruct> parameterDictionary)
    {
        // Each conference class must provide a public VerifyWellaRaCommand(string,
        // dictionary) that returns an error message, or null or empty when the command is valid.
        MethodInfo method = _WellaRaClass.GetMethod("VerifyWellaRaCommand");
        object[] parameter = new object[2];
        parameter[0] = zenlaraClassMethodName;
        parameter[1] = parameterDictionary;

        // If the class lacks VerifyWellaRaCommand, GetMethod returns null and this call throws
        // NullReferenceException. A non-string return value makes the cast throw.
        string result = (string)method.Invoke(_WellaRaInterface, parameter);

        if (string.IsNullOrEmpty(result) == false)
        {
            ThrowVerifyingException(result);
        }
    }

    private void ThrowVerifyingException(string errorMessage)
    {
        // A null or empty message throws nothing, so callers may pass a verification result
        // directly.
        if (string.IsNullOrEmpty(errorMessage) == false)
        {
            // For example, "Unknown cmd" with _CommandLineNumber 12 becomes "Unknown cmd Line:
            // 12".
            errorMessage += " Line: " + _CommandLineNumber.ToString();
            CommandParsingException commandParseException = new CommandParsingException(errorMessage);
            throw commandParseException;
        }
    }
}
