/*
 * Looks up a speech synthesis or recognition class by name through reflection, creates an instance
 * of it, and calls one of its public methods by name when the command executes. Init(XMLNode)
 * reads the class name from <resource>, the method name from <cmd>, and named parameters from
 * <value> and <variable> children. It asks the instance's own VerifyCommand to check them and
 * throws CommandParsingException on any problem. The method that is invoked receives a single
 * argument: a string array holding the command name, the scene name and the line number. In this
 * class, the parsed parameters are passed only to VerifyCommand. Copies share the resolved type,
 * method, instance and argument array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using Interfaces.SpeechControl;

public class CommandSpeechControl : Command
{

    protected static string _ModuleName = "SpeechControl";
    
    /// <summary>
    /// Prefixes are tried in order, and the first one that yields a type wins, so a class name
    /// present in both namespaces resolves to the synthesis one.
    /// </summary>
    protected static string[] _NamespaceReferences = new string[]{"Interfaces.SpeechControl.SpeechSynthesis.",
                                                                  "Interfaces.SpeechControl.SpeechRecognition."};
                                                                  
                                                                     
    protected SpeechControlInterface _InterfaceInstance;
    protected Type _InterfaceClass;
    protected MethodInfo _ClassMethod;
    /// <summary>
    /// Argument array for the reflective call; built once during XML initialization.
    /// </summary>
    protected object[] _CommandParameters;
    /// <summary>
    /// Maps each parameter name to a ValueStruct whose value is either literal text or a variable
    /// name, as isVariable says.
    /// </summary>
    protected Dictionary<string, SpeechControlInterface.ValueStruct> _Parameters;

    public CommandSpeechControl()
    {

    }


    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        var resourceName = CreateResourceName(commandNode);

        _InterfaceClass = CreateClassType(resourceName);

        // A null type means the resource name matched no class under either prefix.
        if (_InterfaceClass != null)
        {
            _InterfaceInstance = InstantiateInterface(_InterfaceClass);

            var commandName = CreateCommandName(commandNode);

            // Type.GetMethod returns null when no public method has this name and throws
            // AmbiguousMatchException when several overloads share it.
            _ClassMethod = CreateMethodInfo(commandName);

            _Parameters = CreateParameters(commandNode);

            // Verification runs before the argument array is built, so a rejected command throws
            // before any arguments exist.
            VerifyCommand(commandName, _Parameters);

            _CommandParameters = CreateInvokeParameters();
        }
        else
        {
            ThrowVerifyingException("Referencing invalid resource. Couldn't find resource: " + resourceName);
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);

        var copyCommand = command as CommandSpeechControl;
        
        _InterfaceClass    = copyCommand._InterfaceClass;
        _ClassMethod       = copyCommand._ClassMethod;
        _CommandParameters = copyCommand._CommandParameters;
        // The instance is shared rather than recreated, so any state it keeps is common to the
        // original and its copies; _Parameters is not copied.
        _InterfaceInstance = copyCommand._InterfaceInstance;
    }


    protected override void OnExecute()
    {
        // The target method has to take one string[] parameter, matching the array built in
        // CreateInvokeParameters.
        _ClassMethod.Invoke(_InterfaceInstance, _CommandParameters);
    }


    private string CreateResourceName(XMLNode commandNode)
    {
        // "resource>0" selects the first <resource> child.
        XMLNode resourceNode = commandNode.GetNode("resource>0");

        if (resourceNode == null)
        {
            string errorMsg = _ModuleName + " command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            var exception = new CommandParsingException(errorMsg);

            throw exception;
        }

        var resourceName = string.Empty;

        resourceName = resourceNode.GetValue("_text");

        // Empty text is reported the same way as a missing tag.
        if (string.IsNullOrEmpty(resourceName))
        {
            string errorMsg = _ModuleName + " SpeechControl command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            var exception = new CommandParsingException(errorMsg);

            throw exception;
        }
		
        return resourceName;
    }


    private string CreateCommandName(XMLNode commandNode)
    {
        XMLNode commandNameNode = commandNode.GetNode("cmd>0");

        if (commandNameNode == null)
        {
            string errorMsg = _ModuleName + " command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            var exception = new CommandParsingException(errorMsg);

            throw exception;
        }

        var commandName = string.Empty;

        commandName = commandNameNode.GetValue("_text");

        if (string.IsNullOrEmpty(commandName))
        {
            string errorMsg = _ModuleName + " command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            var exception = new CommandParsingException(errorMsg);

            throw exception;
        }

        return commandName;
    }

    private Dictionary<string, SpeechControlInterface.ValueStruct> CreateParameters(XMLNode commandNode)
    {
        XMLNodeList parameterNodeList = new XMLNodeList();

        var parameterDictionary = new Dictionary<string, SpeechControlInterface.ValueStruct>();

        parameterNodeList = commandNode.GetNodeList("value");

        if (parameterNodeList != null)
        {
            foreach (XMLNode parameterNode in parameterNodeList)
            {
                var parameterName = parameterNode.GetValue("@name");

                var parameterValue = parameterNode.GetValue("_text");

                var parameter = new SpeechControlInterface.ValueStruct();
				
                parameter.value = parameterValue;
                parameter.isVariable = false;

                // Dictionary.Add throws ArgumentException on a repeated name, including a name
                // used by both a <value> and a <variable>.
                parameterDictionary.Add(parameterName, parameter);
            }
        }

        parameterNodeList = commandNode.GetNodeList("variable");

        if (parameterNodeList != null)
        {
            foreach (XMLNode parameterNode in parameterNodeList)
            {
                var parameterName = parameterNode.GetValue("@name");

                var parameterVariableName = parameterNode.GetValue("_text");

                var parameter = new SpeechControlInterface.ValueStruct();
				
							
                parameter.value = parameterVariableName;
                parameter.isVariable = true;

                parameterDictionary.Add(parameterName, parameter);
            }
        }

        return parameterDictionary;
    }


    private Type CreateClassType(string className)
    {
        // Type.GetType with only a namespace-qualified name searches the calling assembly and
        // mscorlib; for a resource "X" it tries "Interfaces.SpeechControl.SpeechSynthesis.X" and
        // then "Interfaces.SpeechControl.SpeechRecognition.X".
        return _NamespaceReferences.Select(x => System.Type.GetType(x + className)).Where(x => x != null).FirstOrDefault();
    }

    private SpeechControlInterface InstantiateInterface(Type klass)
    {
        // Activator.CreateInstance needs a public parameterless constructor, and the cast throws
        // if the class does not derive from SpeechControlInterface.
        return (SpeechControlInterface)Activator.CreateInstance(klass);
    }

    private MethodInfo CreateMethodInfo(string methodName)
    {
        return _InterfaceClass.GetMethod(methodName);
    }

    private void VerifyCommand(string classMethodName, Dictionary<string, SpeechControlInterface.ValueStruct> parameterDictionary)
    {
        // VerifyCommand is looked up on the concrete class and returns an error text; null or
        // empty means the command is valid.
        var method  = _InterfaceClass.GetMethod("VerifyCommand");

        object[] args = new object[]{ classMethodName, parameterDictionary };

        string errorString = (string)method.Invoke(_InterfaceInstance, args);
        if (!string.IsNullOrEmpty(errorString))
        {
            ThrowVerifyingException(errorString);
        }
    }

    private void ThrowVerifyingException(string errorMessage)
    {
        // An empty message returns without throwing.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            errorMessage = errorMessage + " Line: " + _CommandLineNumber.ToString();

            var exception = new CommandParsingException(errorMessage);
            throw exception;
        }
    }

    //Gibt die Parameter für die aufzurufende Methode als Array zurück
    private object[] CreateInvokeParameters()
    {
        // Wrapping the string array in a one-element object array makes Invoke pass it as the
        // method's single parameter instead of spreading its elements as separate arguments.
        object[] parameters = new object[1];

        parameters[0] = CreateErrorHandlingParameters();

        return parameters;
    }

    //Gibt ein Array mit den Parametern fürs Error handling zurück
    private string[] CreateErrorHandlingParameters()
    {
        // Called methods read these by position: index 0 is the command name, 1 is the scene name,
        // 2 is the line number.
        string[] args = new string[]{ CommandName,
                                      ReferingScene.Name,
                                      _CommandLineNumber.ToString() };
        return args;
    }
}
