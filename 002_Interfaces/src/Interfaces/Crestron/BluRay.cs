/*
 * Turns playback and menu-navigation requests for a Blu-ray player into text commands. Every
 * public command method follows one pattern: store the error-handling parameters, convert the
 * callback into _CallbackMethod, read crestronID, build the text with a private Generate method
 * and send it through ExecuteSetCommand; the class defines no query commands. The Generate shapes
 * differ only in the segments after the device id. VerifyCrestronCommand loads
 * _ParameterDictionary and hands every accepted name to the inherited VerifyDefaultCommand, so all
 * of them share one parameter rule.
 */
namespace Interfaces.Crestron
{
    public class BluRay : CrestronInterface
    {

        /// <summary>
        /// Init runs before _ClassName is set, so "BluRay" is the leading segment of every
        /// generated command.
        /// </summary>
        public BluRay()
        {
            Init();
            _ClassName = typeof(BluRay).Name;
        }
        
        #region - Playback commands -

        /// <summary>
        /// For crestronID "bd1" this sends BluRay, separator, bd1, separator, play.
        /// </summary>
        public void Play(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "play");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Default-shape command with the single action word "pause".
        /// </summary>
        public void Pause(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "pause");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Default-shape command with the action word "stop".
        /// </summary>
        public void Stop(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "stop");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Uses the spool shape, where the direction comes before "fast": the text ends backward,
        /// separator, fast.
        /// </summary>
        public void FastBackward(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateSpoolCommand(GetStringFromParameter("crestronID"), "backward");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Spool shape with "forward"; for id "bd1" the text is BluRay, separator, bd1, separator,
        /// forward, separator, fast.
        /// </summary>
        public void FastForward(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateSpoolCommand(GetStringFromParameter("crestronID"), "forward");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Track shape: "track" precedes the direction, so the text ends track, separator, up.
        /// </summary>
        public void TrackUp(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateTrackCommand(GetStringFromParameter("crestronID"), "up");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Track shape with the direction "down".
        /// </summary>
        public void TrackDown(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateTrackCommand(GetStringFromParameter("crestronID"), "down");
            ExecuteSetCommand(commandText);
        }

        #endregion

        #region - Operation commands -

        /// <summary>
        /// Cursor shape: "cursor" and then the direction word; this and the next three methods
        /// differ only in that word.
        /// </summary>
        public void CursorUp(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateCursorCommand(GetStringFromParameter("crestronID"), "up");
            ExecuteSetCommand(commandText);
        }

        public void CursorDown(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateCursorCommand(GetStringFromParameter("crestronID"), "down");
            ExecuteSetCommand(commandText);
        }

        public void CursorLeft(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateCursorCommand(GetStringFromParameter("crestronID"), "left");
            ExecuteSetCommand(commandText);
        }

        public void CursorRight(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateCursorCommand(GetStringFromParameter("crestronID"), "right");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Enter, Cancel, Audio, Return and the following menu and colour-key methods all use the
        /// default shape, differing only in the action word.
        /// </summary>
        public void Enter(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "enter");
            ExecuteSetCommand(commandText);
        }

        public void Cancel(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "cancel");
            ExecuteSetCommand(commandText);
        }

        public void Audio(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "audio");
            ExecuteSetCommand(commandText);
        }

        public void Return(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "return");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// The action word is hyphenated, "top-menu", so the text sent is spelled differently from
        /// the method name.
        /// </summary>
        public void TopMenu(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "top-menu");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Also hyphenated: the text carries "popup-menu" as its action word.
        /// </summary>
        public void PopupMenu(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "popup-menu");
            ExecuteSetCommand(commandText);
        }

        public void Red(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "red");
            ExecuteSetCommand(commandText);
        }

        public void Yellow(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "yellow");
            ExecuteSetCommand(commandText);
        }

        public void Green(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "green");
            ExecuteSetCommand(commandText);
        }

        public void Blue(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "blue");
            ExecuteSetCommand(commandText);
        }

        /// <summary>
        /// Default shape with "exit"; Option below follows the same pattern with "option".
        /// </summary>
        public void Exit(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "exit");
            ExecuteSetCommand(commandText);
        }

        public void Option(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            var commandText = GenerateDefaultCommand(GetStringFromParameter("crestronID"), "option");
            ExecuteSetCommand(commandText);
        }

        #endregion

        #region - Generate commands -

        /// <summary>
        /// Three segments: class name, device id and action word, joined by the separator with
        /// nothing after the action word.
        /// </summary>
        private string GenerateDefaultCommand(string crestronID,string command)
        {
            return _ClassName + _Seperator
                        + crestronID + _Seperator
                        + command;
        }

        /// <summary>
        /// Unlike the track and cursor shapes, the variable word comes first and the fixed word
        /// "fast" comes last.
        /// </summary>
        private string GenerateSpoolCommand(string crestronID,string direction)
        {
            return _ClassName + _Seperator
                        + crestronID + _Seperator
                        + direction + _Seperator
                        + "fast";
        }

        /// <summary>
        /// Fixed word "track" first, then the direction.
        /// </summary>
        private string GenerateTrackCommand(string crestronID,string direction)
        {
            return _ClassName + _Seperator
                        + crestronID + _Seperator
                        + "track" + _Seperator
                        + direction;
        }

        /// <summary>
        /// Fixed word "cursor" first, then the direction; same layout as GenerateTrackCommand.
        /// </summary>
        private string GenerateCursorCommand(string crestronID,string direction)
        {
            return _ClassName + _Seperator
                        + crestronID + _Seperator
                        + "cursor" + _Seperator
                        + direction;
        }

        /// <summary>
        /// Produces the same three-segment layout as GenerateDefaultCommand, with the given word
        /// placed after the device id.
        /// </summary>
        private string GeneratePoweringCommand(string crestronID,string command)
        {
            return _ClassName + _Seperator
                        + crestronID + _Seperator
                        + command;
        }
        
        #endregion

        #region - Verification commands -

        /// <summary>
        /// Every listed name, including StartUp and ShutDown, is checked by the inherited
        /// VerifyDefaultCommand; names outside the list go to HandleCommandNotKnown. The string
        /// cast throws for a non-string argument.
        /// </summary>
        public string VerifyCrestronCommand(object methodName,object parameters)
        {
            string castedMethodName = (string)methodName;
            // The dictionary is stored on the instance rather than passed on; the checker receives
            // only the method name.
            _ParameterDictionary = ConvertParameters(parameters);
            string errorString = string.Empty;
            switch (castedMethodName)
            {
                case "StartUp":
                case "ShutDown":
                case "Play":
                case "Pause":
                case "Stop":
                case "FastBackward":
                case "FastForward":
                case "TrackUp":
                case "TrackDown":
                case "CursorUp":
                case "CursorLeft":
                case "CursorRight":
                case "CursorDown":
                case "Enter":
                case "Cancel":
                case "Audio":
                case "Return":
                case "TopMenu":
                case "PopupMenu":
                case "Red":
                case "Yellow":
                case "Green":
                case "Blue":
                case "Exit":
                case "Option":
                    errorString = VerifyDefaultCommand(castedMethodName);
                    break;

                default:
                    errorString = HandleCommandNotKnown(castedMethodName);
                    break;
            }
            return errorString;
        }

        #endregion

    }

}
