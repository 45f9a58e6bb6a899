using System;
using System.Reflection;
using System.Collections.Generic;

public class CommandCrestron : Command
{
    /// <summary>
    /// Static across all instances: counts Crestron calls started but not yet confirmed by the
    /// callback.
    /// </summary>
    public static int ActiveCommandCrestronCount;
    //Private Members
	#region Private Members

    protected static string _namespaceRefence = "Interfaces.Crestron.";

    protected Interfaces.Crestron.CrestronInterface _CrestronInterface;

    // Command specific members
    protected Type _CrestronClass;
    protected MethodInfo _ClassMethod;
    protected Dictionary<string, Interfaces.Crestron.CrestronInterface.ValueStruct> _Parameters;

    protected object[] _Parameter4Invoke;

	#endregion Private Members

	//	Constructors
	#region Constructors

	public CommandCrestron()
	{
	}

	#endregion Constructors

	#region Public Methods

	/// <summary>
	/// Resolves the crestron class and its command via reflection, verifies the command and its parameters
	/// and prepares the parameters used to invoke it.
	/// </summary>
	/// <param name="commandNode"></param>
	public override void Init(XMLNode commandNode)
	{
		// Do the base class scene.
		base.Init(commandNode);

        // Order matters: the interface must be instantiated before verification, which is invoked
        // on that instance.
        string resource = CreateResourceName(commandNode);
        _CrestronClass = CreateCrestronClassType(resource);
        if (_CrestronClass != null)
        {
            _CrestronInterface = InstantiateCrestronInterface(_CrestronClass);

            string command = CreateCommandName(commandNode);
            _Parameters = CreateParameters(commandNode);

            // Verifying command & parameters
            VerifyCrestronCommnad(command, _Parameters);
            _ClassMethod = CreateCrestronClassMethodInfo(command);
            // Built once at parse time; clones share this array and therefore the original's
            // callback delegate and error details.
            _Parameter4Invoke = CreateInvokeParameters();
        }
        else
        {
            ThrowVerifyingException("Referencing invalid resource. Couln'd find resource: " + resource);
        }
    }


    /// <summary>
    /// Sets up CrestronDeviceCommand to be generated in runtime.
    /// </summary>
    public override void Init(Command command)
    {
        // Do the base class scene.
        base.Init(command);

        CommandCrestron c = command as CommandCrestron;

        _CrestronClass = c._CrestronClass;
        _ClassMethod = c._ClassMethod;
        _Parameters = c._Parameters;
        // The interface instance is shared with the source, not created anew.
        _CrestronInterface = c._CrestronInterface;
        // The invoke array is copied and its callback, last for the older classes, is bound to this command.
        _Parameter4Invoke = (object[])c._Parameter4Invoke.Clone();
        _Parameter4Invoke[_CrestronClass.GetMethod("VerifyCrestronCommand") == null ? 1 : 0] = new Interfaces.Crestron.CrestronInterface.CallbackMethod(CallbackMethod);
    }

	/// <summary>
	/// Invokes the crestron command, unless running in workdesk mode.
	/// </summary>
	protected override void OnExecute()
	{
        // In workdesk mode no hardware call is made, but the command still finishes so the
        // schedule continues.
        if (VariableDatabase.getInstance.GetValue<bool>("WorkdeskMode"))
        {
            FinishCommand();
            return;
        }

        // Incremented before invoking so the count already includes this call if the callback
        // fires synchronously.
        ActiveCommandCrestronCount++;
        // Completion comes only through CallbackMethod; until Crestron calls it the command stays
        // unfinished. A call that throws, or a verified method the class lacks, is handled like a
        // failed request: logged, onError, then the callback.
        try
        {
            _ClassMethod.Invoke(_CrestronInterface, _Parameter4Invoke);
        }
        catch (Exception e)
        {
            string error = _ClassMethod == null ? "no such method in " + _CrestronClass.Name : (e.InnerException ?? e).Message;
            UnityEngine.Debug.LogError("Scene: " + ReferingScene.Name + ". Crestron Command Error: " + CommandName + ". " + error + ". Line: " + _CommandLineNumber);
            EventAggregator.Instance.Publish<OnErrorTriggerMessage>(new OnErrorTriggerMessage(ReferingScene.Name, CommandName));
            CallbackMethod();
        }
	}

    #endregion Public Methods

    // ******************************** Private Member Methods ***************************
    #region Private Members

    // This is the callback from the crestron system indicating that the command has been executed & complete.
    public void CallbackMethod()
    {
        // Must pair with the increment in OnExecute; the callback is the only place the count
        // drops.
        ActiveCommandCrestronCount--;
        FinishCommand();
    }

    private string CreateResourceName(XMLNode commandNode)
    {
        // Only the first <resource> element is used.
        XMLNode xmlResource = commandNode.GetNode("resource>0");
        if (xmlResource == null)
        {
            string errorMessage = "Crestron command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException cpEx = new CommandParsingException(errorMessage);
            throw cpEx;
        }

        string resource = string.Empty;
        resource = xmlResource.GetValue("_text");
        if (string.IsNullOrEmpty(resource))
        {
            string errorMessage = "Crestron command error: No <resource> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException cpEx = new CommandParsingException(errorMessage);
            throw cpEx;
        }

        return resource;
    }

    private string CreateCommandName(XMLNode commandNode)
    {
        // Only the first <cmd> element is used.
        XMLNode xmlCommand = commandNode.GetNode("cmd>0");
        if (xmlCommand == null)
        {
            string errorMessage = "Crestron command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException cpEx = new CommandParsingException(errorMessage);
            throw cpEx;
        }

        string command = string.Empty;
        command = xmlCommand.GetValue("_text");
        if (string.IsNullOrEmpty(command))
        {
            string errorMessage = "Crestron command error: No <cmd> Tag found. Line: " + _CommandLineNumber.ToString();
            CommandParsingException cpEx = new CommandParsingException(errorMessage);
            throw cpEx;
        }

        return command;
    }

    /// <summary>
    /// The <value></value> & <variable></variable> tags of the command will be converted into a dictionary
    /// to be used when invoking crestron methods via reflection.
    /// </summary>
    /// <param name="commandNode">The command to create parameterdictionary out of</param>
    /// <returns>The dictionary containing valuestructs</returns>
    private Dictionary<string, Interfaces.Crestron.CrestronInterface.ValueStruct> CreateParameters(XMLNode commandNode)
    {
        XMLNodeList xmlValues = new XMLNodeList();
        Dictionary<string, Interfaces.Crestron.CrestronInterface.ValueStruct> valueDic;
        valueDic = new Dictionary<string, Interfaces.Crestron.CrestronInterface.ValueStruct>();

        // Get all values
        xmlValues = commandNode.GetNodeList("value");
        if (xmlValues != null)
        {
            foreach (XMLNode xmlValue in xmlValues)
            {
                string name = xmlValue.GetValue("@name");
                string value = xmlValue.GetValue("_text");

                // Convert the value to the correct type
                object convertedValue = ConvertToCorrectType(name, value);

                Interfaces.Crestron.CrestronInterface.ValueStruct tempValueStruct;
                tempValueStruct = new Interfaces.Crestron.CrestronInterface.ValueStruct();
                tempValueStruct.value = convertedValue;
                tempValueStruct.isVariable = false;
                // A duplicate name attribute makes Dictionary.Add throw, and a name shared by a
                // value and a variable does too.
                valueDic.Add(name, tempValueStruct);
            }
        }

        // Get all variables
        xmlValues = commandNode.GetNodeList("variable");
        if (xmlValues != null)
        {
            foreach (XMLNode xmlValue in xmlValues)
            {
                string name = xmlValue.GetValue("@name");
                string value = xmlValue.GetValue("_text");

                Interfaces.Crestron.CrestronInterface.ValueStruct tempValueStruct;
                tempValueStruct = new Interfaces.Crestron.CrestronInterface.ValueStruct();
                // Variables keep their name string, not a value; the Crestron side receives
                // isVariable to distinguish them.
                tempValueStruct.value = value;
                tempValueStruct.isVariable = true;
                valueDic.Add(name, tempValueStruct);
            }
        }

        return valueDic;
    }

    /// <summary>
    /// Create a type out of the string. We are using the fully qualified namespace of the crestron resource.
    /// </summary>
    /// <param name="crestronClassName">The string containing the resource.</param>
    /// <returns>The typed crestron resource.</returns>
    private Type CreateCrestronClassType(string crestronClassName)
    {
        // Type.GetType without an assembly name searches the calling assembly and core library,
        // returning null when not found.
        return Type.GetType(_namespaceRefence + crestronClassName);
    }

    /// <summary>
    /// Get the method of our crestron class to be used to invoke a command to
    /// </summary>
    /// <param name="crestronMethodName">The name of the command</param>
    /// <returns>The MethodInfo instance of a command within a crestron class reference.</returns>
    private MethodInfo CreateCrestronClassMethodInfo(string crestronMethodName)
    {
        // GetMethod returns null for an unknown name or throws when overloads make it ambiguous.
        return _CrestronClass.GetMethod(crestronMethodName);
    }

    /// <summary>
    /// Crestron needs certain parameter types like int as parameters for their commands.
    /// XML represents everything as strings and since we will get runtime errors if we pass in parameters
    /// of not expected type we have to convert the strings to their correct types.
    /// </summary>
    /// <param name="paramterName">The name of the parameter. Used to determine what type to convert to.</param>
    /// <param name="parameterValue">The string containing the value to convert from.</param>
    /// <returns>The converted value</returns>
    private object ConvertToCorrectType(string paramterName, string parameterValue)
    {
        object retVal;

        // Listed names become Int32, so e.g. Volume "75" is passed as 75; Convert.ToInt32 throws
        // on non-numeric text and returns 0 for null.
        switch (paramterName)
        {
            case "Port":
                retVal = Convert.ToInt32(parameterValue);
                break;
            case "Volume":
                retVal = Convert.ToInt32(parameterValue);
                break;
            case "Intensity":
                retVal = Convert.ToInt32(parameterValue);
                break;
            case "ChannelNumber":
                retVal = Convert.ToInt32(parameterValue);
                break;
            case "Value":
                retVal = Convert.ToInt32(parameterValue);
                break;
            case "Variable":
                retVal = parameterValue;
                break;
            default:
                retVal = parameterValue;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// To invoke a crestron method we first have to instantiate the crestron class
    /// using the activator class.
    /// </summary>
    /// <param name="crestronClass">The Type of our instance to create.</param>
    private Interfaces.Crestron.CrestronInterface InstantiateCrestronInterface(Type crestronClass)
    {
        object refObj = null;
        // Requires a public parameterless constructor; the cast below throws if the type does not
        // derive from CrestronInterface.
        refObj = Activator.CreateInstance(_CrestronClass);
        
        return (Interfaces.Crestron.CrestronInterface)refObj;
    }


    /// <summary>
    /// Creates the required array of parameters we need to use when invoking the method via reflection.
    /// NOTE: We are pretty static in the sense that we will allways send the same INVOKE parameters:
    ///         1) delegate for callback
    ///         2) array of parameter used for error handling
    ///       (the older classes without a verifier get the parameter dictionary, then the callback)
    /// </summary>
    private object[] CreateInvokeParameters()
    {
        Interfaces.Crestron.CrestronInterface.CallbackMethod cb = CallbackMethod;
        // The older classes (Display, Player, Loudspeaker, ...) have no verifier and take (parameters, callback);
        // their error handling parameters are set here.
        if (_CrestronClass.GetMethod("VerifyCrestronCommand") == null)
        {
            _CrestronInterface.SetErrorHandlingParameters(CreateErrorHanlingParameters());
            return new object[] { _Parameters, cb };
        }
        object[] invokeParameter;
        invokeParameter = new object[2];
        
        invokeParameter[0] = cb;     // Callback delegate
        invokeParameter[1] = CreateErrorHanlingParameters(); // Parameters for error handling

        return invokeParameter;
    }

    /// <summary>
    /// Creates the parameters for error handling used when calling the crestron class.
    /// </summary>
    private string[] CreateErrorHanlingParameters()
    {
        string[] errorHandlingParameters = new string[3];
        errorHandlingParameters[0] = CommandName;
        // ReferingScene must be set before Init runs, or this throws.
        errorHandlingParameters[1] = ReferingScene.Name;
        errorHandlingParameters[2] = _CommandLineNumber.ToString();

        return errorHandlingParameters;
    }


    /// <summary>
    /// Invokes the method within the crestron class that verifies the command and it's parameters.
    /// </summary>
    /// <param name="crestronClassMethodName">The crestron method that verifies the command and it's parameters.</param>
    /// <param name="parameterDictionary">The parameterdictionary that contains all the commands parameters.</param>
    private void VerifyCrestronCommnad(string crestronClassMethodName, Dictionary<string, Interfaces.Crestron.CrestronInterface.ValueStruct> parameterDictionary)
    {
        MethodInfo classMethod;
        object[] param = new object[2] { crestronClassMethodName, parameterDictionary };
        classMethod = _CrestronClass.GetMethod("VerifyCrestronCommand");
        if (classMethod == null)
            return;
        // The verifier returns an empty or null string when the command and parameters are
        // acceptable.
        string retMessage = (string)classMethod.Invoke(_CrestronInterface, param);
        if( ! string.IsNullOrEmpty(retMessage))
        {
            ThrowVerifyingException(retMessage);
        }
    }

    /// <summary>
    /// Used if there were errors when verifying a crestron command.
    /// It will contain a message of the error instantiate & throw a commandparsing exception.
    /// </summary>
    /// <param name="errorMessage"></param>
    private void ThrowVerifyingException(string errorMessage)
    {
        // An empty message throws nothing, so callers must pass a non-empty text to stop parsing.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            errorMessage = errorMessage + " Line: " + _CommandLineNumber.ToString();
            CommandParsingException cpEx = new CommandParsingException(errorMessage);
            throw cpEx;
        }
    }
    #endregion Private Members
}
