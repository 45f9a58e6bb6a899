/*
 * Creates the media player factory lazily on first access and keeps it until Shutdown. Creation
 * reads the option list from the VLC settings service, the logging flags from the plugin settings
 * and the logger from the logging service. On Windows builds and in the Windows editor, the
 * working directory is switched to the configured VLC path before creation and restored
 * afterwards, so SetPathToVlc must be called before the first access there. The deinterlace flag
 * and type are stored here and exposed through read-only properties.
 */
using System;
using System.IO;
using VLCTexture.Declarations;

namespace VLCTexture.Plugin
{
    public class MediaPlayerFactoryService : IMediaPlayerFactoryService
    {
        private readonly IDeviceService _deviceService;

        private bool _deinterlace;
        /// <summary>
        /// Null until the first MediaPlayerFactory read, and null again after Shutdown.
        /// </summary>
        private IMediaPlayerFactory _factory;
        /// <summary>
        /// Working directory saved by PreInitVlcPlayer and restored by PostInitVlcPlayer.
        /// </summary>
        private string _currentDirectory;

        private readonly IVLCSettingsService _vlcSettingsService;
        private readonly IPluginSettingsService _pluginSettingsService;
        private readonly ILoggingService _loggingService;

        /// <summary>
        /// Empty means unset, and PreInitVlcPlayer throws on it.
        /// </summary>
        private string _pathToVLC = string.Empty;
        private string _deinterlaceType = "blend";

        public MediaPlayerFactoryService(IDeviceService deviceService, IVLCSettingsService vlcSettingsService, IPluginSettingsService pluginSettingsService, ILoggingService loggingService)
        {
            _deviceService = deviceService;
            _vlcSettingsService = vlcSettingsService;
            _pluginSettingsService = pluginSettingsService;
            _loggingService = loggingService;
        }

        public void SetPathToVlc(string pathToVlc)
        {
            _pathToVLC = pathToVlc;
        }

        public void SetVLCDeinterlace(bool deinterlace, string deinterlaceType = "blend")
        {
            _deinterlace = deinterlace;
            _deinterlaceType = deinterlaceType;
        }

        public IMediaPlayerFactory MediaPlayerFactory
        {
            // The first read builds the factory, and later reads return the same instance.
            get { return _factory ?? (_factory = CreateFactory()); }
        }

        public bool Deinterlace
        {
            get { return _deinterlace; }
        }

        public string DeinterlaceType
        {
            get { return _deinterlaceType; }
        }

        private IMediaPlayerFactory CreateFactory()
        {
            IMediaPlayerFactory factory = null;

            // Tracks whether the directory was switched, so the finally block restores it only in
            // that case.
            var isPlayerInit = false;            
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                PreInitVlcPlayer();
                isPlayerInit = true;
            }

            try
            {
                factory = new Implementations.MediaPlayerFactory(_vlcSettingsService.GetOptions(),_loggingService.Logger)
                {
                    EnableLogging = _pluginSettingsService.Settings.EnableLogging,
                    EnableVLCLogging = _pluginSettingsService.Settings.EnableVLCLogging                    
                };
            }
            finally
            {
                // Runs even if the factory constructor throws, so a failing construction does not
                // leave the working directory on the VLC folder.
                if (isPlayerInit)
                {
                    PostInitVlcPlayer();
                }
            }
            
            return factory;
        }

        private void PreInitVlcPlayer()
        {
            // Both the Unity platform check in CreateFactory and this device check must hold for
            // the directory switch to happen.
            if (_deviceService.CurrentDevice == Device.Windows || _deviceService.CurrentDevice == Device.MacOSX)
            {
                _currentDirectory = Directory.GetCurrentDirectory();
                
                if (_pathToVLC == string.Empty)
                {
                    throw new GCSetupErrorException("You have to call MediaPlayerFactoryService.SetPathToVlc before creating a player");
                }

                Directory.SetCurrentDirectory(_pathToVLC);
            }
        }

        private void PostInitVlcPlayer()
        {
            if (_deviceService.CurrentDevice == Device.Windows || _deviceService.CurrentDevice == Device.MacOSX)
            {
                Directory.SetCurrentDirectory(_currentDirectory);
            }
        }

        /// <summary>
        /// After Shutdown, the next MediaPlayerFactory read builds a fresh factory.
        /// </summary>
        public void Shutdown()
        {
            if (_factory != null)
            {
                _factory.Shutdown();
            }

            _factory = null;
        }
    }

    /// <summary>
    /// Thrown by PreInitVlcPlayer when no VLC path has been set.
    /// </summary>
    class GCSetupErrorException : Exception
    {
        public GCSetupErrorException(string text) : base(text)
        {
        }
    }
}
