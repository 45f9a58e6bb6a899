/*
 * Turns the VLC settings into the command-line style option list passed to the media player
 * factory. GetOptions puts the options derived from the device and the settings first and appends
 * the user's free-form Options after them. VLCSettings holds the values, and its constructor
 * starts with an empty option list and a horizontal flip transform.
 */
using System.Collections.Generic;
using System.Linq;

namespace VLCTexture.Plugin
{
    public class VLCSettingsService : IVLCSettingsService
    {
        private readonly IDeviceService _deviceService;

        public VLCSettingsService(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        public VLCSettings Settings { get; set; }

        /// <summary>
        /// Settings must be assigned before this call, since both GetOptions and GetVlcOptions read
        /// it.
        /// </summary>
        public string[] GetOptions()
        {
            return GetVlcOptions().Concat(Settings.Options).ToArray();
        }

        private IEnumerable<string> GetVlcOptions()
        {
            var options = new List<string>();

            // The verbose flag is added only on Android, iOS and macOS.
            if (_deviceService.CurrentDevice == Device.Android || _deviceService.CurrentDevice == Device.IOS || _deviceService.CurrentDevice == Device.MacOSX)
            {
                options.Add("-vvv");
            }

            if (Settings.NoAudio)
            {
                options.Add("--noaudio");
            }

            options.Add("--ignore-config");

            // Default settings use HorizontalFlip, so out of the box the list holds
            // --video-filter=transform and --transform-type=hflip.
            if (Settings.Transform != VideoTransform.None)
            {
                options.Add("--video-filter=transform");
                options.Add(string.Format("--transform-type={0}", GetVLCVideoTransfromType(Settings.Transform)));
            }

            options.Add("--no-video-title-show");
            options.Add("--no-media-library");
            options.Add("--vbi-opaque");
            options.Add("--no-stats");

            // A negative value omits the option. A new VLCSettings leaves both caching values at
            // 0, which still emits --network-caching=0 and --file-caching=0.
            if (Settings.NetworkCaching > -1)
            {
                var cachingParameter = Settings.NetworkCaching;

                // Capped at 60000; for example, 90000 is emitted as --network-caching=60000.
                if (cachingParameter > 60000)
                {
                    cachingParameter = 60000;
                }

                options.Add(string.Format("--network-caching={0}", cachingParameter));
            }

            if (Settings.FileCaching > -1)
            {
                var cachingParameter = Settings.FileCaching;
                
                // File caching has a lower cap of 6000, so 10000 becomes --file-caching=6000.
                if (cachingParameter > 6000) 
                {
                    cachingParameter = 6000;
                }

                options.Add(string.Format("--file-caching={0}", cachingParameter));
            }

            return options;
        }

        private string GetVLCVideoTransfromType(VideoTransform transform)
        {
            switch (transform)
            {
                // GetVlcOptions skips the transform options for None, so that call never passes
                // None here.
                case VideoTransform.None:
                    return string.Empty;

                case VideoTransform.VerticalFlip:
                    return "vflip";

                case VideoTransform.HorizontalFlip:
                    return "hflip";

                case VideoTransform.Rotate90:
                    return "90";

                case VideoTransform.Rotate180:
                    return "180";

                case VideoTransform.Rotate270:
                    return "270";

                default:
                    return string.Empty;
            }
        }
    }

    public class VLCSettings
    {
        public VLCSettings()
        {
            Options = new List<string>();
            Transform = VideoTransform.HorizontalFlip;
        }

        public VideoTransform Transform { get; set; }

        public int FileCaching { get; set; }
        public int NetworkCaching { get; set; }
        public bool NoAudio;
        public List<string> Options;
    }
}
