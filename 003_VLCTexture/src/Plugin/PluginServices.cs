/*
 * Declares the enumerations and service interfaces the plugin layer shares: device detection, the
 * logger, the media player factory with its deinterlace settings, VLC option lists and plugin
 * settings.
 */
using VLCTexture.Declarations;
using VLCTexture.Declarations.Internal;

namespace VLCTexture.Plugin
{
    /// <summary>The platform the player runs on, as DeviceService detects it.</summary>
    public enum Device
    {
        /// <summary>
        /// Unknown is 0, so an uninitialized Device reads as Unknown.
        /// </summary>
        Unknown,
        Windows,
        MacOSX,
        Android,
        IOS
    }

    /// <summary>Picture transform applied by VLC's transform filter (--transform-type).</summary>
    public enum VideoTransform
    {
        /// <summary>
        /// None is 0, so an uninitialized value applies no transform.
        /// </summary>
        None,
        VerticalFlip,
        HorizontalFlip,
        Rotate90,
        Rotate180,
        Rotate270
    }

    public interface IDeviceService
    {
        Device CurrentDevice { get; }
    }

    public interface ILoggingService
    {
        ILogger Logger { get; }
    }

    public interface IMediaPlayerFactoryService
    {
        IMediaPlayerFactory MediaPlayerFactory { get; }
        bool Deinterlace { get; }
        string DeinterlaceType { get; }
        void Shutdown();
    }

    public interface IVLCSettingsService
    {
        /// <summary>
        /// Returns a string array, the shape MediaPlayerFactory's constructor accepts.
        /// </summary>
        string[] GetOptions();
    }

    public interface IPluginSettingsService
    {
        PluginSettings Settings { get; set; }
    }

    public interface IMoviePluginService
    {
    }
}
