// Stand-in for the Unity engine (not the real engine): audio, movie and asset-bundle types that keep state and play nothing.
using System;
using System.Diagnostics;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    /// <summary>Sound data is not decoded; length = samples / frequency.</summary>
    public class AudioClip : Object
    {
        public AudioClip() { }

        public int samples { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    /// <summary>
    /// Plays nothing. isPlaying is true after Play until Stop or Pause, and also turns false when a non-looping
    /// clip of known length (length &gt; 0) has run to its end: time advances with the wall clock times pitch.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private readonly Stopwatch _clock = new Stopwatch();
        private float _timeAtStart;
        private bool _playing;
        private bool _paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }

        private float RawTime => _timeAtStart + (float)_clock.Elapsed.TotalSeconds * Math.Abs(pitch);

        private bool ReachedEnd => !loop && clip != null && clip.length > 0f && RawTime >= clip.length;

        public bool isPlaying => _playing && !ReachedEnd;

        /// <summary>Where Play starts (or, while playing, goes on) from, in seconds.</summary>
        public float time
        {
            set
            {
                _timeAtStart = Math.Max(0f, value);
                if (_clock.IsRunning) _clock.Restart(); else _clock.Reset();
            }
        }

        /// <summary>Resumes a paused source; otherwise starts from <see cref="time"/> (from 0 when playing or finished).</summary>
        public void Play()
        {
            if (!_paused && (_playing || ReachedEnd)) _timeAtStart = 0f;
            _clock.Reset();
            _clock.Start();
            _paused = false;
            _playing = true;
        }

        /// <summary>Accepted and ignored; isPlaying is not changed.</summary>
        public void PlayOneShot(AudioClip clip) { }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _clock.Reset();
            _timeAtStart = 0f;
        }

        public void Pause()
        {
            if (!_playing) return;
            _timeAtStart = RawTime;
            _clock.Reset();
            _playing = false;
            _paused = true;
        }
    }

    /// <summary>
    /// Movie playback state only; no frames. isReadyToPlay is true. A YUV4MPEG2 (.y4m) file gives the picture size and
    /// the duration (its frame count at its frame rate, as the VideoTexture stand-in reads it); other data: duration -1.
    /// isPlaying turns false when a non-looping movie of known duration has run to its end on the wall clock.
    /// </summary>
    public class MovieTexture : Texture
    {
        private readonly Stopwatch _clock = new Stopwatch();

        public MovieTexture() { }

        public AudioClip audioClip { get; internal set; }
        public float duration { get; internal set; } = -1f;
        public bool isPlaying => _clock.IsRunning && !ReachedEnd;
        public bool isReadyToPlay => true;
        public bool loop { get; set; }

        private bool ReachedEnd => !loop && duration > 0f && _clock.Elapsed.TotalSeconds >= duration;

        /// <summary>Resumes a paused movie; a finished one starts again.</summary>
        public void Play() { if (ReachedEnd) _clock.Reset(); _clock.Start(); }
        public void Pause() { _clock.Stop(); }
        public void Stop() { _clock.Reset(); }

        internal static MovieTexture Read(byte[] d, string name)
        {
            var movie = new MovieTexture { name = name };
            int end = Array.IndexOf(d, (byte)'\n');
            if (end < 9 || Encoding.ASCII.GetString(d, 0, 9) != "YUV4MPEG2") return movie;
            int num = 25, den = 1, halves = 3;   // bytes a pixel, doubled: 4:2:0 unless the C tag says otherwise
            foreach (string p in Encoding.ASCII.GetString(d, 0, end).Split(' '))
                if (p.StartsWith("W")) movie.m_width = int.Parse(p.Substring(1));
                else if (p.StartsWith("H")) movie.m_height = int.Parse(p.Substring(1));
                else if (p.StartsWith("F")) { num = int.Parse(p.Substring(1, p.IndexOf(':') - 1)); den = int.Parse(p.Substring(p.IndexOf(':') + 1)); }
                else if (p.StartsWith("C")) halves = p.StartsWith("Cmono") ? 2 : p.StartsWith("C444alpha") ? 8 : p.StartsWith("C444") ? 6 : p.StartsWith("C422") ? 4 : 3;
            movie.duration = (d.Length - end - 1) / (6 + movie.m_width * movie.m_height * halves / 2) * (float)den / num;   // "FRAME\n" and the pixels
            return movie;
        }
    }

    /// <summary>A bundle here is a text file naming the primitive of its main asset (as a .prefab file does for Resources);
    /// the asset stays inactive. Other data is no bundle: null. LoadFromFileAsync finishes at once with assetBundle null.</summary>
    public class AssetBundle : Object
    {
        private GameObject _mainAsset;

        internal AssetBundle() { }

        public Object mainAsset => _mainAsset;

        internal static AssetBundle Read(byte[] data, string name)
        {
            if (!Enum.TryParse(TextAsset.DecodeUtf8(data).Trim(), out PrimitiveType type)) return null;
            return new AssetBundle { _mainAsset = Resources.InactivePrimitive(type, name), name = name };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(null);

        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest();

        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() { }
        public Object[] allAssets { get; } = new Object[0];
    }
}
