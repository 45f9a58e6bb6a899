/*
 * Lazily creates one shared controller that reads "speech_recognition_api" from the configuration,
 * builds the matching recognizer backend and relays its recognition events. Each recognized phrase
 * is re-raised to this class's own subscribers with the backend as sender. It is then published on
 * the event aggregator twice: once as the recognized text and once as the generic
 * "KEYWORD_RECOGNIZED_ANY" message. Start, Stop and LastRecognized pass through to the backend,
 * and do nothing or return null when no backend was chosen.
 */
using UnityEngine;

namespace Interfaces.SpeechControl.SpeechRecognition {
    public class SpeechRecognitionController : ISpeechRecognition {
        public enum RECOGNITION_API {
            NONE = 0,
            UNITY_WINDOWS_KEYWORD = 1,
            UNITY_WINDOWS_GRAMMAR = 2,
        };

        private static SpeechRecognitionController _instance;

        public static SpeechRecognitionController Instance {
            get {
                if( _instance == null ) {
                    _instance = CreateInstance();
                }
                return _instance;
            }
            private set {
                _instance = value;
            }
        }

        private static SpeechRecognitionController CreateInstance() {
            return new SpeechRecognitionController();
        }

        private SpeechRecognitionController() {
            Initialize();
        }

        private ISpeechRecognition _speechRecognizer = null;

        public event System.EventHandler<SpeechRecognizedEventArgs> SpeechRecognizedEvent;

        private void Initialize() {
            string speech_recognizer_string = ConfigManager.Instance.GetString( "speech_recognition_api" );
            // Enum.Parse accepts a member name such as "UNITY_WINDOWS_GRAMMAR" or a numeric string
            // such as "2", and throws on any other text. A numeric string like "7" parses to an
            // undefined value and reaches the default branch.
            RECOGNITION_API recognition_api = ( RECOGNITION_API )System.Enum.Parse( typeof( RECOGNITION_API ), speech_recognizer_string );

            switch( recognition_api ) {
            case RECOGNITION_API.UNITY_WINDOWS_KEYWORD:
                _speechRecognizer = new SpeechRecognitionUnityWindowsKeyword();
                // Without this subscription, the backend's results would never reach this
                // controller's subscribers or the aggregator.
                _speechRecognizer.SpeechRecognizedEvent += new System.EventHandler<SpeechRecognizedEventArgs>( OnSpeechRecognized );
                break;
            case RECOGNITION_API.UNITY_WINDOWS_GRAMMAR:
                _speechRecognizer = new SpeechRecognitionUnityWindowsGrammar();
                _speechRecognizer.SpeechRecognizedEvent += new System.EventHandler<SpeechRecognizedEventArgs>( OnSpeechRecognized );
                break;
            // Both this case and the default case leave _speechRecognizer null, which is why the
            // public methods check for null.
            case RECOGNITION_API.NONE:
            default:
                NoAPISelectedError();
                break;
            }
        }

        private void NoAPISelectedError() {
            UnityEngine.Debug.LogError( "No speech recognition api selected. Please define 'speech_recognition_api' in config.xml" );
        }

        public void Start() {
            if( _speechRecognizer != null ) {
                _speechRecognizer.Start();
            }
        }

        public void Stop() {
            if( _speechRecognizer != null ) {
                _speechRecognizer.Stop();
            }
        }

        /// <summary>
        /// Local subscribers are notified before either aggregator message is published.
        /// </summary>
        private void OnSpeechRecognized( object sender, SpeechRecognizedEventArgs args ) {
            if( SpeechRecognizedEvent != null ) {
                SpeechRecognizedEvent( sender, args );
            }

            //General Keyword Sentence Sent
            EventAggregator.Instance.Publish(new CommunicationEventMessage(args.RecognizedText));
            //General 'Keyword Recognized' Sent
            EventAggregator.Instance.Publish(new CommunicationEventMessage("KEYWORD_RECOGNIZED_ANY"));
        }

        public SpeechRecognizedEventArgs LastRecognized() {
            if( _speechRecognizer != null ) {
                return _speechRecognizer.LastRecognized();
            }

            return null;
        }
    }
}
