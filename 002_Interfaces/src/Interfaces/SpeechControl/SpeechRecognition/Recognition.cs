using System.Collections.Generic;

namespace Interfaces.SpeechControl.SpeechRecognition
{
    /// <summary>
    /// &lt;resource&gt;Recognition&lt;/resource&gt; with &lt;cmd&gt;Start&lt;/cmd&gt; or Stop: starts or stops the
    /// recogniser that config speech_recognition_api names (SpeechRecognitionController).
    /// </summary>
    public class Recognition : SpeechControlInterface
    {
        public override string VerifyCommand(string commandName, Dictionary<string, ValueStruct> parameters)
        {
            return commandName == "Start" || commandName == "Stop" ? null : "SpeechControl Recognition has no command " + commandName + ".";
        }

        public void Start(string[] errorParams)
        {
            SpeechRecognitionController.Instance.Start();
        }

        public void Stop(string[] errorParams)
        {
            SpeechRecognitionController.Instance.Stop();
        }
    }
}
