using System;
using System.Runtime.InteropServices;
using VLCTexture.Declarations.Enums;

namespace VLCTexture.Declarations.Structures
{
    /// <summary>
    /// Size and chroma of a picture with the pitch and line count of each plane. I420 has three
    /// planes with half-size chroma (odd sizes round up). Plane rows are not padded, so the planes
    /// of one picture lie back to back.
    /// </summary>
    public struct BitmapFormat
    {
        public BitmapFormat(int width, int height, ChromaType chroma) : this()
        {
            Width = width;
            Height = height;
            Chroma = chroma;

            int cw = (width + 1) / 2, ch = (height + 1) / 2;
            Pitches = new[] { width, cw, cw };
            Lines = new[] { height, ch, ch };

            PlaneSizes = new int[Pitches.Length];
            for (int i = 0; i < Pitches.Length; i++)
            {
                PlaneSizes[i] = Pitches[i] * Lines[i];
                ImageSize += PlaneSizes[i];
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public ChromaType Chroma { get; private set; }
        public int[] Pitches { get; private set; }
        public int[] Lines { get; private set; }
        public int[] PlaneSizes { get; private set; }
        public int ImageSize { get; private set; }
        public int Planes { get { return Pitches == null ? 0 : Pitches.Length; } }

        /// <summary>The four-character code VLC uses for the chroma.</summary>
        public string ChromaCode
        {
            get { return Chroma.ToString(); }
        }
    }

    /// <summary>One displayed picture: a pointer to each plane and each plane's byte length.</summary>
    public struct PlanarFrame
    {
        public PlanarFrame(IntPtr[] planes, int[] lenghts)
        {
            Planes = planes;
            Lenghts = lenghts;
        }

        public IntPtr[] Planes;
        public int[] Lenghts;
    }

    public struct VideoSize
    {
        public VideoSize(int width, int height) : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public static VideoSize Invalid
        {
            get { return new VideoSize(-1, -1); }
        }
    }

    public class MediaStatistics
    {
        public int ReadBytes { get; set; }
        public float InputBitrate { get; set; }
        public int DemuxReadBytes { get; set; }
        public float DemuxBitrate { get; set; }
        public int DemuxCorrupted { get; set; }
        public int DemuxDiscontinuity { get; set; }
        public int DecodedVideo { get; set; }
        public int DecodedAudio { get; set; }
        public int DisplayedPictures { get; set; }
        public int LostPictures { get; set; }
        public int PlayedAbuffers { get; set; }
        public int LostAbuffers { get; set; }
        public int SentPackets { get; set; }
        public int SentBytes { get; set; }
        public float SendBitrate { get; set; }
    }

    /// <summary>libvlc_media_stats_t of libvlc 3.0, field for field.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct libvlc_media_stats_t
    {
        public int i_read_bytes;
        public float f_input_bitrate;
        public int i_demux_read_bytes;
        public float f_demux_bitrate;
        public int i_demux_corrupted;
        public int i_demux_discontinuity;
        public int i_decoded_video;
        public int i_decoded_audio;
        public int i_displayed_pictures;
        public int i_lost_pictures;
        public int i_played_abuffers;
        public int i_lost_abuffers;
        public int i_sent_packets;
        public int i_sent_bytes;
        public float f_send_bitrate;
    }
}
