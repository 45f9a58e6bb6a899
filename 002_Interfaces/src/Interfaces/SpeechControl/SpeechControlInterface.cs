using System.Collections.Generic;

namespace Interfaces.SpeechControl
{
    /// <summary>
    /// Base of the speech handler classes that CommandSpeechControl finds by name in
    /// Interfaces.SpeechControl.SpeechSynthesis or Interfaces.SpeechControl.SpeechRecognition. The
    /// command creates a handler with the parameterless constructor, calls VerifyCommand once while
    /// the scene is parsed, and later invokes the named public method with one argument: the
    /// string[] {command name, scene name, line} for error reports.
    /// </summary>
    public abstract class SpeechControlInterface
    {
        /// <summary>
        /// One &lt;value name=".."&gt; (isVariable false: value is the literal text) or
        /// &lt;variable name=".."&gt; (isVariable true: value is the variable's name).
        /// </summary>
        public struct ValueStruct
        {
            public object value;
            public bool isVariable;
        }

        /// <summary>
        /// Checks that the handler has the command and that the parameters fit it. Returns null or
        /// an empty string when they do, else the error message that aborts loading.
        /// </summary>
        public abstract string VerifyCommand(string commandName, Dictionary<string, ValueStruct> parameters);
    }
}
