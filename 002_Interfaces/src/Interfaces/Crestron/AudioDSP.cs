/*
 * Formats text commands for an audio DSP (crosspoint routing, volume, mute and microphone
 * selection) and passes them to the inherited execute methods. Each command method first stores
 * the error-handling parameters and converts the callback into the shared _CallbackMethod field.
 * It then reads crestronID, inputID and, where needed, outputID or volume through the base
 * helpers, builds the string with a private Generate method, and sends it with ExecuteSetCommand
 * for actions or ExecuteGetCommand for queries. VerifyCrestronCommand works on its own: it loads
 * _ParameterDictionary from the given parameters and routes the method name to a checker, which
 * returns an empty string when the parameter set is acceptable.
 */
namespace Interfaces.Crestron
{
    public class AudioDSP : CrestronInterface
    {
        #region - Constructors -

        /// <summary>
        /// Init runs first and _ClassName is assigned after it, so "AudioDSP" is the first segment
        /// of every command the Generate methods below build, whatever Init leaves in that field.
        /// </summary>
        public AudioDSP()
        {
            this.Init();
            this._ClassName = typeof(AudioDSP).Name;
        }

        #endregion

        #region - Set commands -

        /// <summary>
        /// Routes an input to an output: the three ids are read, formatted into a "set" crosspoint
        /// command and sent as a set command.
        /// </summary>
        public void SetCrosspoint(object callback, object errorHandlingParameters)
        {
            // These two steps come before any parameter is read; _CallbackMethod is an instance
            // field, so each call replaces the callback kept from the previous one.
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string outputID = this.GetStringFromParameter("outputID");
            // With crestronID "dsp1", inputID "3" and outputID "5" the text is AudioDSP,
            // separator, dsp1, separator, crosspoint, separator, set, then "?", the input tag with
            // 3, "&" and the output tag with 5.
            string commandText = this.GenerateCrosspointCommand("set", crestronID, inputID, outputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Mirror of SetCrosspoint; only the verb passed to GenerateCrosspointCommand differs
        /// ("unset" instead of "set"), so both produce the same string shape.
        /// </summary>
        public void UnsetCrosspoint(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string outputID = this.GetStringFromParameter("outputID");
            string commandText = this.GenerateCrosspointCommand("unset", crestronID, inputID, outputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Asks whether the crosspoint is on; unlike the set and unset forms it uses the state
        /// command shape and goes through ExecuteGetCommand rather than ExecuteSetCommand.
        /// </summary>
        public void IsCrosspointOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string outputID = this.GetStringFromParameter("outputID");
            string commandText = this.GenerateCrosspointStateCommand("on", crestronID, inputID, outputID);
            this.ExecuteGetCommand(commandText);
        }

        /// <summary>
        /// Same query as IsCrosspointOn with the state word "off", producing crosspoint, separator,
        /// off, separator, the get tag, then the input and output tags.
        /// </summary>
        public void IsCrosspointOff(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string outputID = this.GetStringFromParameter("outputID");
            string commandText = this.GenerateCrosspointStateCommand("off", crestronID, inputID, outputID);
            this.ExecuteGetCommand(commandText);
        }

        /// <summary>
        /// Volume is read as an integer and a command is only built and sent when it lies within
        /// the accepted range.
        /// </summary>
        public void SetVolume(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            int volume = this.GetIntegerFromParameter("volume");
            // Both ends are inclusive: 1 and 41 pass, while 0 or 42 fall through to the error
            // branch and nothing is sent.
            if (volume >= 1 && volume <= 41)
            {
                string commandText = this.GenerateSetVolumeCommand(crestronID, inputID, volume);
                this.ExecuteSetCommand(commandText);
            }
            else
            {
                // The error message takes its scene and command names from inherited fields, not
                // from this call's parameters, and is published on the shared EventAggregator
                // instance.
                OnErrorTriggerMessage OnErrorTriggerMsg = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
                EventAggregator.Instance.Publish(OnErrorTriggerMsg);
                // The stored callback is invoked directly here because no execute method runs on
                // this path; it was assigned at the top of the method, which is why that
                // assignment must come before the range check.
                this._CallbackMethod();
            }
        }

        /// <summary>
        /// Queries the volume of one input; no volume value is read, and the command ends with the
        /// get tag and the input tag.
        /// </summary>
        public void GetVolume(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateGetVolumeCommand(crestronID, inputID);
            this.ExecuteGetCommand(commandText);
        }

        /// <summary>
        /// Mutes one input; the verb "on" follows "mute" and a separator, and then comes "?" and
        /// the input tag.
        /// </summary>
        public void MuteOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateMuteCommand("on", crestronID, inputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Same as MuteOn with the verb "off"; both are sent as set commands.
        /// </summary>
        public void MuteOff(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateMuteCommand("off", crestronID, inputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Queries the mute state for the word "on" through GenerateIsMuteCommand, which, unlike
        /// GenerateMuteCommand, puts a separator and the get tag before the input tag instead of
        /// "?".
        /// </summary>
        public void IsMuteOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateIsMuteCommand("on", crestronID, inputID);
            this.ExecuteGetCommand(commandText);
        }

        /// <summary>
        /// Sends a loudness command with "clipOn" as its action segment, followed by the set tag
        /// and the input tag.
        /// </summary>
        private void SetClipOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateSetMicrophoneCommand("clipOn", crestronID, inputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Counterpart of SetClipOn with "handOn" as the action segment; the two differ only in
        /// that word.
        /// </summary>
        private void SetHandOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateSetMicrophoneCommand("handOn", crestronID, inputID);
            this.ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Queries the "clipOn" state: same inputs as SetClipOn, but built with
        /// GenerateIsMicrophoneCommand and sent through ExecuteGetCommand.
        /// </summary>
        private void IsClipOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateIsMicrophoneCommand("clipOn", crestronID, inputID);
            this.ExecuteGetCommand(commandText);
        }

        /// <summary>
        /// Queries the "handOn" state in the same way as IsClipOn.
        /// </summary>
        private void IsHandOn(object callback, object errorHandlingParameters)
        {
            this.SetErrorHandlingParameters(errorHandlingParameters);
            this._CallbackMethod = this.ConvertCallback(callback);

            string crestronID = this.GetStringFromParameter("crestronID");
            string inputID = this.GetStringFromParameter("inputID");
            string commandText = this.GenerateIsMicrophoneCommand("handOn", crestronID, inputID);
            this.ExecuteGetCommand(commandText);
        }

        #endregion

        #region - Generate commands -

        /// <summary>
        /// Builds set and unset crosspoint commands. After the path of class name, device id and
        /// "crosspoint", the verb is followed directly by "?", and the input and output tags are
        /// joined by "&amp;", so the ids appear as query-style arguments.
        /// </summary>
        private string GenerateCrosspointCommand(string command, string identifier, string inputID, string outputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "crosspoint" + this._Seperator +
                command +
                "?" + this._InputIDTag + inputID +
                "&" + this._OutputIDTag + outputID;
        }

        /// <summary>
        /// Unlike GenerateCrosspointCommand, the state word is followed by a separator and _GetTag,
        /// with no "?" literal; for state "on", input "2" and output "4" the tail reads on,
        /// separator, get tag, input tag 2, "&amp;", output tag 4.
        /// </summary>
        private string GenerateCrosspointStateCommand(string state, string identifier, string inputID, string outputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "crosspoint" + this._Seperator +
                state + this._Seperator +
                this._GetTag +
                this._InputIDTag + inputID +
                "&" + this._OutputIDTag + outputID;
        }

        /// <summary>
        /// For volume 20 the text ends with the set tag, the input tag and input id, "&amp;", then
        /// the value tag and "20"; SetVolume's range check is the only bound applied before this
        /// point.
        /// </summary>
        private string GenerateSetVolumeCommand(string identifier, string inputID, int volume)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                "volume" + this._Seperator +
                this._SetTag +
                this._InputIDTag + inputID +
                "&" + this._ValueTag + volume.ToString();
        }

        /// <summary>
        /// Set-style mute command: "mute", a separator, then the verb and "?" before the input tag;
        /// it takes no output id.
        /// </summary>
        private string GenerateMuteCommand(string command, string identifier, string inputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                "mute" + this._Seperator +
                command +
                "?" + this._InputIDTag + inputID;
        }

        /// <summary>
        /// The action word (clipOn or handOn) takes the place that "volume" or "mute" holds in the
        /// other loudness commands, followed by a separator, the set tag and the input tag.
        /// </summary>
        private string GenerateSetMicrophoneCommand(string command, string identifier, string inputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                command + this._Seperator +
                this._SetTag +
                this._InputIDTag + inputID;
        }

        /// <summary>
        /// Same path as GenerateSetVolumeCommand, but with the get tag and no value argument.
        /// </summary>
        private string GenerateGetVolumeCommand(string identifier, string inputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                "volume" + this._Seperator +
                this._GetTag +
                this._InputIDTag + inputID;
        }

        /// <summary>
        /// Query-style counterpart of GenerateMuteCommand: a separator and the get tag replace "?",
        /// so IsMuteOn's text differs from MuteOn's in more than the verb.
        /// </summary>
        private string GenerateIsMuteCommand(string command, string identifier, string inputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                "mute" + this._Seperator +
                command + this._Seperator +
                this._GetTag +
                this._InputIDTag + inputID;
        }

        /// <summary>
        /// Query-style counterpart of GenerateSetMicrophoneCommand; only the set tag is swapped for
        /// the get tag.
        /// </summary>
        private string GenerateIsMicrophoneCommand(string command, string identifier, string inputID)
        {
            return this._ClassName + this._Seperator +
                identifier + this._Seperator +
                "loudness" + this._Seperator +
                command + this._Seperator +
                this._GetTag +
                this._InputIDTag + inputID;
        }

        #endregion

        #region - Verification commands -

        /// <summary>
        /// Checks a parameter set before a command method is run. It loads _ParameterDictionary,
        /// then chooses a checker by method name; names that share a parameter list share a
        /// checker, and anything unmatched goes to the inherited HandleCommandNotKnown.
        /// </summary>
        public string VerifyCrestronCommand(object methodName, object parameters)
        {
            // A non-string argument throws InvalidCastException here; a null reference casts to
            // null, and the switch then takes the default branch.
            string castedMethodName = (string)methodName;
            // Stored in the instance field because every checker below reads this dictionary
            // instead of taking it as an argument, so the assignment must happen before the
            // switch.
            this._ParameterDictionary = this.ConvertParameters(parameters);
            string errorString = string.Empty;
            switch (castedMethodName)
            {
                case "SetCrosspoint":
                case "UnsetCrosspoint":
                    errorString = this.VerifyCrosspointCommand(castedMethodName);
                    break;

                case "IsCrosspointOn":
                case "IsCrosspointOff":
                    errorString = this.VerifyIsCrosspointCommand(castedMethodName);
                    break;

                case "SetVolume":
                    errorString = this.VerifySetVolumeCommand(castedMethodName);
                    break;

                case "GetVolume":
                    errorString = this.VerifyGetVolumeCommand(castedMethodName);
                    break;

                case "MuteOn":
                case "MuteOff":
                    errorString = this.VerifyMuteCommand(castedMethodName);
                    break;

                case "IsMuteOn":
                case "IsMuteOff":
                    errorString = this.VerifyIsMuteCommand(castedMethodName);
                    break;

                case "SetClipOn":
                case "SetHandOn":
                    errorString = this.VerifyMicrophoneCommand(castedMethodName);
                    break;

                case "IsClipOn":
                case "IsHandOn":
                    errorString = this.VerifyIsMicrophoneCommand(castedMethodName);
                    break;

                default:
                    errorString = this.HandleCommandNotKnown(castedMethodName);
                    break;
            }
            return errorString;
        }

        /// <summary>
        /// Requires exactly the keys crestronID, inputID and outputID. The count is tested first,
        /// so any extra or missing entry produces the count message; only with exactly three
        /// entries are the names checked, in order, and the first absent one is reported. For
        /// example {crestronID, inputID, volume} passes the count and reports 'outputID'.
        /// </summary>
        private string VerifyCrosspointCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 3)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'outputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("outputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'outputID'.";
            }
            return result;
        }

        /// <summary>
        /// Query variant: requires a fourth key, returnValue, on top of the three crosspoint ids,
        /// although IsCrosspointOn and IsCrosspointOff themselves read only the ids.
        /// </summary>
        private string VerifyIsCrosspointCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 4)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'outputID', 'returnValue'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("outputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'outputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("returnValue"))
            {
                result = "Command: " + command + "is missing the required parameter: 'returnValue'.";
            }
            return result;
        }

        /// <summary>
        /// Checks only that a 'volume' key is present alongside the two ids; the 1 to 41 range is
        /// enforced later by SetVolume, not here.
        /// </summary>
        private string VerifySetVolumeCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 3)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'volume'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("volume"))
            {
                result = "Command: " + command + " is missing the required parameter: 'volume'.";
            }
            return result;
        }

        /// <summary>
        /// Requires crestronID, inputID and returnValue, three entries in all; GetVolume itself
        /// reads only the first two.
        /// </summary>
        private string VerifyGetVolumeCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 3)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'returnValue'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("returnValue"))
            {
                result = "Command: " + command + " is missing the required parameter: 'returnValue'.";
            }
            return result;
        }

        /// <summary>
        /// Exactly two entries, crestronID and inputID; adding a returnValue entry raises the count
        /// to three and fails.
        /// </summary>
        private string VerifyMuteCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 2)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            return result;
        }

        /// <summary>
        /// Same key set as VerifyGetVolumeCommand: both ids plus returnValue.
        /// </summary>
        private string VerifyIsMuteCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 3)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'returnValue'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("returnValue"))
            {
                result = "Command: " + command + " is missing the required paramter: 'returnValue'.";
            }
            return result;
        }

        /// <summary>
        /// Same rules as VerifyMuteCommand: exactly crestronID and inputID.
        /// </summary>
        private string VerifyMicrophoneCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 2)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            return result;
        }

        /// <summary>
        /// Requires three entries, then checks crestronID, inputID and returnValue in that order.
        /// </summary>
        private string VerifyIsMicrophoneCommand(string command)
        {
            string result = string.Empty;
            if (this._ParameterDictionary.Count != 3)
            {
                result = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("crestronID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'crestronID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("inputID"))
            {
                result = "Command: " + command + " is missing the required parameter: 'inputID'.";
            }
            else if (!this._ParameterDictionary.ContainsKey("returnValue"))
            {
                result = "Command: " + command + " is missing the required paramter: 'returnValue'.";
            }
            return result;
        }

        #endregion
    }
}
