using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Net;

namespace VideoTexturePlugin
{
    /// <summary>
    /// Format of the texture you pass to LoadVideo.
    /// </summary>
    public enum Format
    {
        /// <summary>
        /// 32 bits per pixel, packed as four 8-bit values in ARGB ordering.
        /// </summary>
        Argb32,

        /// <summary>
        /// 32 bits per pixel, packed as four 8-bit values in RGBA ordering.
        /// </summary>
        Rgba32,

        /// <summary>
        /// 32 bits per pixel, packed as four 8-bit values in BGRA ordering.
        /// </summary>
        Bgra32,

        /// <summary>
        /// 24 bits per pixel, packed as three 8-bit values in RGB ordering.
        /// </summary>
        Rgb24,

        /// <summary>
        /// 16 bits per pixel, packed as 5-bit red, 6-bit green, 5-bit blue.
        /// </summary>
        Rgb565,

        /// <summary>
        /// 16 bits per pixel, packed as four 4-bit values in ARGB ordering.
        /// </summary>
        Argb444,

        /// <summary>
        /// The fallback when no format above applies. GetUnityTextureFormat maps it to ARGB32.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Return code of the methods of the Video Texture Plugin.
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// The operation was successfull.
        /// </summary>
        Ok,

        /// <summary>
        /// The operation failed because an error in Video Texture Plugin occured - see log.
        /// </summary>
        Failed,

        /// <summary>
        /// The operation failed because Video Texture Plugin has not been properly initialized.
        /// </summary>
        NotInitialized,

        /// <summary>
        /// The operation failed because it has not been implemented.
        /// </summary>
        NotImplemented,

        /// <summary>
        /// The operation failed because the video could not be found.
        /// </summary>
        FileNotFound
    };

    /// <summary>
    /// Log level the Video Texture Plugin is working in.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Debug is 0 and Info is explicitly 2, so there is no member with value 1. Warning follows
        /// as 3 and Error as 4.
        /// </summary>
        Debug,
        /// <summary>
        /// These numeric values are what reach the native side. Renumbering changes the meaning of
        /// a level passed in LoggingOptions.
        /// </summary>
        Info = 2,
        Warning,
        Error,
        None
    }

    /// <summary>
    /// Log output the Video Texture Plugin is using.
    /// </summary>
    public enum LogOutput
    {
        /// <summary>
        /// Numeric values 0 to 3 are passed to the native side inside LoggingOptions, so the order
        /// must not change.
        /// </summary>
        None,
        Console,
        UnityConsole,
        File
    }

    /// <summary>
    /// Values are pinned explicitly from 0 to 7, so the numbering stays stable if members are
    /// reordered.
    /// </summary>
    public enum VideoOperation
    {
        Open = 0,
        Play = 1,
        Pause = 2,
        TogglePlay = 3,
        Stop = 4,
        Close = 5,
        Load = 6,
        Other = 7
    }

    /// <summary>
    /// A set of options to enable and configure logging.
    /// </summary>
    public struct LoggingOptions
    {
        /// <summary>
        /// The log level that messages below to.
        /// </summary>
        public LogLevel Level;

        /// <summary>
        /// The output stream the plugin should write the messages to.
        /// </summary>
        public LogOutput Output;

        /// <summary>
        /// Path to the log file if <code>Output = LogOutput.File</code>, otherwise can be null.
        /// </summary>
        public string LogFileName;
    }

    /// <summary>
    /// Logging delegate that is implemented by the Video Texture Plugin.
    /// </summary>
    /// <param name="str">Message</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogDelegate(
        [MarshalAs(UnmanagedType.LPStr)]string str);

    /// <summary>
    /// This struct holds all functions the native part can use to communicate logging data to the Unity side.
    /// </summary>
    public struct LogFunctions
    {
        /// <summary>
        /// Each field must hold a native-callable function pointer, for example one obtained with
        /// Marshal.GetFunctionPointerForDelegate from a LogDelegate. The delegate must stay
        /// referenced for as long as the native side may call it, or the garbage collector can free
        /// it.
        /// </summary>
        public IntPtr Debug;    // A method for debug logging.
        public IntPtr Info;     // A method for info logging.
        public IntPtr Warning;  // A method for warning logging.
        public IntPtr Error;    // A method for error logging. 
    };

    /// <summary>
    /// The mode of video stereo inputs.
    /// </summary>
    public enum StereoMode
    {
        /// <summary>
        /// The two images are vertically packed in two halves of the same frame.
        /// </summary>
        TopBottomSplit,

        /// <summary>
        /// The first image contains the left eye and the second the right eye in two separate files.
        /// </summary>
        SeparateFiles
    };

    /// <summary>
    /// Type of video input.
    /// </summary>
    public enum VideoInput
    {
        /// <summary>
        /// Video from file.
        /// </summary>
        File,

        /// <summary>
        /// Video from RTSP or HTTP.
        /// </summary>
        Link,

        /// <summary>
        /// Video from video capture device (e.g. a webcam).
        /// </summary>
        Device,

        /// <summary>
        /// Stereo video input.
        /// </summary>
        Stereo
    };

    /// <summary>
    /// Defines the type of the action performed when the video reaches the end.
    /// </summary>
    public enum VideoFinishedMode
    {
        /// <summary>
        /// Video is exhausted.
        /// </summary>
        Stop,

        /// <summary>
        /// Video is restarted.
        /// </summary>
        Loop,

        /// <summary>
        /// Video is stopped once it reaches the end position.
        /// </summary>
        EndPosition,

        /// <summary>
        /// Video is stopped once it reaches a certain frame.
        /// </summary>
        EndFrame,

        /// <summary>
        /// Video is stopped once it reaches a certain time.
        /// </summary>
        EndTime,
    };
    

    /// <summary>
    /// This is the handle given to the user by Create, and it's what the user inputs into all the other plugin functions
    /// </summary>
    public struct VideoHandle
    {
        /// <summary>
        /// Field order and types must match the native struct layout, because the handle is passed
        /// by value, ref and out across the native boundary.
        /// </summary>
        public int Id;     // a texture id given by the plugin to the user for ease of identification and use
        public int Width;  // width of the video in pixels that have been created (read only)
        public int Height; // height of the video in pixels that have been created (read only)
        public Format Format; // texture format
        /// <summary>
        /// Native texture pointer of the Unity texture. A zero pointer means no texture has been
        /// set.
        /// </summary>
        public IntPtr Texture; // handle of the texture passed from Unity and the pixels set to the plugin's default colour (read only)
    }

    /// <summary>
    /// Video loaded delegate.
    /// </summary>
    /// <param name="videoHandle">Video handle for which the callback was called.</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoLoadedDelegate(VideoHandle videoHandle);

    public class Bridge
    {
        /// <summary>
        /// Base name of the native library that every DllImport below resolves against. The
        /// platform supplies the file extension.
        /// </summary>
        private const string DllName = "VideoTexturePlugin";

        /// <summary>
        /// Builds an empty handle that is not yet bound to an opened video. Id -1 marks that no
        /// plugin id has been assigned, and the texture pointer is zero.
        /// </summary>
        public static VideoHandle CreateVideoHandle()
        {
            VideoHandle handle = new VideoHandle();
            handle.Id = -1;
            handle.Width = 0;
            handle.Height = 0;
            // Argb32 matches the default that GetUnityTextureFormat falls back to.
            handle.Format = Format.Argb32;
            handle.Texture = new IntPtr(0);

            return handle;
        }

        /// <summary>
        /// Maps the plugin format to the matching Unity texture format. Unknown and any value
        /// outside the enum fall back to ARGB32, so the result is always a valid Unity format.
        /// </summary>
        public static UnityEngine.TextureFormat GetUnityTextureFormat(Format format)
        {
            switch (format)
            {
                case Format.Argb32:
                    return UnityEngine.TextureFormat.ARGB32;
                case Format.Rgba32:
                    return UnityEngine.TextureFormat.RGBA32;
                case Format.Bgra32:
                    return UnityEngine.TextureFormat.BGRA32;
                case Format.Rgb24:
                    return UnityEngine.TextureFormat.RGB24;
                case Format.Rgb565:
                    return UnityEngine.TextureFormat.RGB565;
                case Format.Argb444:
                    // The plugin's Argb444 member corresponds to Unity's ARGB4444.
                    return UnityEngine.TextureFormat.ARGB4444;
                default:
                    return UnityEngine.TextureFormat.ARGB32;
            }
        }

        /// <summary>
        /// Initializes the Video Texture Plugin.
        /// </summary>
        /// <remarks>This function is the first one that needs to be called in order to use the plugin.</remarks>
        /// <param name="arguments">Arguments passed to the underlying shared underlining library.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode Initialize(
            [MarshalAs(UnmanagedType.LPStr)]string arguments);

        /// <summary>
        /// Shutsdown the Video Texture Plugin.
        /// </summary>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode Shutdown();

        // Logging

        /// <summary>
        /// Enables logging in the Video Texture Plugin.
        /// </summary>
        /// <param name="options">Logger configuration.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode EnableLogging(
            LoggingOptions options);

        /// <summary>
        /// Enables logging in VLC.
        /// </summary>
        /// <param name="options">Logger configuration.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode EnableVlcLogging(
            LoggingOptions options);

        /// <summary>
        /// Takes a raw int rather than LogLevel. Pass the LogLevel numeric values, for example 2
        /// for Info, since 1 has no member.
        /// </summary>
        [DllImport(DllName)]
        public static extern ReturnCode SetLogLevel(
            int level);

        [DllImport(DllName)]
        public static extern void CloseLogs();

        // Open file or link

        /// <summary>
        /// Open a video file or link.
        /// </summary>
        /// <param name="input">Video input type (file, live link, video device).</param>
        /// <param name="fileName">File path / device / URL.</param>
        /// <param name="options">Options for opening the video file.</param>
        /// <param name="videoHandle">On success, handle to the open video file.</param>
        /// <param name="preload">Immediatelly dispatch the request to load the video file as to minimize delay.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode Open(
            VideoInput input,
            String fileName,
            String options,
            out VideoHandle videoHandle,
            bool preload);

        // Close video

        // The next few methods require that a video has already been opened.
        // If Open() was not called before, they will do nothing.

        /// <summary>
        /// Closes the current video and the corresponding texture is released.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode CloseVideo(
            out VideoHandle videoHandle);

        // Video state

        /// <summary>
        /// Determines whether the video is loaded.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode IsVideoLoaded(
            out VideoHandle videoHandle);

        /// <summary>
        /// Sets the texture of the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode SetTexture(
            ref VideoHandle videoHandle);

        /// <summary>
        /// Takes a raw video id and texture pointer instead of a handle. The id is the Id field of
        /// the handle returned by Open.
        /// </summary>
        [DllImport(DllName)]
        public static extern ReturnCode SetTextureStereo(
            int videoId,
            IntPtr texturePointer);

        /// <summary>
        /// The callback must be a native function pointer, for example built from a
        /// VideoLoadedDelegate, which takes the handle by value with the Cdecl convention. Keep
        /// that delegate alive while the video can still load.
        /// </summary>
        [DllImport(DllName)]
        public static extern ReturnCode SetVideoLoadedCallback(
            ref VideoHandle videoHandle,
            IntPtr callbackFunction);

        // Play video

        /// <summary>
        /// Play the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode PlayVideo(
            ref VideoHandle videoHandle);

        // Pause video

        /// <summary>
        /// Pause the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode PauseVideo(
            ref VideoHandle videoHandle);

        // Toggle playing state of video
    
        /// <summary>
        /// Toogle play/pause state of the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="playing">True if the video is now playing.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode TogglePlayVideo(
            ref VideoHandle videoHandle,
            out bool playing);

        // Play next video frame

        /// <summary>
        /// Plays the next video frame.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode PlayNextVideoFrame(
            ref VideoHandle videoHandle);

        // Check if video is playing
        //
        // The next few methods require that a video has already been opened.
        // If Open() was not called before, they will do nothing.

        /// <summary>
        /// Determine whether the video is being played.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="playing">True if the video is being played.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode IsVideoPlaying(
            ref VideoHandle videoHandle,
            out bool playing);

        // Stop video

        // The next few methods require that a video has already been opened.
        // If Open() was not called before, they will do nothing.

        /// <summary>
        /// Stop the video and return to the beginning.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode StopVideo(
            ref VideoHandle videoHandle);

        // Reset video

        [DllImport(DllName)]
        public static extern ReturnCode ResetVideo(
            ref VideoHandle videoHandle);

        // Update video

        // The next few methods require that a video has already been opened.
        // If Open() was not called before, they will do nothing.

        /// <summary>
        /// Update the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode UpdateVideo(
            ref VideoHandle videoHandle);

        // Video time

        /// <summary>
        /// Get the duration of the video in milliseconds.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode GetVideoDuration(
            ref VideoHandle videoHandle,
            out long duration);

        /// <summary>
        /// Get the current time of the playing video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="time">Current time in milliseconds.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode GetVideoTime(
            ref VideoHandle videoHandle,
            out long time);

        /// <summary>
        /// Set the video time to the specified value.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="time">Specified time in milliseconds.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode SetVideoTime(
            ref VideoHandle videoHandle,
            long time);

        /// <summary>
        /// Get the playback position in relation to the length of the playing video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="position">Normalized position from 0 to 1.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode GetVideoPosition(
            ref VideoHandle videoHandle,
            out float position);

        /// <summary>
        /// Set playback position in relation to the length of the playing video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="position">Position to which the video is set from 0 to 1.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode SetVideoPosition(
            ref VideoHandle videoHandle,
            float position);

        /// <summary>
        /// Get the frame rate of the video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="fps">Frames per second.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode GetVideoFps(
            ref VideoHandle videoHandle,
            out float fps);

        // Audio

        /// <summary>
        /// Mute.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="mute">True to mute.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode MuteVideo(
            ref VideoHandle videoHandle,
            bool mute);

        /// <summary>
        /// Toggle the mute state.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="muted">True if the video is now muted.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode ToggleMuteVideo(
            ref VideoHandle videoHandle,
            out bool muted);

        /// <summary>
        /// Determines if the audio of the video is muted.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="muted">Veriable with the current mute state.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode IsVideoMuted(
            ref VideoHandle videoHandle,
            out bool muted);

        /// <summary>
        /// Sets the volume.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="volume">Volume.</param>
        /// <param name="newVolume">New volume.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode SetVolumeForVideo(
            ref VideoHandle videoHandle,
            int volume,
            out int newVolume);

        /// <summary>
        /// Increases the volume in proportion to the set step.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="step">Step.</param>
        /// <param name="newVolume">New volume.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode IncreaseVolumeForVideo(
            ref VideoHandle videoHandle,
            int step,
            out int newVolume);

        /// <summary>
        /// Deccreases the volume in proportion to the given step.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="step">Step.</param>
        /// <param name="newVolume">New volume.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode DecreaseVolumeForVideo(
            ref VideoHandle videoHandle,
            int step,
            out int newVolume);

        /// <summary>
        /// Gets the volume of the current played video.
        /// </summary>
        /// <param name="videoHandle">Video handle.</param>
        /// <param name="volume">Volume.</param>
        /// <returns>Return code of the operation.</returns>
        [DllImport(DllName)]
        public static extern ReturnCode GetVolumeOfVideo(
            ref VideoHandle videoHandle,
            out int volume);

        // Toogle looping of video

        [DllImport(DllName)]
        public static extern ReturnCode LoopVideo(
            ref VideoHandle videoHandle,
            bool loop);

        /// <summary>
        /// The mode is passed as an int. It is the numeric value of VideoFinishedMode, from 0 for
        /// Stop to 4 for EndTime. The value is the frame, time or position that goes with the End
        /// modes.
        /// </summary>
        [DllImport(DllName)]
        public static extern ReturnCode SetVideoFinishedAction(
            ref VideoHandle videoHandle,
            int mode,
            float value);

        // Native-side render pass logic

        /// <summary>
        /// Tell us we have a new video frame, with an optional ID 
        /// </summary>
        /// <param name="videoId">Video id.</param>
        [DllImport(DllName)]
        public static extern void UnityRenderEvent(
            int videoId);

        // Logging functions (safely called from the other side)

        /// <summary>
        /// Provides the logging function for the underlying shared library.
        /// </summary>
        [DllImport(DllName)]
        public static extern void SetLoggingFunctions(
            LogFunctions functions);

        /// <summary>
        /// The VLC counterpart of SetLoggingFunctions, for routing VLC messages through the
        /// LogDelegate pointers. Unlike that method, it returns a ReturnCode.
        /// </summary>
        [DllImport(DllName)]
        public static extern ReturnCode SetVlcLoggingFunctions(
            LogFunctions functions);

        /// <summary>
        /// The native side writes the device name into the caller's buffer. GetCaptureDevices
        /// allocates 100 characters for each call.
        /// </summary>
        [DllImport(DllName)]
        private static extern ReturnCode GetVideoCaptureDeviceAt(
            int deviceIdx,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceName);

        /// <summary>
        /// Private; GetCaptureDevices is the only caller in this class, and it reads the count
        /// first and then asks for each index from 0 to count - 1.
        /// </summary>
        [DllImport(DllName)]
        private static extern ReturnCode GetVideoCaptureDeviceCount(
            out int deviceCount);

        /// <summary>
        /// Determines if a URL exists.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <returns>True if URL exists, otherwise false.</returns>
        public static bool UrlExists(
            string url)
        {
            // Sends a HEAD request, so only the status line and headers are fetched, not the body.
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only 200 counts as existing. GetResponse throws a WebException for error
                    // statuses, which the catch below turns into false.
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                // Only WebException is caught. A malformed or non-HTTP url makes the cast give
                // null or makes Create throw a different exception type, and those propagate to
                // the caller.
                return false;
            }
        }

        /// <summary>
        /// LogDebug and LogInfo both go to Debug.Log, so Unity shows them at the same severity.
        /// Only the prefix tells plugin messages apart from VLC ones.
        /// </summary>
        public static void LogDebug(
            String message)
        {
            UnityEngine.Debug.Log("VideoTexturePlugin: " + message);
        }

        public static void LogInfo(
            String message)
        {
            UnityEngine.Debug.Log("VideoTexturePlugin: " + message);
        }

        public static void LogWarning(
            String message)
        {
            UnityEngine.Debug.LogWarning("VideoTexturePlugin: " + message);
        }

        public static void LogError(
            String message)
        {
            UnityEngine.Debug.LogError("VideoTexturePlugin: " + message);
        }

        /// <summary>
        /// The "VLC: " prefix separates these messages from those of the plugin itself, which use
        /// the same Unity log calls.
        /// </summary>
        public static void LogDebugVlc(
            String message)
        {
            UnityEngine.Debug.Log("VLC: " + message);
        }

        public static void LogInfoVlc(
            String message)
        {
            UnityEngine.Debug.Log("VLC: " + message);
        }

        public static void LogWarningVlc(
            String message)
        {
            UnityEngine.Debug.LogWarning("VLC: " + message);
        }

        public static void LogErrorVlc(
            String message)
        {
            UnityEngine.Debug.LogError("VLC: " + message);
        }

        /// <summary>
        /// Returns the names of the capture devices, or a list holding only "None" when the native
        /// count call fails or no name could be read. The "None" entry is removed once at least one
        /// real name has been added, so the list is never empty.
        /// </summary>
        public static List<String> GetCaptureDevices()
        {
            Plugin.LogDebug("Getting capturing devices...");

            int count = 0;
            // "None" is seeded first so that callers always get one entry to show or pick, even on
            // failure.
            List<String> Devices = new List<String> { "None" };
            ReturnCode result = GetVideoCaptureDeviceCount(out count);
            if ((result != ReturnCode.Ok))
            {
                Plugin.LogError("Couldn't get list of capture devices.");
                return Devices;
            }

            Plugin.LogDebug("Found " + count + " devices");

            for (int i = 0; i < count; i++)
            {
                // A fresh buffer is made for each index so that a name left over from the previous
                // device cannot show through when the native side writes a shorter one.
                StringBuilder name = new StringBuilder(100);
                result = GetVideoCaptureDeviceAt(i, name);
                // The buffer is read before the result is checked. The text is only used when the
                // call returned Ok.
                var nameStr = name.ToString();

                if ((result != ReturnCode.Ok))
                {
                    Plugin.LogError("Couldn't get name of capture device '" + i + "'");
                    // A device whose name fails is skipped, not aborted, so later devices still
                    // appear, and indices in the list can then differ from native device indices.
                    continue;
                }
                else
                {
                    Plugin.LogDebug("Capture device " + i + ": " + nameStr);
                    Devices.Add(nameStr);
                }
            }

            // If count is 0, or every name lookup failed, only "None" is left and it is kept.
            if (Devices.Count > 1)
            {
                // Remove drops only the first "None", which is the seeded one at index 0. A real
                // device named "None" added later stays in the list.
                Devices.Remove("None");
            }

            return Devices;
        }
    }

    /// <summary>
    /// Delegate that will be called once the video has been opened.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    public delegate void VideoOpened(VideoTextureEventArgs e);

    /// <summary>
    /// Delegate that will be called once the video has been loaded.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    public delegate void VideoLoaded(VideoTextureEventArgs e);

    /// <summary>
    /// Delegate that will be called once the video has been closed.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    public delegate void VideoClosed(VideoTextureEventArgs e);

    /// <summary>
    /// Defines action to be invoked at the end of the video.
    /// </summary>
    [Serializable]
    public class VideoFinishedAction
    {
        /// <summary>
        /// The numeric value of this mode is what is handed to SetVideoFinishedAction as an int.
        /// </summary>
        public VideoFinishedMode mode;
        /// <summary>
        /// This is only used by the End modes. Its unit depends on the mode: a position, a frame or
        /// a time.
        /// </summary>
        public float value;
    }
}
