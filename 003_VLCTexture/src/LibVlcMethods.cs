/*
 * Declares the libvlc entry points, callback shapes and event codes that the factory, media,
 * player and event classes call. Every import uses the cdecl convention and resolves against the
 * library name libvlc. Handles pass as IntPtr, so ownership and release stay with the managed
 * wrappers. String inputs arrive as byte arrays already encoded by the caller, except the argv of
 * libvlc_new, which is marshalled as ANSI strings. LastError turns libvlc's per-thread error
 * string into a managed string.
 */
using System;
using System.Runtime.InteropServices;

namespace VLCTexture
{
    /// <summary>
    /// The libvlc 3.0 C API, as far as the player uses it. Strings go in as null-terminated UTF-8
    /// byte arrays (see MovieTextureExtensions.ToUtf8). On Linux the loader looks for libvlc.so
    /// (Debian: libvlc-dev, with libvlc5 and vlc-plugin-base).
    /// </summary>
    internal static class LibVlcMethods
    {
        /// <summary>
        /// A bare name with no extension, so the runtime's loader adds the platform's suffix, such
        /// as .dll on Windows or .so on Linux.
        /// </summary>
        private const string LibVlc = "libvlc";

        // Callback shapes of libvlc_video_set_format_callbacks / libvlc_video_set_callbacks.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VideoFormatCallback(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, IntPtr pitches, IntPtr lines);
        /// <summary>
        /// Cleanup is called when VLC releases the format the setup callback chose, so a renderer
        /// can free buffers it allocated for that format.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoCleanupCallback(IntPtr opaque);
        /// <summary>
        /// Lock fills the planes array with the addresses VLC writes the next picture into. Its
        /// return value is an opaque picture identifier passed back to unlock and display.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr VideoLockCallback(IntPtr opaque, IntPtr planes);
        /// <summary>
        /// Unlock runs after VLC has written the picture and receives the same identifier and
        /// planes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoUnlockCallback(IntPtr opaque, IntPtr picture, IntPtr planes);
        /// <summary>
        /// Display runs when the picture is due; no planes are passed here, so a renderer must keep
        /// the ones it gave out in lock.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoDisplayCallback(IntPtr opaque, IntPtr picture);
        /// <summary>
        /// Receives a pointer to the native libvlc_event_t and the userData given at attach; it
        /// runs on a VLC thread.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EventCallback(IntPtr libvlcEvent, IntPtr userData);

        // libvlc_event_e values of the media player (libvlc 3.0).
        public const int MediaPlayerOpening = 0x102;
        public const int MediaPlayerBuffering = 0x103;
        public const int MediaPlayerPlaying = 0x104;
        public const int MediaPlayerPaused = 0x105;
        public const int MediaPlayerStopped = 0x106;
        public const int MediaPlayerEndReached = 0x109;
        public const int MediaPlayerEncounteredError = 0x10A;

        /// <summary>
        /// argc must equal argv's length; the factory constructor passes options.Length.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_new(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_release(IntPtr instance);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_get_version();
        /// <summary>
        /// Returns a pointer into libvlc's per-thread error buffer, or zero when no error is
        /// recorded.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_errmsg();

        /// <summary>
        /// The path variant takes a local file name and the location variant an MRL with a scheme;
        /// both return zero on failure.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_new_path(IntPtr instance, byte[] path);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_new_location(IntPtr instance, byte[] mrl);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_add_option(IntPtr media, byte[] option);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_release(IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_get_state(IntPtr media);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_player_new(IntPtr instance);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_release(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_media(IntPtr player, IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_player_play(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_pause(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_stop(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_player_is_playing(IntPtr player);
        /// <summary>
        /// The length is a 64-bit count of milliseconds, hence long.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_length(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libvlc_media_player_get_position(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_position(IntPtr player, float position);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libvlc_media_player_get_rate(IntPtr player);
        /// <summary>
        /// Returns 0 on success and -1 when the rate cannot be applied.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_player_set_rate(IntPtr player, float rate);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libvlc_media_player_get_fps(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_player_event_manager(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_audio_get_volume(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_audio_set_volume(IntPtr player, int volume);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_audio_get_mute(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_audio_set_mute(IntPtr player, int mute);

        /// <summary>
        /// Returns 0 when the track number exists and width and height were written, and nonzero
        /// otherwise.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_video_get_size(IntPtr player, uint num, out uint width, out uint height);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_video_get_teletext(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_teletext(IntPtr player, int page);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_toggle_teletext(IntPtr player);
        /// <summary>
        /// A null mode disables deinterlacing, and a filter name enables that filter.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_deinterlace(IntPtr player, byte[] mode);
        /// <summary>
        /// Both delegates must stay referenced from managed code for as long as libvlc may call
        /// them.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_format_callbacks(IntPtr player, VideoFormatCallback setup, VideoCleanupCallback cleanup);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_callbacks(IntPtr player, VideoLockCallback lockCb, VideoUnlockCallback unlockCb, VideoDisplayCallback displayCb, IntPtr opaque);

        /// <summary>
        /// Returns 0 on success. Detach must be given the same callback and userData to remove a
        /// registration.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_event_attach(IntPtr eventManager, int eventType, EventCallback callback, IntPtr userData);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_event_detach(IntPtr eventManager, int eventType, EventCallback callback, IntPtr userData);

        /// <summary>The last libvlc error of this thread, or null.</summary>
        public static string LastError()
        {
            // Zero means no error is recorded for the calling thread.
            var msg = libvlc_errmsg();
            // The text is copied into a managed string, so libvlc keeps ownership of its buffer.
            return msg == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(msg);
        }
    }
}
