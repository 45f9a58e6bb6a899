using System;

namespace Interfaces.SpeechControl.SpeechRecognition
{
    /// <summary>A speech recognition engine: raises SpeechRecognizedEvent for each phrase heard while started.</summary>
    public interface ISpeechRecognition
    {
        void Start();
        void Stop();
        event EventHandler<SpeechRecognizedEventArgs> SpeechRecognizedEvent;
        /// <summary>The last phrase heard, or null before the first.</summary>
        SpeechRecognizedEventArgs LastRecognized();
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        public string RecognizedText { get; private set; }

        public SpeechRecognizedEventArgs(string recognizedText)
        {
            RecognizedText = recognizedText;
        }
    }
}
