using System.Collections.Generic;

namespace Interfaces.SpeechControl.SpeechSynthesis
{
    /// <summary>
    /// &lt;resource&gt;Synthesis&lt;/resource&gt;&lt;cmd&gt;Speak&lt;/cmd&gt; with &lt;value name="text"&gt; (or
    /// &lt;variable name="text"&gt;). The Windows speech synthesiser is a device this player cannot reach: the
    /// stand-in voice writes the text to the log.
    /// </summary>
    public class Synthesis : SpeechControlInterface
    {
        private ValueStruct _text;

        public override string VerifyCommand(string commandName, Dictionary<string, ValueStruct> parameters)
        {
            if (commandName != "Speak") return "SpeechControl Synthesis has no command " + commandName + ".";
            return parameters.TryGetValue("text", out _text) ? null : "SpeechControl Speak needs <value name=\"text\">.";
        }

        public void Speak(string[] errorParams)
        {
            string text = _text.isVariable ? VariableDatabase.getInstance.GetValue<string>((string)_text.value) : (string)_text.value;
            UnityEngine.Debug.Log("Speech synthesis (stand-in voice): " + text);
        }
    }
}
