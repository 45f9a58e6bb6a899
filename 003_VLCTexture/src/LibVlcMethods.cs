using System;
using System.Runtime.InteropServices;
using VLCTexture.Declarations.Structures;

namespace VLCTexture
{
    /// <summary>
    /// The libvlc 3.0 C API, as far as the player uses it. Strings go in as null-terminated UTF-8
    /// byte arrays (see MovieTextureExtensions.ToUtf8). On Linux the loader looks for libvlc.so
    /// (Debian: libvlc-dev, with libvlc5 and vlc-plugin-base).
    /// </summary>
    internal static class LibVlcMethods
    {
        private const string LibVlc = "libvlc";

        // Callback shapes of libvlc_video_set_format_callbacks / libvlc_video_set_callbacks.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VideoFormatCallback(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, IntPtr pitches, IntPtr lines);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoCleanupCallback(IntPtr opaque);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr VideoLockCallback(IntPtr opaque, IntPtr planes);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoUnlockCallback(IntPtr opaque, IntPtr picture, IntPtr planes);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VideoDisplayCallback(IntPtr opaque, IntPtr picture);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EventCallback(IntPtr libvlcEvent, IntPtr userData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogCallback(IntPtr data, int level, IntPtr ctx, IntPtr fmt, IntPtr args);

        // libvlc_event_e values of the media player (libvlc 3.0).
        public const int MediaPlayerOpening = 0x102;
        public const int MediaPlayerBuffering = 0x103;
        public const int MediaPlayerPlaying = 0x104;
        public const int MediaPlayerPaused = 0x105;
        public const int MediaPlayerStopped = 0x106;
        public const int MediaPlayerEndReached = 0x109;
        public const int MediaPlayerEncounteredError = 0x10A;

        // libvlc_log_level
        public const int LogDebug = 0, LogNotice = 2, LogWarning = 3, LogError = 4;

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_new(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_release(IntPtr instance);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_get_version();
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_errmsg();
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_clearerr();
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_log_set(IntPtr instance, LogCallback cb, IntPtr data);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_log_unset(IntPtr instance);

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
        public static extern int libvlc_media_get_stats(IntPtr media, out libvlc_media_stats_t stats);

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
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_length(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_time(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_time(IntPtr player, long time);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libvlc_media_player_get_position(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_position(IntPtr player, float position);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libvlc_media_player_get_rate(IntPtr player);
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

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_video_get_size(IntPtr player, uint num, out uint width, out uint height);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_video_get_teletext(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_teletext(IntPtr player, int page);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_toggle_teletext(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_deinterlace(IntPtr player, byte[] mode);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_format_callbacks(IntPtr player, VideoFormatCallback setup, VideoCleanupCallback cleanup);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_callbacks(IntPtr player, VideoLockCallback lockCb, VideoUnlockCallback unlockCb, VideoDisplayCallback displayCb, IntPtr opaque);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_event_attach(IntPtr eventManager, int eventType, EventCallback callback, IntPtr userData);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_event_detach(IntPtr eventManager, int eventType, EventCallback callback, IntPtr userData);

        /// <summary>The last libvlc error of this thread, or null.</summary>
        public static string LastError()
        {
            var msg = libvlc_errmsg();
            return msg == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(msg);
        }
    }

    /// <summary>C library formatting for libvlc log messages (printf format plus va_list).</summary>
    internal static class LibC
    {
        [DllImport("libc", EntryPoint = "vsnprintf", CallingConvention = CallingConvention.Cdecl)]
        private static extern int vsnprintf_unix(IntPtr buffer, UIntPtr size, IntPtr format, IntPtr args);
        [DllImport("msvcrt", EntryPoint = "vsnprintf", CallingConvention = CallingConvention.Cdecl)]
        private static extern int vsnprintf_windows(IntPtr buffer, UIntPtr size, IntPtr format, IntPtr args);

        /// <summary>Formats into a 1 KiB buffer; longer messages are cut.</summary>
        public static string Format(IntPtr format, IntPtr args)
        {
            const int size = 1024;
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    vsnprintf_windows(buffer, (UIntPtr)size, format, args);
                else
                    vsnprintf_unix(buffer, (UIntPtr)size, format, args);
                Marshal.WriteByte(buffer, size - 1, 0);
                return Marshal.PtrToStringAnsi(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
