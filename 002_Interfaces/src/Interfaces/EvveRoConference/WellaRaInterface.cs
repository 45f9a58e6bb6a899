using System;
using System.Collections.Generic;
using Ellarel.Videoconference;

namespace Interfaces.EvveRoConference
{
    /// <summary>
    /// This class contains attributes and methods to all conference commands.
    /// </summary>
    public class WellaRaInterface
    {
        /// <summary>
        /// Maps a parameter name to its value; filled by each subclass's VerifyWellaRaCommand, so
        /// every getter below assumes verification ran first for the current command.
        /// </summary>
        protected Dictionary<string, ValueStruct> _ParameterDictionary;

        /// <summary>
        /// The WellaRaCommand name
        /// </summary>
        protected string _CommandName;
        /// <summary>
        /// The name of the referring scene
        /// </summary>
        protected string _ReferingSceneName;

        /// <summary>
        /// The command line
        /// </summary>
        protected string _CommandLine;
            
        /// <summary>
        /// Shared device controller, set by Init; every subclass constructor calls Init before
        /// issuing device commands.
        /// </summary>
        protected SingletonDeviceController _api;

        /// <summary>
        /// This delegate is used to set callback methods for conference commands
        /// </summary>
        protected delegate void WellaRaCommand(object callback, object errorHandlingParams);

        /// <summary>
        /// The callback delegate
        /// </summary>
        public delegate void CallbackMethod();

        /// <summary>
        /// This delegate is used to set a callback methode for all conference commands.
        /// </summary>
        protected CallbackMethod _CallbackMethod;
            
            
        /// <summary>
        /// The class name
        /// </summary>
        protected string _ClassName;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WellaRaInterface"/> class.
        /// </summary>
        public WellaRaInterface()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Init()
        {
            _api = SingletonDeviceController.Instance;
                
        }
            

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public virtual void Update()
        {
        }
        
        #region Parameter Functions
        
        /// <summary>
        /// Used to convert a given parameter object to it DataType.
        /// </summary>
        /// <returns>The parameter specified by the parameter</returns>
        /// <param name="parameter">Parameter.</param>
        protected Dictionary<string, ValueStruct> ConvertParameters(object parameter)
        {
            return (Dictionary<string, ValueStruct>)parameter;
        }
            
        /// <summary>
        /// Converts a given object to a usable callback delegate function for this mofule
        /// </summary>
        /// <returns>The callback delegate.</returns>
        /// <param name="callback">an object delegate</param>
        protected CallbackMethod ConvertCallback(object callback)
        {
            return (CallbackMethod)callback;
            
        }
            
        /// <summary>
        /// Sets the error handling parameters.
        /// </summary>
        /// <param name="errorHandlingParameters">Error handling parameters.</param>
        protected void SetErrorHandlingParameters (object errorHandlingParameters)
        {
            // Expects at least three strings in the order command name, scene name, command line;
            // a shorter array throws IndexOutOfRangeException.
            string[] ErrorHandlingParameter = (string[])errorHandlingParameters;
            _CommandName = ErrorHandlingParameter [0];
            _ReferingSceneName = ErrorHandlingParameter [1];
            _CommandLine = ErrorHandlingParameter [2];
        }
            
            
        /// <summary>
        /// Sets a return value in the database
        /// </summary>
        /// <param name="value">The object which is to be stored in the database.</param>
        protected void SetVariableInDatabase(object value)
        {
            ValueStruct returnValStruct;
            // TryGetValue leaves the struct at its default on a missing key, so value is null and
            // Convert.ToString yields an empty variable name.
            _ParameterDictionary.TryGetValue("returnValue", out returnValStruct);
            VariableDatabase.getInstance.SetValue(Convert.ToString(returnValStruct.value), value);       
        }
        /// <summary>
        /// Sets a string value defined in a command-parameter dictionary 
        /// according to its valuename.
        /// </summary>
        /// <param name="valueName">The name of the parameter</param>
        /// <param name="value">The actual value of the given parameter.</param>
        protected void SetStringFromParameter(string valueName, string value)
        {
            ValueStruct valueStruct;
            // A missing key gives a default struct with isVariable false, so nothing is written.
            _ParameterDictionary.TryGetValue(valueName, out valueStruct);                               
            if (valueStruct.isVariable)
            {
                VariableDatabase.getInstance.SetValue(Convert.ToString(valueStruct.value), value);
            }
        }
            
        /// <summary>
        /// Sets an integer value defined in a command-parameter dictionary 
        /// according to its valuename.
        /// </summary>
        /// <param name="valueName">The name of the parameter</param>
        /// <param name="value">The actual value of the given parameter.</param>
        protected void SetIntegerFromParameter(string valueName, int value)
        {
            ValueStruct valueStruct;
            _ParameterDictionary.TryGetValue(valueName, out valueStruct);                               
            if (valueStruct.isVariable)
            {
                VariableDatabase.getInstance.SetValue(Convert.ToString(valueStruct.value), value);
            }
        }
        
        /// <summary>
        /// Gets a string value defined by its parameter name from the
        /// command-parameter dictionary.
        /// </summary>
        /// <param name="valueName">The name of the parameter.</param>
        /// <returns>The actual value of the specified parameter.</returns>
        protected String GetStringFromParameter(string valueName)
        {
            string value = string.Empty;
            ValueStruct valueStruct;
            // A missing key falls through to the literal branch with a null value, which
            // Convert.ToString turns into an empty string.
            _ParameterDictionary.TryGetValue(valueName, out valueStruct);                               
            if (valueStruct.isVariable)
            {
                value = VariableDatabase.getInstance.GetValue<string>(Convert.ToString(valueStruct.value));
            }
            else
            {
                value = Convert.ToString(valueStruct.value);
            }
                
            return value;
        }
        /// <summary>
        /// Gets a boolean value defined by its parameter name from the
        /// command-parameter dictionary.
        /// </summary>
        /// <param name="valueName">The name of the parameter.</param>
        /// <returns>The actual value of the specified parameter.</returns>
        protected bool GetBooleanFromParameter(string valueName)
        {
            bool value = false;
            ValueStruct valueStruct;
            if (!_ParameterDictionary.TryGetValue(valueName, out valueStruct))
            {
                return value;
            }
            if (valueStruct.isVariable)
            {
                value = VariableDatabase.getInstance.GetValue<bool>(Convert.ToString(valueStruct.value));
            }
            else
            {
                // Accepts a bool or a string such as "true"/"False"; other text throws
                // FormatException.
                value = Convert.ToBoolean(valueStruct.value);
            }
                
            return value;
        }
            
        /// <summary>
        /// Gets a integer value defined by its parameter name from the
        /// command-parameter dictionary.
        /// </summary>
        /// <param name="valueName">The name of the parameter.</param>
        /// <returns>The actual value of the specified parameter.</returns>
        protected int GetIntegerFromParameter(string valueName)
        {
            int value = -1;
            ValueStruct valueStruct;
                
            if (!_ParameterDictionary.TryGetValue(valueName, out valueStruct))
            {
                return value;
            }
                
            if (valueStruct.isVariable)
            {
                value = VariableDatabase.getInstance.GetValue<int>(Convert.ToString(valueStruct.value));
            }
            else
            {
                // Literal text that is not an integer throws FormatException; a value outside the
                // int range throws OverflowException.
                value = Convert.ToInt32(valueStruct.value);
            }
                
            return value;
        }
            
        /// <summary>
        /// Gets a long value defined by its parameter name from the
        /// command-parameter dictionary.
        /// </summary>
        /// <param name="valueName">The name of the parameter.</param>
        /// <returns>The actual value of the specified parameter.</returns>
        protected long GetLongFromParameter(string valueName)
        {
            long value = -1;
            ValueStruct valueStruct;
                
            if (!_ParameterDictionary.TryGetValue(valueName, out valueStruct))
            {
                return value;
            }
                
            if (valueStruct.isVariable)
            {
                // The variable is read as an int and widened, so a stored value beyond the int
                // range cannot come through this branch.
                value = VariableDatabase.getInstance.GetValue<int>(Convert.ToString(valueStruct.value));
            }
            else
            {
                value = Convert.ToInt64(valueStruct.value);
            }
                
            return value;
        }
            
        /// <summary>
        /// Gets a float value defined by its parameter name from the
        /// command-parameter dictionary.
        /// </summary>
        /// <param name="valueName">The name of the parameter.</param>
        /// <returns>The actual value of the specified parameter.</returns>
        protected float GetFloatFromParameter(string valueName)
        {
            float value = -1;
            ValueStruct valueStruct;
            _ParameterDictionary.TryGetValue(valueName, out valueStruct);                               
            if (valueStruct.isVariable)
            {
                value = VariableDatabase.getInstance.GetValue<float>(Convert.ToString(valueStruct.value));
            }
            else
            {
                value = Convert.ToSingle(valueStruct.value, System.Globalization.CultureInfo.InvariantCulture);
            }
                
            return value;
        }
            
            
        /// <summary>
        /// returns a new Exception Object containing the Key-Values stored in a given dictionary.
        /// </summary>
        /// <returns>The exception.</returns>
        protected Exception GenerateException ()
        {
            ZenlaraInterfaceException ex = new ZenlaraInterfaceException ("Parameter Error: illegal content");
            // Copies every parameter into the exception's Data so the failing command's inputs
            // travel with it; Data values must be serializable.
            foreach (KeyValuePair<string, ValueStruct> pair in _ParameterDictionary)
            {
                ex.Data.Add(pair.Key, pair.Value.value);
            }
            return ex;
        }

        /// <summary>
        /// A parameter entry: isVariable true means value holds a variable name to look up in
        /// VariableDatabase; false means value is the literal itself.
        /// </summary>
        public struct ValueStruct
        {
            public object value;
            public bool isVariable;
        }
        
        /// <summary>
        /// Verifies if a given method name is set as a command.
        /// Needs to be declared because this interface is inherited by each interface module.
        /// </summary>
        /// <returns>The default command.</returns>
        /// <param name="command">Command.</param>
        protected string VerifyDefaultCommand(string command)
        {
            return string.Empty;
        }
            
        /// <summary>
        /// Returns a message telling that the sought command is not supported.
        /// </summary>
        /// <returns>The command not known.</returns>
        /// <param name="command">Command.</param>
        protected string HandleCommandNotKnown(string command)
        {
            return "Command: " + command + " isn't supported by the " + _ClassName;
        }
            
        #endregion
        
        /// <summary>
        /// Tries to parse and retrieve the specified enumeration value from the specified value.
        /// </summary>
        /// <returns>The parsed value.</returns>
        /// <param name="value">Value to try to parse.</param>
        /// <param name="defaultValue">The default value to return.</param>
        /// <typeparam name="T">Generic enumeration parameter two set actual enumeration type.</typeparam>
        protected T TryParseEnum<T>(string value, T defaultValue) where T : struct, IConvertible
        {
            Type enumType = typeof(T);
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enum");
            }
                
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
                
            // Enum.IsDefined is case-sensitive and matches names only, so "on" does not match On
            // and falls back to the default.
            if (Enum.IsDefined(enumType, value))
            {
                return (T)Enum.Parse(enumType, value);
            }
                
            return defaultValue;
        }
            
    }
        
    
    
}
