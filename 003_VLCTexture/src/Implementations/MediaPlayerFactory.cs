/*
 * Wraps one libvlc instance and builds media and players on it. The constructor starts the
 * instance from the option list. Every later creation reads Instance, which throws once the
 * factory is shut down, so media and players are only made on a live instance. BasicMedia and
 * MediaFromFile differ only in which libvlc constructor their overridable Create calls, and both
 * release their native handle on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VLCTexture.Declarations;
using VLCTexture.Declarations.Internal;
using VLCTexture.Declarations.Media;
using VLCTexture.Declarations.Players;
using VLCTexture.Extensions;
using VLCTexture.Implementations.Exceptions;
using VLCTexture.Implementations.Media;
using VLCTexture.Implementations.Players;

namespace VLCTexture.Implementations
{
    /// <summary>
    /// One libvlc instance made with the given command-line options. Players and media made here
    /// must be disposed before Shutdown.
    /// </summary>
    public class MediaPlayerFactory : DisposableBase, IMediaPlayerFactory
    {
        /// <summary>
        /// Native libvlc instance handle. It is zero once released, which both Instance and Dispose
        /// test.
        /// </summary>
        private IntPtr _instance;
        private readonly ILogger _logger;

        public MediaPlayerFactory(string[] options, ILogger logger)
        {
            _logger = logger;
            options = options ?? new string[0];
            // A null option list becomes an empty array, so argc is 0 and libvlc starts with its
            // defaults.
            _instance = LibVlcMethods.libvlc_new(options.Length, options);
            if (_instance == IntPtr.Zero)
            {
                // libvlc_new returns a null handle when an option is rejected or no plugins load.
                // The thrown message carries libvlc's last error text and the full option list.
                throw new LibVlcException("libvlc_new failed (" + (LibVlcMethods.LastError() ?? "unknown option or missing plugins") + "); options: " + string.Join(" ", options));
            }
            Log("VLC " + Version + " started with: " + string.Join(" ", options));
        }

        /// <summary>Logs the factory's own steps to the logger.</summary>
        public bool EnableLogging { get; set; }

        /// <summary>Routes libvlc's log messages to the logger.</summary>
        public bool EnableVLCLogging { get; set; }

        public string Version
        {
            get
            {
                // Reads a string owned by the library, so it works without a live instance; a zero
                // pointer gives an empty string.
                var version = LibVlcMethods.libvlc_get_version();
                return version == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(version);
            }
        }

        internal IntPtr Instance
        {
            get
            {
                VerifyObjectNotDisposed();
                if (_instance == IntPtr.Zero)
                    throw new LibVlcException("The media player factory was shut down");
                return _instance;
            }
        }

        public T CreateMedia<T>(string input, params string[] options) where T : IMedia
        {
            IMedia media;
            if (typeof(T) == typeof(IMediaFromFile) || typeof(T) == typeof(MediaFromFile))
                media = new MediaFromFile(Instance, input);
            else if (typeof(T).IsAssignableFrom(typeof(BasicMedia)))
                media = new BasicMedia(Instance, input);
            else
                throw new ArgumentException("Unsupported media type " + typeof(T).Name);

            // Options go to the media right after creation; a null or empty array adds nothing.
            if (options != null && options.Length > 0)
                media.AddOptions(options);
            Log("Media created: " + input);
            return (T)media;
        }

        public T CreatePlayer<T>() where T : IPlayer
        {
            // T must be something a VideoPlayer can be cast to: IPlayer, IVideoPlayer or
            // VideoPlayer itself.
            if (!typeof(T).IsAssignableFrom(typeof(VideoPlayer)))
                throw new ArgumentException("Unsupported player type " + typeof(T).Name);
            Log("Player created");
            // The cast passes through IPlayer because C# rejects a direct cast from a class type
            // to a type parameter but allows one from an interface.
            return (T)(IPlayer)new VideoPlayer(Instance);
        }

        public void Shutdown()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // The zero check makes a second Dispose or Shutdown do nothing.
            if (_instance == IntPtr.Zero)
                return;
            LibVlcMethods.libvlc_release(_instance);
            _instance = IntPtr.Zero;
        }

        private void Log(string message)
        {
            if (EnableLogging && _logger != null)
                _logger.Debug(message);
        }
    }
}

namespace VLCTexture.Implementations.Media
{
    using VLCTexture.Declarations.Enums;

    /// <summary>Media made from an MRL (URL such as http://, rtsp://, udp://, file://).</summary>
    public class BasicMedia : DisposableBase, IMedia
    {
        protected IntPtr _media;

        public BasicMedia(IntPtr instance, string input)
        {
            Input = input;
            // Create is virtual and runs from the base constructor, before any MediaFromFile
            // constructor body. The override reads only its arguments, so no derived state is
            // needed yet.
            _media = Create(instance, input);
            if (_media == IntPtr.Zero)
                throw new LibVlcException("Could not create media for " + input + ": " + (LibVlcMethods.LastError() ?? "unknown error"));
        }

        protected virtual IntPtr Create(IntPtr instance, string input)
        {
            return LibVlcMethods.libvlc_media_new_location(instance, input.ToUtf8());
        }

        public string Input { get; private set; }

        internal IntPtr Handle
        {
            get { return _media; }
        }

        public MediaState State
        {
            // After Dispose the handle is zero and State reports Error without calling libvlc.
            // Otherwise libvlc's state integer maps onto MediaState, which has the same values.
            get { return _media == IntPtr.Zero ? MediaState.Error : (MediaState)LibVlcMethods.libvlc_media_get_state(_media); }
        }

        public void AddOptions(IEnumerable<string> options)
        {
            VerifyObjectNotDisposed();
            foreach (var option in options)
            {
                // Null or empty entries are skipped; each remaining option is passed as
                // null-terminated UTF-8.
                if (!string.IsNullOrEmpty(option))
                    LibVlcMethods.libvlc_media_add_option(_media, option.ToUtf8());
            }
        }

        /// <summary>
        /// The disposing flag is not read: the native media is released on both paths, and zeroing
        /// the handle keeps it from being released twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_media != IntPtr.Zero)
            {
                LibVlcMethods.libvlc_media_release(_media);
                _media = IntPtr.Zero;
            }
        }
    }

    /// <summary>Media made from a local path.</summary>
    public class MediaFromFile : BasicMedia, IMediaFromFile
    {
        public MediaFromFile(IntPtr instance, string input) : base(instance, input)
        {
        }

        protected override IntPtr Create(IntPtr instance, string input)
        {
            return LibVlcMethods.libvlc_media_new_path(instance, input.ToUtf8());
        }
    }
}
