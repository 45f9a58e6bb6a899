/*
 * Sends commands for a basis scene: Call triggers the scene named by crestronID, and Get queries
 * the active one with a fixed text that needs no id. Both methods store the error-handling
 * parameters and callback first, then pass the text to ExecuteSetCommand or ExecuteGetCommand.
 * VerifyCrestronCommand checks the matching parameter sets beforehand.
 */
namespace Interfaces.Crestron
{
    public class BasisScene : CrestronInterface
    {
        #region - Constructors -

        /// <summary>
        /// _ClassName is set after Init, giving "BasisScene" as the first segment of both commands.
        /// </summary>
        public BasisScene()
        {
            this.Init();
            this._ClassName = typeof(BasisScene).Name;
        }

        #endregion

        #region - Set commands -

        public void Call(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            // For crestronID "s1" the text is BasisScene, separator, s1, separator, call.
            string commandText = this.GenerateDefaultCommand(this.GetStringFromParameter("crestronID"), "call");
            this.ExecuteSetCommand(commandText);
        }

        #endregion

        #region - Get commands -

        public void Get(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            // The get text includes no crestronID, so it is always BasisScene, separator, active,
            // separator, get.
            var commandText = this.GenerateGetCommand();
            this.ExecuteGetCommand(commandText);
        }

        #endregion

        #region - Generate commands -

        private string GenerateDefaultCommand(string crestronID, string command)
        {
            return this._ClassName + this._Seperator +
                crestronID + this._Seperator +
                command;
        }

        private string GenerateGetCommand()
        {
            return this._ClassName + this._Seperator +
                "active" + this._Seperator +
                "get";
        }

        #endregion

        #region - Verification commands -

        /// <summary>
        /// Loads _ParameterDictionary before dispatching, since both checkers read that field;
        /// names other than Call and Get go to HandleCommandNotKnown.
        /// </summary>
        public string VerifyCrestronCommand(object methodName, object parameters)
        {
            string castedMethodName = (string)methodName;
            this._ParameterDictionary = this.ConvertParameters(parameters);
            string errorString = string.Empty;
            switch (castedMethodName)
            {
                case "Call":
                    errorString = this.VerifyCallBasisSceneCommand(castedMethodName);
                    break;

                case "Get":
                    errorString = this.VerifyGetBasisSceneCommand(castedMethodName);
                    break;

                default:
                    errorString = this.HandleCommandNotKnown(castedMethodName);
                    break;
            }
            return errorString;
        }

        /// <summary>
        /// Call needs exactly one entry, and it must be crestronID.
        /// </summary>
        private string VerifyCallBasisSceneCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 1)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            return result;
        }

        /// <summary>
        /// Get needs exactly one entry, returnValue; a crestronID entry would raise the count to
        /// two and fail, in line with the id-less get text.
        /// </summary>
        private string VerifyGetBasisSceneCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 1)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'returnValue'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("returnValue"))
            {
                result = "Command: " + command + " is missing the required parameter: 'returnValue'.";
            }
            return result;
        }

        #endregion
    }
}
