using UnityEngine;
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
