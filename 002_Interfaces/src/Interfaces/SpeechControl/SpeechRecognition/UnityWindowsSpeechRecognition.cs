using System;

namespace Interfaces.SpeechControl.SpeechRecognition
{
    /// <summary>
    /// Shared part of the two engines named after Unity's Windows speech recognisers (config
    /// speech_recognition_api UNITY_WINDOWS_KEYWORD or UNITY_WINDOWS_GRAMMAR). No Windows speech
    /// engine is reachable from this player, so Start only logs a warning and the engine hears
    /// nothing by itself; OnPhraseRecognized hands a phrase in from elsewhere and raises the event
    /// while the engine is started.
    /// </summary>
    public abstract class UnityWindowsSpeechRecognition : ISpeechRecognition
    {
        private SpeechRecognizedEventArgs _lastRecognized;

        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognizedEvent;

        public bool IsRunning { get; private set; }

        protected abstract string EngineName { get; }

        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            UnityEngine.Debug.LogWarning(EngineName + ": no Windows speech recognition on this platform; phrases arrive only through OnPhraseRecognized");
        }

        public void Stop()
        {
            IsRunning = false;
        }

        /// <summary>Takes a recognised phrase; ignored while stopped or when empty.</summary>
        public void OnPhraseRecognized(string text)
        {
            if (!IsRunning || string.IsNullOrEmpty(text)) return;
            _lastRecognized = new SpeechRecognizedEventArgs(text);
            EventHandler<SpeechRecognizedEventArgs> handler = SpeechRecognizedEvent;
            if (handler != null) handler(this, _lastRecognized);
        }

        public SpeechRecognizedEventArgs LastRecognized()
        {
            return _lastRecognized;
        }
    }

    /// <summary>Keyword spotting engine (Unity's KeywordRecognizer on Windows).</summary>
    public class SpeechRecognitionUnityWindowsKeyword : UnityWindowsSpeechRecognition
    {
        protected override string EngineName { get { return "SpeechRecognitionUnityWindowsKeyword"; } }
    }

    /// <summary>Grammar based engine (Unity's GrammarRecognizer on Windows).</summary>
    public class SpeechRecognitionUnityWindowsGrammar : UnityWindowsSpeechRecognition
    {
        protected override string EngineName { get { return "SpeechRecognitionUnityWindowsGrammar"; } }
    }
}
