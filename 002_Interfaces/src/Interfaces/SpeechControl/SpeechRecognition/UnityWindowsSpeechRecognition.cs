using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;

namespace Interfaces.SpeechControl.SpeechRecognition
{
    /// <summary>
    /// Shared part of the two engines named after Unity's Windows speech recognisers (config
    /// speech_recognition_api UNITY_WINDOWS_KEYWORD or UNITY_WINDOWS_GRAMMAR). No Windows speech
    /// engine is reachable from this player: the stand-in hears the lines fed to the program's standard
    /// input, one phrase a line, and raises the event for each on the main thread while started.
    /// </summary>
    public abstract class UnityWindowsSpeechRecognition : ISpeechRecognition
    {
        private static readonly ConcurrentQueue<string> s_heard = new ConcurrentQueue<string>();
        private static Thread s_microphone;
        private SpeechRecognizedEventArgs _lastRecognized;

        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognizedEvent;

        public bool IsRunning { get; private set; }

        protected abstract string EngineName { get; }

        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            // What was heard while stopped is dropped.
            while (s_heard.TryDequeue(out _)) { }
            UnityEngine.Debug.Log(EngineName + " (stand-in): listening to standard input, one phrase a line");
            if (s_microphone == null)
            {
                s_microphone = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) s_heard.Enqueue(line.Trim()); });
                s_microphone.IsBackground = true;
                s_microphone.Start();
            }
            Coroutiner.Instance.StartNonMonoCoroutine(Listen());
        }

        private IEnumerator Listen()
        {
            string phrase;
            while (IsRunning)
            {
                while (IsRunning && s_heard.TryDequeue(out phrase)) OnPhraseRecognized(phrase);
                yield return null;
            }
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
