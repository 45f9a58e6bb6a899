using System;
using System.IO;
using System.Timers;
using System.Runtime.InteropServices;
using System.ComponentModel;

using UnityEngine;

namespace VideoTexturePlugin {
    public class VideoTexture : IDisposable {
        private bool opened = false;
        private bool loaded = false;
        private bool textureCreated = false;
        private bool textureSet = false;
        private bool playing = false;

        private long duration = 0;
        private string inputName = null;

        private Texture2D texture = null;
        private Texture2D textureStereo = null;

        private VideoInput videoInput;
        private StereoMode stereoMode;

        private VideoOperation currentOperation;

        private VideoHandle videoHandle = new VideoHandle();
        private BackgroundWorker worker = new BackgroundWorker();
        private bool multiThreading = true;

        public event VideoOpened OnVideoOpened;
        public event VideoLoaded OnVideoLoaded;
        public event VideoClosed OnVideoClosed;

        private System.Diagnostics.Stopwatch stopwatch
            = new System.Diagnostics.Stopwatch();

        public VideoTexture() {
            this.videoHandle = Bridge.CreateVideoHandle();
            this.videoHandle.Format = Format.Rgb24;

            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = false;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted
                += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.OnVideoOpened += new VideoOpened(VideoTexture_OnVideoOpened);
        }

        public VideoTexture(string fileName)
            : this() {
            inputName = fileName;
        }


        private void StartWorker(Func<ReturnCode> func) {

            while (worker.IsBusy) {
                worker.CancelAsync();
            }

            stopwatch.Reset();
            stopwatch.Start();
            worker.RunWorkerAsync(new object[] { currentOperation, func });
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e) {
            // Execute the function or delegate
            object[] args = (object[])e.Argument;
            Func<ReturnCode> func = (Func<ReturnCode>)args[1];
            e.Result = new object[] { args[0], func() };
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            object[] res = (object[])e.Result;
            VideoOperation operation = (VideoOperation)res[0];
            ReturnCode rc = (ReturnCode)res[1];

            if (rc == ReturnCode.Ok) {
                switch (operation) {
                    case VideoOperation.Open:
                        opened = true;
                        break;
                    case VideoOperation.Load:
                        loaded = true;
                        break;
                    case VideoOperation.Play:
                        playing = true;
                        break;
                    case VideoOperation.Pause:
                    case VideoOperation.Stop:
                    case VideoOperation.Close:
                        playing = false;
                        break;
                    default:
                        break;
                }
            }

            switch (operation) {
                case VideoOperation.Open:
                    if (OnVideoOpened != null) {
                        OnVideoOpened(new VideoTextureEventArgs(this, rc));
                    }
                    break;
                case VideoOperation.Load:
                    if (OnVideoLoaded != null) {
                        OnVideoLoaded(new VideoTextureEventArgs(this, rc));
                    }
                    break;
                case VideoOperation.Close:
                    opened = false;
                    loaded = false;
                    textureSet = false;
                    if (OnVideoClosed != null) {
                        OnVideoClosed(new VideoTextureEventArgs(this, rc));
                    }
                    break;
                default:
                    break;
            }



            // Stop timing
            stopwatch.Stop();

            string result = "Executed " + operation + "() ";
            result += "in " + stopwatch.ElapsedMilliseconds + "ms: ";
            result += (rc == ReturnCode.Ok ? "SUCCESS" : "FAILED");

            if (rc == ReturnCode.Ok) {
                Plugin.LogDebug(result);
            } else {
                Plugin.LogError(result);
            }
        }


        // Open an input
        public void Open(VideoInput input) {
            Open(input, "", null, false);
        }

        public void Open(VideoInput input, string videoInputName) {
            Open(input, videoInputName, null, false);
        }

        public void Open(VideoInput input, string videoInputName, string options) {
            Open(input, videoInputName, options, false);
        }

        // Open a file path or a capture device as input
        public void Open(VideoInput input, string videoInputName,
            string options, bool preload) {

            ReturnCode rc;

            currentOperation = VideoOperation.Open;
            videoInput = input;

            if (multiThreading) {
                StartWorker(() => {
                    return this.OpenFunc(input, videoInputName, options, preload);
                });
            }
            else {
                rc = OpenFunc(input, videoInputName, options, preload);

                if (rc == ReturnCode.Ok) {
                    opened = true;
                    Plugin.LogDebug("Successfully opened " + Description);
                }
                else {
                    Plugin.LogError("Error opening " + Description);
                }

                if (OnVideoOpened != null) {
                    OnVideoOpened(new VideoTextureEventArgs(this, rc));
                }
            }
        }

        private ReturnCode OpenFunc(VideoInput input, string videoInputName,
            string options, bool preload) {

            if (!PerformChecksBeforeOpening(videoInputName)) {
                Plugin.LogError("Error opening " + Description);
                return ReturnCode.Failed;
            }

            if (loaded) {
                bool prevState = this.multiThreading;
                this.multiThreading = false;
                this.Close();
                this.multiThreading = prevState;
            }


            if (videoInput == VideoInput.Stereo
                && stereoMode == StereoMode.SeparateFiles) {

                string otherInputName = GetStereoInputName();
                options += " :input-slave=" + otherInputName;
            }

            return Bridge.Open(input, inputName, options, out videoHandle, preload);
        }


        private bool PerformChecksBeforeOpening(string videoInputName) {

            if (!Plugin.Initialize()) {
                Debug.LogError("Can't open input. Plugin not initialized.");
                return false;
            }

            if (!string.IsNullOrEmpty(videoInputName)) {
                inputName = videoInputName;
            }
            else {
                if (string.IsNullOrEmpty(inputName)) {
                    Debug.LogError("No name set for video input.");
                    return false;
                }
            }

            if (videoInput == VideoInput.File ||
                videoInput == VideoInput.Stereo) {

                if (!FileExists(inputName)) {
                    Debug.LogError("File '" + inputName + "' not found.");
                    return false;
                }
            }

            if (videoInput == VideoInput.Stereo
                && stereoMode == StereoMode.SeparateFiles) {

                string otherInputName = GetStereoInputName();
                if (string.IsNullOrEmpty(otherInputName)) {
                    Debug.LogError("Error finding second file for stereo video: " + otherInputName);
                    return false;
                }

                if (!FileExists(otherInputName)) {
                    Debug.LogError("Stereo video file '" + otherInputName + "' not found.");
                    return false;
                }
            }

            return true;
        }

        private bool FileExists(string fileName) {
#if UNITY_EDITOR || UNITY_STANDALONE
            if (!System.IO.File.Exists(fileName)) {
                if (!System.IO.Path.IsPathRooted(fileName)) {
                    string dir = System.IO.Directory.GetCurrentDirectory();
                    Plugin.LogError(
                        "File '" + fileName + "' not found in '" + dir + "'.");
                }
                else {
                    Plugin.LogError(
                        "File '" + fileName + "' not found.");
                }
                return false;
            }
#endif
            return true;
        }


        private void VideoTexture_OnVideoOpened(VideoTextureEventArgs e) {
        }


        // Update the last video frame, if needed
        public bool Update() {

            if (!IsLoaded()) {
                return false;
            }

            return (ReturnCode.Ok == Bridge.UpdateVideo(ref videoHandle));
        }

        // Create texture with the video dimensions
        public bool CreateTexture() {
            return CreateTexture(0, 0);
        }

        public bool CreateTexture(int width, int height) {

            try {
                // Create texture
                TextureFormat format = Bridge.GetUnityTextureFormat(videoHandle.Format);

                if (width == 0) { width = videoHandle.Width; }
                if (height == 0) { height = videoHandle.Height; }

                if (textureCreated) {
                    // Texture already created, but dimensions might be different
                    if (width != texture.width || height != texture.height) {
                        Plugin.LogInfo("Texture dimensions for " + Description
                            + " changed: " + texture.width + "x" + texture.height
                            + " => " + width + "x" + height);
                        texture.Resize(width, height);
                        texture.Apply();

                        if (videoInput == VideoInput.Stereo
                            && stereoMode == StereoMode.SeparateFiles) {

                            if (textureStereo == null) {
                                textureStereo = new Texture2D(width, height,
                                    format, false);
                                if (textureStereo == null) {
                                    throw new Exception("Creating stereo texture failed.");
                                }

                                Plugin.LogDebug("Stereo texture for " + Description + " created (" +
                                    width + "x" + height + ", " + format.ToString() + ")");
                            }
                            else {
                                textureStereo.Resize(width, height);
                                textureStereo.Apply();
                            }
                        }
                    }
                    else {
                        // Texture is already created. Nothing to do.
                        Plugin.LogDebug("Texture for " + Description + " already created.");
                    }
                }
                else {
                    // Create texture from video dimensions
                    texture = new Texture2D(width, height, format, false);
                    if (texture == null) {
                        throw new Exception("Creating texture failed.");
                    }

                    Plugin.LogDebug("Texture for " + Description + " created (" +
                        width + "x" + height + ", " + format.ToString() + ")");

                    // Pass texture pointer to the video plugin
                    videoHandle.Texture = texture.GetNativeTexturePtr();

                    if (videoInput == VideoInput.Stereo
                        && stereoMode == StereoMode.SeparateFiles) {

                        textureStereo = new Texture2D(width, height, format, false);
                        if (textureStereo == null) {
                            throw new Exception("Creating stereo texture failed.");
                        }

                        Plugin.LogDebug("Stereo texture for " + Description + " created (" +
                            width + "x" + height + ", " + format.ToString() + ")");
                    }

                    textureCreated = true;
                }
            } catch (Exception e) {
                Plugin.LogError("Error creating texture for " + Description + ": " +
                    e.Message);
                textureCreated = false;
            }



            // Set texture in video plugin if a video has been opened and no texture has been
            // set before. That is, only do it once.
            if (textureCreated && opened && !textureSet) {
                SetTexture();
            }

            return textureCreated;
        }

        // Pass texture pointer to the video plugin
        public bool SetTexture() {

            if (opened && !textureSet) {
                try {

                    if (!textureCreated) {
                        bool success = CreateTexture();

                        if (!success) {
                            throw new Exception("Error setting texture for "
                                + Description + ": Texture not created.");
                        }
                    }

                    // Pass texture pointer to the video plugin
                    videoHandle.Texture = texture.GetNativeTexturePtr();

                    ReturnCode rc = Bridge.SetTexture(ref videoHandle);
                    if (rc != ReturnCode.Ok) {
                        throw new Exception("Error setting texture for " + Description);

                    }
                    else {
                        Plugin.LogDebug("Texture set for " + Description);
                    }

                    if (IsStereo && stereoMode == StereoMode.SeparateFiles) {

                        IntPtr textureStereoPtr = textureStereo.GetNativeTexturePtr();
                        rc = Bridge.SetTextureStereo(videoHandle.Id, textureStereoPtr);
                        if (rc != ReturnCode.Ok) {
                            throw new Exception("Error setting stereo texture for "
                                + Description);

                        }
                        else {
                            Plugin.LogDebug("Stereo texture set for " + Description);
                        }
                    }


                    textureSet = true;

                } catch (Exception e) {
                    Plugin.LogError(e.Message);
                    textureSet = false;
                }
            }

            return textureSet;
        }


        // Toggle play/pause for a video
        public void TogglePlay() {
            ReturnCode rc;

            currentOperation = VideoOperation.TogglePlay;

            if (multiThreading) {
                StartWorker(() => {
                    return Bridge.TogglePlayVideo(ref this.videoHandle, out this.playing);
                });
            }
            else {
                rc = Bridge.TogglePlayVideo(ref videoHandle, out playing);

                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error playing/pausing " + Description);
                }

                if (playing) {
                    Plugin.LogDebug(Description + " resumed.");
                }
                else {
                    Plugin.LogDebug(Description + " paused.");
                }
            }
        }

        // Starts to play a paused video
        public void Play() {
            ReturnCode rc;

            currentOperation = VideoOperation.Play;

            if (multiThreading) {
                StartWorker(() => {
                    return Bridge.PlayVideo(ref this.videoHandle);
                });
            }
            else {
                rc = Bridge.PlayVideo(ref videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error playing " + Description);
                    playing = false;
                    return;
                }

                playing = true;
                Plugin.LogDebug(Description + " resumed.");
            }
        }

        // Pauses a playing video
        public void Pause() {
            ReturnCode rc;

            currentOperation = VideoOperation.Pause;

            if (multiThreading) {
                StartWorker(() => {
                    return Bridge.PauseVideo(ref this.videoHandle);
                });
            }
            else {
                rc = Bridge.PauseVideo(ref videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error pausing " + Description);
                    return;
                }

                Plugin.LogDebug(Description + " paused");
            }
        }

        // Check if a video is playing
        public bool IsPlaying() {
            if (IsLoaded()) {
                ReturnCode rc = Bridge.IsVideoPlaying(ref videoHandle, out playing);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error getting play status for " + Description);
                }
            }

            return playing;
        }

        // Stop a video (pause and rewind to start)
        public void Stop() {
            ReturnCode rc;

            currentOperation = VideoOperation.Stop;

            if (multiThreading) {
                StartWorker(() => {
                    return Bridge.StopVideo(ref this.videoHandle);
                });
            }
            else {
                rc = Bridge.StopVideo(ref videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error stopping " + Description);
                }

                Plugin.LogDebug(Description + " stopped.");
            }
        }

        public void Reset() {
            ReturnCode rc;

            currentOperation = VideoOperation.Stop;

            if (multiThreading) {
                StartWorker(() => {
                    return Bridge.ResetVideo(ref this.videoHandle);
                });
            }
            else {
                rc = Bridge.ResetVideo(ref videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error resetting " + Description);
                }

                Plugin.LogDebug(Description + " reset.");
            }
        }

        // Close a previously opened video input
        public void Close() {
            ReturnCode rc;

            textureSet = false;
            loaded = false;

            if (multiThreading) {
                currentOperation = VideoOperation.Close;
                StartWorker(() => {
                    return Bridge.CloseVideo(out this.videoHandle);
                });
            }
            else {
                rc = Bridge.CloseVideo(out videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error closing " + Description);
                }
                else {
                    Plugin.LogDebug(Description + " closed.");
                }

                if (OnVideoClosed != null) {
                    OnVideoClosed(new VideoTextureEventArgs(this, rc));
                }
            }
        }


        // Get relative position of playback in range [0..1]
        public float GetPosition() {

            float ratio = 0.0f;

            ReturnCode rc = Bridge.GetVideoPosition(ref videoHandle, out ratio);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error getting position for " + Description);
            }

            return ratio;
        }

        // Set relative position of playback for a video
        public bool SetPosition(float position) {

            if (IsLoaded()) {
                ReturnCode rc = Bridge.SetVideoPosition(ref videoHandle, position);

                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error setting position for " + Description);
                    return false;
                }
                else {
                    return true;
                }
            }

            return false;
        }


        public long GetDuration() {
            return duration;
        }

        // Set volume for a video in a range from [0 - 100]
        public int SetVolume(int volume) {

            Int32 val = 0;
            ReturnCode rc = Bridge.SetVolumeForVideo(ref videoHandle, volume, out val);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error setting volume for " + Description);
            }

            return val;
        }

        // Increase volume for a video by a small amount
        public int IncreaseVolume() {
            return IncreaseVolume(5);
        }

        // Increase volume for a video by the given step
        public int IncreaseVolume(int step) {

            Int32 val = 0;
            ReturnCode rc = Bridge.IncreaseVolumeForVideo(ref videoHandle, step, out val);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error increasing volume for " + Description);
            }

            return val;
        }

        public int DecreaseVolume() {
            return DecreaseVolume(5);
        }

        public int DecreaseVolume(int step) {

            Int32 val = 0;
            ReturnCode rc = Bridge.DecreaseVolumeForVideo(ref videoHandle, step, out val);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error decreasing volume for " + Description);
            }

            return val;
        }

        public int GetVolume() {
            if (!IsLoaded()) {
                return -1;
            }

            Int32 volume = -1;
            ReturnCode rc = Bridge.GetVolumeOfVideo(ref videoHandle, out volume);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error getting volume for " + Description);
                return -1;
            }

            return volume;
        }

        // Mute a video
        public bool Mute(bool mute) {

            if (!IsLoaded()) {
                return false;
            }

            ReturnCode rc = Bridge.MuteVideo(ref videoHandle, mute);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error muting " + Description);
                return false;
            }

            return true;
        }

        public bool ToggleMute() {
            if (!IsLoaded()) {
                return false;
            }
            bool mute = false;
            ReturnCode rc = Bridge.ToggleMuteVideo(ref videoHandle, out mute);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error toggle muting for " + Description);
                return false;
            }

            if (mute) {
                Plugin.LogDebug(Description + " muted.");
            }
            else {
                Plugin.LogDebug(Description + " unmuted.");
            }

            return mute;
        }


        // Check if currently muted
        public bool IsMuted() {
            if (!IsLoaded()) {
                return false;
            }

            Boolean mute;
            ReturnCode rc = Bridge.IsVideoMuted(ref videoHandle, out mute);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error querying mute status for " + Description);
                return false;
            }

            return mute;
        }

        // Get fps for a video
        public float GetFps() {

            float fps = 0.0f;

            if (!IsLoaded()) {
                return fps;
            }

            ReturnCode rc = Bridge.GetVideoFps(ref videoHandle, out fps);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error querying FPS for " + Description);
            }

            return fps;
        }

        // Get time for a video
        public long GetTime() {

            long time = 0;

            if (!IsLoaded()) {
                return time;
            }

            ReturnCode rc = Bridge.GetVideoTime(ref videoHandle, out time);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error querying current time of " + Description);
            }

            return time;
        }

        // Set time for a video
        public bool SetTime(long time) {

            if (!IsLoaded()) {
                return false;
            }

            ReturnCode rc = Bridge.SetVideoTime(ref videoHandle, time);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error setting time for " + Description);
                return false;
            }

            return true;
        }

        // Get current playback time of video input in string format (HH:mm:ss)
        // Beware: using this function triggers garbage collection due to string
        // concatenation
        public string GetCurrentTimeString() {
            return GetCurrentTimeString(-1.0f);
        }

        public string GetCurrentTimeString(float position) {

            double millis = 0.0;

            if (duration > 0) {
                if (position == -1.0f) {
                    position = GetPosition();
                }

                millis = duration * position;
            }
            else {
                millis = GetTime();
            }

            return TimeStringFromMillis(millis);
        }

        // Get a time string from the given timestamp in milliseconds
        // Beware: using this function triggers garbage collection due to string
        // concatenation
        public string TimeStringFromMillis(double millis) {

            TimeSpan ts = TimeSpan.FromMilliseconds(millis);
            string curr = "";
            if (ts.Hours > 0) {
                curr += ts.Hours.ToString("00") + ":";
            }
            curr += ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");

            return curr;
        }

        // Get frame number of video for the current time
        public long GetFrameNumber() {

            double t = GetTime() / 1000.0;
            double fps = GetFps();
            return (long)(fps * t);
        }

        // Get video width
        public int GetWidth() {
            return videoHandle.Width;
        }

        // Get video height
        public int GetHeight() {
            return videoHandle.Height;
        }

        // Width divided by height
        public float GetAspectRatio() {
            if (IsLoaded()) {
                return ((float)videoHandle.Width / (float)videoHandle.Height);
            }

            return 1.0f;
        }

        // Height divided by width
        public float GetInvAspectRatio() {
            if (IsLoaded()) {
                return ((float)videoHandle.Height / (float)videoHandle.Width);
            }

            return 1.0f;
        }

        // Get video Id
        public int GetId() {
            return videoHandle.Id;
        }

        public TextureFormat GetFormat() {
            return Bridge.GetUnityTextureFormat(videoHandle.Format);
        }

        public Texture2D GetTexture() {
            return texture;
        }

        public Texture2D GetStereoTexture() {
            return textureStereo;
        }

        // Check if video is loaded
        public bool IsLoaded() {
            if (loaded == false) {
                ReturnCode rc = Bridge.IsVideoLoaded(out videoHandle);
                if (rc == ReturnCode.Ok) {
                    loaded = true;

                    // Store duration time because it might not be available at all
                    // times (e.g. for network streams)
                    if (videoInput != VideoInput.Device) {
                        rc = Bridge.GetVideoDuration(ref videoHandle, out duration);
                        if (rc != ReturnCode.Ok) {
                            Plugin.LogWarning("Querying duration of " + Description + " failed.");
                        }
                    }

                    Plugin.LogDebug(Description + " was loaded (Duration:" +
                                           TimeStringFromMillis(duration) +
                                           " / Fps:" + GetFps() + ").");

                    // Create texture with the video dimensions
                    CreateTexture();

                    if (OnVideoLoaded != null) {
                        OnVideoLoaded(new VideoTextureEventArgs(this, ReturnCode.Ok));
                    }
                }
            }

            return loaded;
        }


        private void SetVideoLoadedCallback() {
            VideoLoadedDelegate func = (VideoLoadedDelegate)VideoLoadedCallback;
            IntPtr funcPtr = Marshal.GetFunctionPointerForDelegate(func);

            ReturnCode rc = Bridge.SetVideoLoadedCallback(ref videoHandle, funcPtr);
            if (rc == ReturnCode.Ok) {
                Plugin.LogDebug("VideoLoadedCallback set for " + Description);
            }
            else {
                Plugin.LogError("Error setting VideoLoadedCallback set for " + Description);
            }
        }


        private void VideoLoadedCallback(VideoHandle videoInfo) {
            // We know the video dimensions now
            loaded = true;

            videoHandle.Width = videoInfo.Width;
            videoHandle.Height = videoInfo.Height;
            videoHandle.Format = videoInfo.Format;

            Plugin.LogDebug(Description + " was loaded.");

            // Store duration time because it might not be available at all
            // times (e.g. for network streams)
            if (videoInput != VideoInput.Device) {
                ReturnCode rc = Bridge.GetVideoDuration(ref videoHandle, out duration);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogWarning("Querying duration of " + Description + " failed.");
                }
                else {
                    Plugin.LogDebug("Duration of " + Description + ": " + GetCurrentTimeString(1.0f));
                    Plugin.LogDebug("FPS of " + Description + ": " + GetFps());
                }
            }

            if (OnVideoLoaded != null) {
                OnVideoLoaded(new VideoTextureEventArgs(this, ReturnCode.Ok));
            }
        }


        public bool IsOpen {
            get { return opened; }
        }

        public string InputName {
            get { return inputName; }
        }

        public string Description {
            get { return videoInput.ToString() + " " + inputName; }
        }


        public bool TextureCreated {
            get { return textureCreated; }
        }

        public bool TextureSet {
            get { return textureSet; }
        }

        public bool LoopVideo(bool loop) {

            if (!IsLoaded()) {
                return false;
            }

            ReturnCode rc = Bridge.LoopVideo(ref videoHandle, loop);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error setting loop for " + Description);
                return false;
            }

            return true;
        }


        public bool SetVideoFinishedAction(VideoFinishedAction action) {

            if (!IsLoaded()) {
                return false;
            }

            ReturnCode rc = Bridge.SetVideoFinishedAction(ref videoHandle, (Int32)action.mode, action.value);

            if (rc != ReturnCode.Ok) {
                Plugin.LogError("Error setting video finished action for " + Description);
                return false;
            }

            return true;
        }


        private string GetStereoInputName() {
            if (inputName.Contains("left")) {
                return inputName.Replace("left", "right");
            }
            else if (inputName.Contains("right")) {
                string result = inputName;
                inputName = inputName.Replace("right", "left");
                return result;
            }

            Plugin.LogError(
                "Stereo video filename doesn't contain 'left' or 'right': " + inputName);

            return "";
        }

        public bool IsStereo {
            get { return (videoInput == VideoInput.Stereo); }
        }

        public StereoMode StereoMode {
            get { return stereoMode; }
            set { stereoMode = value; }
        }

        public VideoInput VideoInput {
            get { return videoInput; }
            set { videoInput = value; }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool dispose) {
            if (dispose) {
                Debug.Log("Disposing video: " + inputName);
                ReturnCode rc = Bridge.CloseVideo(out videoHandle);
                if (rc != ReturnCode.Ok) {
                    Plugin.LogError("Error unloading " + Description);
                    return;
                }
                else {
                    Plugin.LogDebug(Description + " unloaded.");
                }
            }
        }


    }

}
