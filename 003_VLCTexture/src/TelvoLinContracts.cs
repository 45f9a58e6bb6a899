using System;
using UnityEngine;
using VLCTexture.Declarations.Structures;
using VLCTexture.Plugin.States;

namespace VLCTexture
{
    public delegate void TextureCreatedEventHandler(Texture2D texture);
    public delegate void MediaEndedEventHandler();
    public delegate void BufferedEventHandler(float newPosition);
    public delegate void OpeningEventHandler();
    public delegate void PlayingEventHandler();
    public delegate void StoppedEventHandler();
    public delegate void PausedEventHandler();
    public delegate void ErrorEventHandler(string message);
    public delegate void ChangedMovieStateHandler(MovieStateType newState, MovieStateType oldState);

    /// <summary>Told each time a texture holding the latest video frame is ready.</summary>
    public interface ITextureListener
    {
        void OnTextureCreated(Texture2D texture2D);
    }

    /// <summary>The public surface of the VLC movie player component.</summary>
    public interface ITelvoLin
    {
        event TextureCreatedEventHandler TextureCreated;
        event MediaEndedEventHandler MediaEnded;
        event BufferedEventHandler Buffered;
        event OpeningEventHandler Opening;
        event PlayingEventHandler Playing;
        event StoppedEventHandler Stopped;
        event PausedEventHandler Paused;
        event ErrorEventHandler Error;
        event ChangedMovieStateHandler MovieStateChanged;

        int FPS { get; }
        bool Mute { get; set; }
        Int64 Duration { get; }
        float Position { get; set; }
        float PlaybackRate { get; set; }
        VideoSize VideoSize { get; }
        Int32 Volume { get; set; }
        Texture2D Texture { get; }
        bool Loop { get; set; }
        MovieStateType MovieState { get; }
        bool MovieStartedAndNotFinished { get; }
        Int32 Teletext { get; set; }

        void SetUrl(String movieUrl);
        void Play();
        void Stop();
        void Pause();
        void ToggleTeletext();
        void ShutDown();
        void SetAndroidSurface(AndroidJavaObject surface, Int32 w, Int32 h);
    }
}

namespace VLCTexture
{
    /// <summary>
    /// A queue that VLC's threads fill while the main thread empties it; every call takes a lock.
    /// </summary>
    public class SyncQueue<T>
    {
        private readonly System.Collections.Generic.Queue<T> _queue = new System.Collections.Generic.Queue<T>();

        public int Count
        {
            get { lock (_queue) return _queue.Count; }
        }

        public void Enqueue(T item)
        {
            lock (_queue) _queue.Enqueue(item);
        }

        public T Dequeue()
        {
            lock (_queue) return _queue.Dequeue();
        }

        public void Clear()
        {
            lock (_queue) _queue.Clear();
        }
    }
}
