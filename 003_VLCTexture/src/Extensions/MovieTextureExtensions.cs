/*
 * String and statistics helpers for the plugin. One checks a URL scheme to tell network streams
 * from local paths, one converts a string to a zero-terminated UTF-8 buffer for native calls, and
 * one copies native media statistics field by field into the plugin's own statistics type.
 */
using System.Text;
using VLCTexture.Declarations.Structures;

namespace VLCTexture.Extensions
{
    internal static class MovieTextureExtensions
    {
        /// <summary>
        /// Only the five listed prefixes count as remote, and the match is case-sensitive, so
        /// anything else, including an empty string, is treated as local.
        /// </summary>
        public static bool IsLocalUrl(this string str)
        {
            if (str.StartsWith("rtsp://") ||
                str.StartsWith("rtp://") ||
                str.StartsWith("udp://") ||
                str.StartsWith("rtmp://") ||
                str.StartsWith("http://"))
            {
                return false;
            }

            return true;
        }
        public static byte[] ToUtf8(this string str)
        {
            // Null and empty both yield null rather than a one-byte buffer holding only the
            // terminator.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            } 

            var bytes = Encoding.UTF8.GetBytes(str);
            // One extra byte holds the terminating zero; for "ab" the result is {0x61, 0x62, 0}.
            var terminatedBytes = new byte[bytes.Length + 1];

            for (int i = 0; i < bytes.Length; i++)
            {
                terminatedBytes[i] = bytes[i];
            }

            terminatedBytes[terminatedBytes.Length - 1] = 0;

            return terminatedBytes;
        }

        public static MediaStatistics ToMediaStatistics(this libvlc_media_stats_t stats)
        {
            return new MediaStatistics()
            {
                DecodedAudio = stats.i_decoded_audio,
                DecodedVideo = stats.i_decoded_video,
                DemuxBitrate = stats.f_demux_bitrate,
                DemuxCorrupted = stats.i_demux_corrupted,
                DemuxDiscontinuity = stats.i_demux_discontinuity,
                DemuxReadBytes = stats.i_demux_read_bytes,
                DisplayedPictures = stats.i_displayed_pictures,
                InputBitrate = stats.f_input_bitrate,
                LostAbuffers = stats.i_lost_abuffers,
                LostPictures = stats.i_lost_pictures,
                PlayedAbuffers = stats.i_played_abuffers,
                ReadBytes = stats.i_read_bytes,
                SendBitrate = stats.f_send_bitrate,
                SentBytes = stats.i_sent_bytes,
                SentPackets = stats.i_sent_packets
            };
        }
    }
}
