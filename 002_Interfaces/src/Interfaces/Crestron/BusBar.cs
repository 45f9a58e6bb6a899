/*
 * Switches a bus bar's power and queries its power state. PowerOn, PowerOff and GetPower each
 * store the error-handling parameters and callback, read crestronID and build a power command
 * whose last word differs. On and off are sent through ExecuteSetCommand and get through
 * ExecuteGetCommand. VerifyCrestronCommand checks the parameter sets for these three names.
 */
namespace Interfaces.Crestron
{
    public class BusBar : CrestronInterface
    {
        #region - Constructors -

        /// <summary>
        /// _ClassName becomes "BusBar" after Init and leads every power command.
        /// </summary>
        public BusBar()
        {
            this.Init();
            this._ClassName = typeof(BusBar).Name;
        }

        #endregion

        #region - Set commands -

        public void PowerOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            // For crestronID "bb1" the text is BusBar, separator, bb1, separator, power,
            // separator, on.
            var commandText = this.GeneratePoweringCommand(this.GetStringFromParameter("crestronID"), "on");
            this.ExecuteSetCommand(commandText);
        }

        public void PowerOff(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            var commandText = this.GeneratePoweringCommand(this.GetStringFromParameter("crestronID"), "off");
            this.ExecuteSetCommand(commandText);
        }

        #endregion

        #region - Get commands -

        public void GetPower(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            // Uses the same builder with the word "get", so the query differs from PowerOn only in
            // its final segment and in being sent as a get command.
            var commandText = this.GeneratePoweringCommand(this.GetStringFromParameter("crestronID"), "get");
            this.ExecuteGetCommand(commandText);
        }



        #endregion

        #region - Generate commands -



        /// <summary>
        /// Four segments: class name, device id, the fixed word "power" and the action word.
        /// </summary>
        private string GeneratePoweringCommand(string crestronID, string command)
        {
            return this._ClassName + this._Seperator +
                crestronID + this._Seperator +
                "power" + this._Seperator +
                command;
        }

        #endregion

        #region - Verification commands -

        public string VerifyCrestronCommand(object methodName, object parameters)
        {
            string castedMethodName = (string)methodName;
            this._ParameterDictionary = this.ConvertParameters(parameters);
            string errorString = string.Empty;
            switch (castedMethodName)
            {
                case "PowerOn":
                case "PowerOff":
                    // On and off share the inherited default check, while GetPower has its own
                    // checker because it also needs returnValue.
                    errorString = this.VerifyDefaultCommand(castedMethodName);
                    break;

                case "GetPower":
                    errorString = this.VerifyGetPowerCommand(castedMethodName);
                    break;

                default:
                    errorString = this.HandleCommandNotKnown(castedMethodName);
                    break;
            }
            return errorString;
        }

        /// <summary>
        /// Requires exactly two entries, crestronID and returnValue; the count is tested before the
        /// names, so a third entry fails even when both names are present.
        /// </summary>
        private string VerifyGetPowerCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 2)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'returnValue'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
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
