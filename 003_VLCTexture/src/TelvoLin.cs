using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using VLCTexture.Declarations.Events;
using VLCTexture.Declarations.Players;
using VLCTexture.Declarations.Structures;
using VLCTexture.Extensions;
using VLCTexture.Plugin;
using VLCTexture.Plugin.States;
using VLCTexture.TextureRenderer;
using VLCTexture.Implementations.Rendering;

namespace VLCTexture
{
    /// <summary>
    /// 
    /// Implements the VLC player.
    /// 
    /// </summary>
    public class TelvoLin : MonoBehaviour, ITelvoLin, ITextureListener
    {

        #region Fields

        private Declarations.Players.IVideoPlayer _player;
        private Declarations.Media.IMedia _media;
        private Texture2D _texture;

        private IMediaPlayerFactoryService _mediaPlayerFactoryService;
        private bool _mute;
        private bool _loop;
        private Int32 _volume;
        private bool _stopped;
        private bool _shutDown;
        private bool _directX9;
        private IUnityTextureRenderer _unityTextureRenderer;
        private IUnityTextureRendererService _unityTextureRendererService;
        private IPluginSettingsService _settingsService;
        private SyncQueue<IMovieState> _movieStateQueue;

        #endregion

        #region Events

        public event TextureCreatedEventHandler TextureCreated;

        public event MediaEndedEventHandler MediaEnded;

        public event BufferedEventHandler Buffered;

        public event OpeningEventHandler Opening;

        public event PlayingEventHandler Playing;

        public event StoppedEventHandler Stopped;

        public event PausedEventHandler Paused;

        public event ErrorEventHandler Error;

        public event ChangedMovieStateHandler MovieStateChanged;

        #endregion

        #region Properties


        public int FPS
        {
            get { return (_player == null) ? -1 : (int)_player.FPS; }
        }
        /// <summary>
        /// Mutes and unmutes the media player.
        /// </summary>
        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                if(_player != null) _player.Mute = _mute;
            }

        }

        /// <summary>
        /// Gets the duration of the movie, -1 if there is no player.
        /// </summary>
        public Int64 Duration
        {
            get { return  (_player == null) ? -1 : _player.Length; }
        }

        /// <summary>
        /// Gets the current time position in percent.
        /// </summary>
        public float Position
        {
            get { return _player.Position; }

            set { _player.Position = value; }
        }

        /// <summary>
        /// Gets and sets the playback rate.
        /// </summary>
        public float PlaybackRate
        {
            get { return _player.PlaybackRate; }

            set { _player.PlaybackRate = value; }
        }

        public VideoSize VideoSize
        {
            get { return _player != null ? _player.GetVideoSize(0) : VideoSize.Invalid; }
        }

        /// <summary>
        /// Gets and sets the volume level: 0(mute) to 100(loudest).
        /// </summary>
        public Int32 Volume
        {
            get { return _volume;}
            set
            {
                _volume = value;
                if (_volume < 0)
                    _volume = 0;
                if (_volume > 100)
                    _volume = 100;
                if (_player != null) _player.Volume = _volume;
            }
        }

        /// <summary>
        /// Gets the <see cref="Texture2D"/> for current media.
        /// </summary>
        /// <value>The texture.</value>
        public Texture2D Texture
        {
            get { return _texture; }
        }

        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public MovieStateType MovieState { get; private set; }

        public bool MovieStartedAndNotFinished
        {
            get
            {
                return  (MovieState == MovieStateType.MovieOpening)
                    || (MovieState == MovieStateType.MovieBuffering)
                     || (MovieState == MovieStateType.MoviePlaying)
                     || (MovieState == MovieStateType.MoviePaused);
            }
        }
        #endregion

        #region Unity Methods

        // awake is called on game object creation
        void Awake()
        {
            _volume = 100;
            _mute = false;
            _loop = false;
            _stopped = false;
            _shutDown = false;
            _movieStateQueue = new SyncQueue<IMovieState>();
            _settingsService = PluginSettingsServiceLocator.GetService();
            _unityTextureRendererService = new UnityTextureRendererService(gameObject, _settingsService);
            MovieState = MovieStateType.MovieInvalid;
            _mediaPlayerFactoryService = MediaPlayerFactoryServiceLocator.GetService();
            _directX9 = SystemInfo.graphicsDeviceVersion.Contains("Direct3D 9");
            CreateAndInitVlcPlayer();
        }

        // Update is called once per frame
        void Update()
        {
            if (_movieStateQueue.Count > 0)
            {
                // Raise event for new state
                var item = _movieStateQueue.Dequeue();
                SwitchMovieStateTo(item.State);

                if (item is MovieStateReadyToPlay) { }

                else if (item is MovieStateOpening)
                {
                    if (Opening != null)
                    {
                        Opening();
                    }
                }
                else if (item is MovieStateBuffering)
                {
                    var buffering = item as MovieStateBuffering;
                    if (Buffered != null)
                    {
                        Buffered(buffering.NewPosition);
                    }
                }
                else if (item is MovieStatePlaying)
                {
                    if (Playing != null)
                    {
                        Playing();
                    }
                }
                else if (item is MovieStatePaused)
                {
                    if (Paused != null)
                    {
                        Paused();
                    }
                }
                else if (item is MovieStateStopped)
                {
                    if (Stopped != null)
                    {
                        Stopped();
                    }
                }
                else if (item is MovieStateMediaEnded)
                {
                    if (MediaEnded != null)
                    {
                        MediaEnded();
                    }
                    Stop();

                    if (_loop)
                    {
                        Play();
                    }
                }
            }
            _unityTextureRenderer.Update();
        }

        public void ShutDown()
        {
            if (_shutDown)
                return;

            if (_player != null)
            {
                Stop();
                _unityTextureRenderer.Destroy();
                _player.Events.MediaEnded -= Event_OnMediaEnded;
                _player.Events.PlayerBuffering -= Event_OnPlayerBuffering;
                _player.Events.PlayerOpening -= Event_PlayerOpening;
                _player.Events.PlayerPlaying -= Event_PlayerPlaying;
                _player.Events.PlayerPaused -= Event_PlayerPaused;
                _player.Events.PlayerStopped -= Event_PlayerStopped;
                _player.Events.PlayerEncounteredError -= Event_PlayerEncounteredError;

                _player.Dispose();
                _player = null;
            }

            _shutDown = true;
        }

        void OnDestroy()
        {
            ShutDown();
        }

        #endregion

        #region Public API

        /// <summary>
        /// Sets the URL or local path for movie to be played.
        /// Path examples:
        /// - c:\\myvideos\\myvid.mp4 as local file path.
        /// </summary>
        public void SetUrl(String movieUrl)
        {
            if (_player.IsPlaying) return;
            
            try
            {
                if (_media != null)
                    _media.Dispose();

#if UNITY_ANDROID
                 AndroidTools.CopyMediaIfNeeded(ref movieUrl);   
#endif

                _media = movieUrl.IsLocalUrl() ?
                    _mediaPlayerFactoryService.MediaPlayerFactory.CreateMedia<Declarations.Media.IMediaFromFile>(movieUrl) :
                    _mediaPlayerFactoryService.MediaPlayerFactory.CreateMedia<Declarations.Media.IMedia>(movieUrl);
                var customOptions = new List<string>();
                customOptions.Add(":file-caching=250");
                customOptions.Add(":network-caching=250");
                customOptions.Add(":codec=iomx,all");
                _media.AddOptions(customOptions);

            }
            catch (Implementations.Exceptions.LibVlcException e)
            {
                OnVlcErrorOccurred(e.Message);
                return;
            }

            _player.Open(_media);
            _movieStateQueue.Enqueue(new MovieStateReadyToPlay());
        }

        private void OnMovieStateChanged(MovieStateType newState, MovieStateType oldState)
        {

        }

        private void OnVlcErrorOccurred(String message)
        {
            if (Error != null)
            {
                Error(message);
            }
        }

        private void Event_PlayerOpening(object sender, EventArgs e)
        {
            _movieStateQueue.Enqueue(new MovieStateOpening());
        }

        void Event_OnPlayerBuffering(object sender, MediaPlayerBufferingChanged eventArguments)
        {
            _movieStateQueue.Enqueue(new MovieStateBuffering(eventArguments.NewPosition));
        }

        void Event_PlayerPlaying(object sender, EventArgs e)
        {
            _movieStateQueue.Enqueue(new MovieStatePlaying());
        }

        void Event_PlayerPaused(object sender, EventArgs e)
        {
            _movieStateQueue.Enqueue(new MovieStatePaused());
        }

        void Event_PlayerStopped(object sender, EventArgs e)
        {
            _movieStateQueue.Enqueue(new MovieStateStopped());
        }

        void Event_OnMediaEnded(object sender, EventArgs eventArgs)
        {
            _movieStateQueue.Enqueue(new MovieStateMediaEnded());
        }

        private void SwitchMovieStateTo(MovieStateType movieState)
        {
            if(MovieState != movieState)
                OnMovieStateChangedInternal(movieState, MovieState);

            MovieState = movieState;
        }

        private void OnMovieStateChangedInternal(MovieStateType newState, MovieStateType oldState)
        {
            OnMovieStateChanged(newState, oldState);

            if (MovieStateChanged != null)
            {
                MovieStateChanged(newState, oldState);
            }
        }

        void Event_PlayerEncounteredError(object sender, EventArgs e)
        {
            var error = LibVlcMethods.libvlc_errmsg();
            if (error != IntPtr.Zero)
            {
                OnVlcErrorOccurred(Marshal.PtrToStringAnsi(error));
                return;
            }

            if (_media != null)
            {
                if (_media.State == Declarations.Enums.MediaState.Error)
                {
                    OnVlcErrorOccurred("Could not load " + _media.Input);
                }
                return;
            }

            OnVlcErrorOccurred("Error occurred!!! TODO: Identify this error.");
        }

        /// <summary>
        /// Starts playing the movie from start or pause.
        /// </summary>
        public void Play()
        {
            try
            {
                if (_player.IsPlaying == false)
                {
                    _stopped = false;
                    _player.Play();
                }
            }
            catch (Implementations.Exceptions.LibVlcException e)
            {
                OnVlcErrorOccurred(e.Message);
            }
        }

        /// <summary>
        /// Stops playing the movie.
        /// </summary>
        public void Stop()
        {
            if (_stopped) return;
            _stopped = true;

            if (_player == null) return;

            _movieStateQueue.Clear();
            _player.Stop();
            _unityTextureRenderer.Stop();
        }

        /// <summary>
        /// Pause the movie or continue playing.
        /// </summary>
        public void Pause()
        {
            _player.Pause();
        }
        #endregion

        #region Teletext
        /// <summary>
        /// Get or sets the current teletext page requested.
        /// </summary>
        public Int32 Teletext
        {
            get { return _player.Teletext; }
            set { _player.Teletext = value; }
        }

        /// <summary>
        /// Toggle an enable the teletext transparent mode, according to vlc
        /// video must be paused beforehand.
        /// </summary>
        public void ToggleTeletext()
        {
            _player.ToggleTeletext();
        }
        #endregion

        #region Helpers
        private void CreateAndInitVlcPlayer()
        {
            try
            {
                _player = _mediaPlayerFactoryService.MediaPlayerFactory.CreatePlayer<Declarations.Players.IVideoPlayer>();
                if (_mediaPlayerFactoryService.Deinterlace)
                {
                    _player.EnableDeinterlaceFilter(_mediaPlayerFactoryService.DeinterlaceType); // <blend,bob,... mode
                } else{
                  _player.DisableDeinterlaceFilter();  
                }

                _player.Events.MediaEnded += Event_OnMediaEnded;
                _player.Events.PlayerBuffering += Event_OnPlayerBuffering;
                _player.Events.PlayerOpening += Event_PlayerOpening;
                _player.Events.PlayerPlaying += Event_PlayerPlaying;
                _player.Events.PlayerPaused += Event_PlayerPaused;
                _player.Events.PlayerStopped += Event_PlayerStopped;
                _player.Events.PlayerEncounteredError += Event_PlayerEncounteredError;
            }
            catch (GCSetupErrorException e)
            {
                Debug.LogError(e.Message);
                return;
            }

            _player.Volume = Volume;
            _player.Mute = Mute;

            _player.CustomRendererEx.SetFormatSetupCallback(OnSetup);
            _player.CustomRendererEx.SetExceptionHandler(OnErrorCallback);
            _player.CustomRendererEx.SetCallback(OnVideoFrame);

            _unityTextureRenderer = _unityTextureRendererService.CreateTextureRenderer(_settingsService.Settings.TextureRenderer, this);
        }

        /// Callback when texture needs setup (width/height changed).
        private BitmapFormat OnSetup(BitmapFormat format)
        {
            _unityTextureRenderer.CreateRenderTexture(format, _player.CustomRendererEx as MemoryRendererEx);
            return new BitmapFormat(format.Width, format.Height, Declarations.Enums.ChromaType.I420);
        }

        private void OnVideoFrame(PlanarFrame frame)
        {
            _unityTextureRenderer.Display(frame.Planes[0], frame.Lenghts[0]);   // only first plane supported
        }

        private void OnNewFrameCallback(IntPtr frameData, Int32 dataSize)
        {
            _unityTextureRenderer.Display(frameData, dataSize);
        }

        public void OnTextureCreated(Texture2D texture2D)
        {
            _texture = texture2D;
            if(TextureCreated != null)
            {
                TextureCreated(texture2D);
            }
        }

        private void OnErrorCallback(Exception error)
        {
            Debug.LogError(error.Message);
        }

        public void SetAndroidSurface(AndroidJavaObject surface,
            Int32 w, Int32 h)
        {

        }
        #endregion
    }
}
