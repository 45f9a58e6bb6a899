/*
 * Drives one libvlc media player whose pictures go to a memory renderer and whose state changes
 * come back as .NET events. The constructor creates the native player, then builds the renderer
 * and the event bridge on it. Open, Play, Pause and Stop forward to libvlc, and most properties
 * read or write libvlc directly without a disposed check. On dispose the player is stopped before
 * its events are detached and its handle released, and the renderer is disposed last.
 * MediaPlayerEvents registers one callback for seven event types and dispatches on the type stored
 * at the start of each native event.
 */
using System;
using System.Runtime.InteropServices;
using VLCTexture.Declarations;
using VLCTexture.Declarations.Events;
using VLCTexture.Declarations.Media;
using VLCTexture.Declarations.Players;
using VLCTexture.Declarations.Structures;
using VLCTexture.Extensions;
using VLCTexture.Implementations.Exceptions;
using VLCTexture.Implementations.Media;
using VLCTexture.Implementations.Rendering;

namespace VLCTexture.Implementations.Players
{
    /// <summary>
    /// A libvlc media player whose pictures go to a MemoryRendererEx instead of a window.
    /// </summary>
    public class VideoPlayer : DisposableBase, IVideoPlayer
    {
        private IntPtr _player;
        private readonly MemoryRendererEx _renderer;
        private readonly MediaPlayerEvents _events;

        public VideoPlayer(IntPtr instance)
        {
            // A zero handle means libvlc could not make the player; the parameterless exception
            // picks up libvlc's last error message.
            _player = LibVlcMethods.libvlc_media_player_new(instance);
            if (_player == IntPtr.Zero)
                throw new LibVlcException();
            _renderer = new MemoryRendererEx(_player);
            _events = new MediaPlayerEvents(LibVlcMethods.libvlc_media_player_event_manager(_player));
            // VLC's threads that called back into managed code keep the process alive: a player
            // still open when the program ends is stopped and released first.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Dispose();
        }

        public IMediaPlayerEvents Events
        {
            get { return _events; }
        }

        public IMemoryRendererEx CustomRendererEx
        {
            get { return _renderer; }
        }

        public void Open(IMedia media)
        {
            VerifyObjectNotDisposed();
            var basic = media as BasicMedia;
            if (basic == null)
                throw new ArgumentException("Media was not made by this library");
            // Only media made by this library carries a native handle, so other IMedia
            // implementations are turned away before libvlc sees them.
            LibVlcMethods.libvlc_media_player_set_media(_player, basic.Handle);
        }

        public void Play()
        {
            VerifyObjectNotDisposed();
            // libvlc_media_player_play returns 0 on success and -1 on failure, and a failure
            // becomes an exception with libvlc's error text.
            if (LibVlcMethods.libvlc_media_player_play(_player) != 0)
                throw new LibVlcException();
        }

        public void Pause()
        {
            VerifyObjectNotDisposed();
            LibVlcMethods.libvlc_media_player_pause(_player);
        }

        /// <summary>Blocks until VLC has stopped its threads.</summary>
        public void Stop()
        {
            VerifyObjectNotDisposed();
            LibVlcMethods.libvlc_media_player_stop(_player);
        }

        public bool IsPlaying
        {
            // Unlike the other properties, this one checks for a released handle and then reads
            // false.
            get { return _player != IntPtr.Zero && LibVlcMethods.libvlc_media_player_is_playing(_player) != 0; }
        }

        public long Length
        {
            get { return LibVlcMethods.libvlc_media_player_get_length(_player); }
        }

        public float Position
        {
            get { return LibVlcMethods.libvlc_media_player_get_position(_player); }
            set { LibVlcMethods.libvlc_media_player_set_position(_player, value); }
        }

        public float PlaybackRate
        {
            get { return LibVlcMethods.libvlc_media_player_get_rate(_player); }
            set { LibVlcMethods.libvlc_media_player_set_rate(_player, value); }
        }

        public float FPS
        {
            get { return LibVlcMethods.libvlc_media_player_get_fps(_player); }
        }

        /// <summary>Reads -1 while no audio output exists yet.</summary>
        public int Volume
        {
            get { return LibVlcMethods.libvlc_audio_get_volume(_player); }
            set { LibVlcMethods.libvlc_audio_set_volume(_player, value); }
        }

        public bool Mute
        {
            // libvlc returns 1 for muted, 0 for not muted and -1 when there is no audio output, so
            // -1 reads as not muted.
            get { return LibVlcMethods.libvlc_audio_get_mute(_player) == 1; }
            set { LibVlcMethods.libvlc_audio_set_mute(_player, value ? 1 : 0); }
        }

        public int Teletext
        {
            get { return LibVlcMethods.libvlc_video_get_teletext(_player); }
            set { LibVlcMethods.libvlc_video_set_teletext(_player, value); }
        }

        public void ToggleTeletext()
        {
            LibVlcMethods.libvlc_toggle_teletext(_player);
        }

        public VideoSize GetVideoSize(uint videoNumber)
        {
            uint width, height;
            // A nonzero return means VLC has no size for that video track yet, for example
            // GetVideoSize(0) before the first picture. The caller then gets Invalid, with width
            // and height -1.
            if (_player == IntPtr.Zero || LibVlcMethods.libvlc_video_get_size(_player, videoNumber, out width, out height) != 0)
                return VideoSize.Invalid;
            return new VideoSize((int)width, (int)height);
        }

        /// <summary>mode: blend, bob, discard, linear, mean, x, yadif, yadif2x, ...</summary>
        public void EnableDeinterlaceFilter(string mode)
        {
            // A null or empty mode falls back to blend.
            LibVlcMethods.libvlc_video_set_deinterlace(_player, (string.IsNullOrEmpty(mode) ? "blend" : mode).ToUtf8());
        }

        public void DisableDeinterlaceFilter()
        {
            // A null mode turns VLC's deinterlacing off.
            LibVlcMethods.libvlc_video_set_deinterlace(_player, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (_player == IntPtr.Zero)
                return;
            // Stop runs first because it blocks until VLC's threads end, so no frame or event
            // callback runs while the events are detached and the handle released below.
            LibVlcMethods.libvlc_media_player_stop(_player);
            _events.Detach();
            LibVlcMethods.libvlc_media_player_release(_player);
            _player = IntPtr.Zero;
            // The renderer goes last, after the player that called into it has been released.
            _renderer.Dispose();
        }
    }

    /// <summary>Attaches to the player's libvlc event manager and raises the .NET events (on VLC's thread).</summary>
    internal class MediaPlayerEvents : IMediaPlayerEvents
    {
        private readonly IntPtr _eventManager;
        /// <summary>
        /// Holding the delegate in a field keeps it from being collected while libvlc holds its
        /// function pointer. Detach must also pass this same instance.
        /// </summary>
        private readonly LibVlcMethods.EventCallback _callback;
        /// <summary>
        /// Attach and detach share this list, so both cover the same set of event types with the
        /// same callback.
        /// </summary>
        private static readonly int[] EventTypes =
        {
            LibVlcMethods.MediaPlayerOpening, LibVlcMethods.MediaPlayerBuffering, LibVlcMethods.MediaPlayerPlaying,
            LibVlcMethods.MediaPlayerPaused, LibVlcMethods.MediaPlayerStopped, LibVlcMethods.MediaPlayerEndReached,
            LibVlcMethods.MediaPlayerEncounteredError
        };

        public event EventHandler MediaEnded;
        public event EventHandler PlayerOpening;
        public event EventHandler PlayerPlaying;
        public event EventHandler PlayerPaused;
        public event EventHandler PlayerStopped;
        public event EventHandler PlayerEncounteredError;
        public event EventHandler<MediaPlayerBufferingChanged> PlayerBuffering;

        public MediaPlayerEvents(IntPtr eventManager)
        {
            _eventManager = eventManager;
            _callback = OnEvent;
            foreach (var type in EventTypes)
                LibVlcMethods.libvlc_event_attach(_eventManager, type, _callback, IntPtr.Zero);
        }

        public void Detach()
        {
            foreach (var type in EventTypes)
                LibVlcMethods.libvlc_event_detach(_eventManager, type, _callback, IntPtr.Zero);
        }

        private void OnEvent(IntPtr libvlcEvent, IntPtr userData)
        {
            try
            {
                // libvlc_event_t: int type; void *p_obj; then the union, 8-byte aligned.
                int type = Marshal.ReadInt32(libvlcEvent);
                // Event types other than the seven attached ones fall through without raising
                // anything.
                switch (type)
                {
                    case LibVlcMethods.MediaPlayerOpening: Raise(PlayerOpening); break;
                    case LibVlcMethods.MediaPlayerPlaying: Raise(PlayerPlaying); break;
                    case LibVlcMethods.MediaPlayerPaused: Raise(PlayerPaused); break;
                    case LibVlcMethods.MediaPlayerStopped: Raise(PlayerStopped); break;
                    case LibVlcMethods.MediaPlayerEndReached: Raise(MediaEnded); break;
                    case LibVlcMethods.MediaPlayerEncounteredError: Raise(PlayerEncounteredError); break;
                    case LibVlcMethods.MediaPlayerBuffering:
                        // The handler is copied to a local so that an unsubscribe on another
                        // thread between the null check and the call cannot leave a null delegate.
                        var handler = PlayerBuffering;
                        if (handler != null)
                        {
                            // The union begins at offset 2 * IntPtr.Size: 16 on 64-bit (4-byte
                            // int, 4 bytes of padding, 8-byte pointer) and 8 on 32-bit. The
                            // float's bits are read as an int and then reinterpreted, so a cache
                            // fill of 50 percent arrives as the float 50.
                            var bytes = BitConverter.GetBytes(Marshal.ReadInt32(libvlcEvent, 2 * IntPtr.Size));
                            handler(this, new MediaPlayerBufferingChanged(BitConverter.ToSingle(bytes, 0)));
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Never let an exception travel back into the VLC thread.
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// The delegate arrives as a snapshot parameter, so the null check and the call see the
        /// same value even if subscribers change meanwhile.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
