using System;
using System.Collections.Generic;
using VLCTexture.Declarations.Enums;
using VLCTexture.Declarations.Events;
using VLCTexture.Declarations.Media;
using VLCTexture.Declarations.Players;
using VLCTexture.Declarations.Structures;

namespace VLCTexture.Declarations
{
    /// <summary>Volume (0..1) or mute state changed on an audio output.</summary>
    public delegate void VolumeChangedEventHandler(float volume, bool mute);

    /// <summary>New audio samples: buffer, sample count and presentation time stamp.</summary>
    public delegate void NewSoundEventHandler(IntPtr samples, uint count, long pts);

    /// <summary>Owns one libvlc instance and makes media and players on it.</summary>
    public interface IMediaPlayerFactory : IDisposable
    {
        /// <summary>IMediaFromFile takes a local path, IMedia any MRL.</summary>
        T CreateMedia<T>(string input, params string[] options) where T : IMedia;

        /// <summary>IVideoPlayer (or IPlayer) gives a player drawing into memory buffers.</summary>
        T CreatePlayer<T>() where T : IPlayer;

        string Version { get; }

        void Shutdown();
    }

    /// <summary>
    /// Receives the decoded picture of a video player in memory: the setup callback picks the
    /// format, the frame callback gets each displayed picture.
    /// </summary>
    public interface IMemoryRendererEx
    {
        void SetFormatSetupCallback(Func<BitmapFormat, BitmapFormat> setupCallback);
        void SetExceptionHandler(Action<Exception> handler);
        void SetCallback(Action<PlanarFrame> callback);
    }
}

namespace VLCTexture.Declarations.Internal
{
    public interface ILogger
    {
        void Debug(string debug);
        void Warning(string warn);
        void Error(string error);
    }
}

namespace VLCTexture.Declarations.Enums
{
    /// <summary>libvlc_state_t, same values.</summary>
    public enum MediaState
    {
        NothingSpecial = 0,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error
    }

    /// <summary>Picture formats a memory renderer can ask VLC for (the VLC four-character codes).</summary>
    public enum ChromaType
    {
        I420
    }
}

namespace VLCTexture.Declarations.Events
{
    /// <summary>Buffering progress; NewPosition is the cache fill in percent (0..100).</summary>
    public class MediaPlayerBufferingChanged : EventArgs
    {
        public MediaPlayerBufferingChanged(float newPosition)
        {
            NewPosition = newPosition;
        }

        public float NewPosition { get; private set; }
    }

    /// <summary>Player events. They are raised on a VLC thread, never on the main thread.</summary>
    public interface IMediaPlayerEvents
    {
        event EventHandler MediaEnded;
        event EventHandler PlayerOpening;
        event EventHandler PlayerPlaying;
        event EventHandler PlayerPaused;
        event EventHandler PlayerStopped;
        event EventHandler PlayerEncounteredError;
        event EventHandler<MediaPlayerBufferingChanged> PlayerBuffering;
    }
}

namespace VLCTexture.Declarations.Media
{
    public interface IMedia : IDisposable
    {
        /// <summary>The path or MRL the media was made from.</summary>
        string Input { get; }
        MediaState State { get; }
        void AddOptions(IEnumerable<string> options);
    }

    /// <summary>Media made from a local file path.</summary>
    public interface IMediaFromFile : IMedia
    {
    }
}

namespace VLCTexture.Declarations.Players
{
    public interface IPlayer : IDisposable
    {
        void Open(IMedia media);
        void Play();
        /// <summary>Toggles between pause and play.</summary>
        void Pause();
        void Stop();
        bool IsPlaying { get; }
        /// <summary>Length of the media in milliseconds, -1 when unknown.</summary>
        long Length { get; }
        /// <summary>Play position from 0 to 1.</summary>
        float Position { get; set; }
        float PlaybackRate { get; set; }
        /// <summary>0 to 100.</summary>
        int Volume { get; set; }
        bool Mute { get; set; }
        IMediaPlayerEvents Events { get; }
    }

    public interface IVideoPlayer : IPlayer
    {
        float FPS { get; }
        int Teletext { get; set; }
        void ToggleTeletext();
        VideoSize GetVideoSize(uint videoNumber);
        void EnableDeinterlaceFilter(string mode);
        void DisableDeinterlaceFilter();
        IMemoryRendererEx CustomRendererEx { get; }
    }
}
