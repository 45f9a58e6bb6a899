/*
 * Connects a libvlc player to a pool of unmanaged picture buffers. The constructor registers the
 * callbacks. OnFormat answers VLC's format query and allocates the pool. OnLock hands VLC a buffer
 * with its plane pointers, and OnDisplay queues the finished picture and passes it to the frame
 * callback. The main thread polls HasRenderFrame, calls NextDisplayFrame and reads
 * GetDisplayFrame. The free, ready and display slots are shared between VLC's threads and the main
 * thread under _sync.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using VLCTexture.Declarations;
using VLCTexture.Declarations.Enums;
using VLCTexture.Declarations.Structures;

namespace VLCTexture.Implementations.Rendering
{
    /// <summary>
    /// Has VLC decode into a small pool of unmanaged picture buffers, each one picture of the
    /// chosen format with its planes back to back (for I420: w·h luma, then the two chroma planes,
    /// w·h·1.5 bytes in all). Displayed pictures are queued; the main thread takes the next one
    /// with NextDisplayFrame and reads it through GetDisplayFrame until its next call. The queue
    /// keeps the newest few pictures and drops older ones when the reader falls behind.
    /// </summary>
    public class MemoryRendererEx : DisposableBase, IMemoryRendererEx
    {
        /// <summary>
        /// OnFormat allocates this many buffers for each format and returns the count to VLC.
        /// </summary>
        private const int PoolSize = 6;
        /// <summary>
        /// With 6 buffers, 3 queued and 1 on display still leave 2 free for VLC to decode into.
        /// </summary>
        private const int MaxQueued = 3;

        private readonly object _sync = new object();
        private readonly IntPtr _player;

        // Kept in fields so the delegates live as long as VLC may call them.
        private readonly LibVlcMethods.VideoFormatCallback _formatCallback;
        private readonly LibVlcMethods.VideoCleanupCallback _cleanupCallback;
        private readonly LibVlcMethods.VideoLockCallback _lockCallback;
        private readonly LibVlcMethods.VideoUnlockCallback _unlockCallback;
        private readonly LibVlcMethods.VideoDisplayCallback _displayCallback;

        /// <summary>
        /// When null, OnFormat keeps the offered format unchanged.
        /// </summary>
        private Func<BitmapFormat, BitmapFormat> _setupCallback;
        private Action<Exception> _exceptionHandler;
        private Action<PlanarFrame> _frameCallback;

        private BitmapFormat _format;
        /// <summary>
        /// Buffers of the current format only; OnDisplay and Release use membership here to ignore
        /// pointers from a retired pool.
        /// </summary>
        private readonly List<IntPtr> _allBuffers = new List<IntPtr>();
        private readonly Queue<IntPtr> _freeBuffers = new Queue<IntPtr>();
        /// <summary>
        /// Displayed pictures in display order, oldest first.
        /// </summary>
        private readonly Queue<IntPtr> _readyBuffers = new Queue<IntPtr>();
        /// <summary>
        /// Pools replaced by a later OnFormat, kept until Dispose.
        /// </summary>
        private readonly List<IntPtr> _retiredBuffers = new List<IntPtr>();
        /// <summary>
        /// Held by neither queue, so OnLock takes it only when nothing is free or queued.
        /// </summary>
        private IntPtr _displayFrame = IntPtr.Zero;

        public MemoryRendererEx(IntPtr player)
        {
            _player = player;
            _formatCallback = OnFormat;
            _cleanupCallback = OnCleanup;
            _lockCallback = OnLock;
            _unlockCallback = OnUnlock;
            _displayCallback = OnDisplay;
            LibVlcMethods.libvlc_video_set_format_callbacks(_player, _formatCallback, _cleanupCallback);
            // The opaque pointer is zero because the callbacks reach their state through this
            // instance's fields.
            LibVlcMethods.libvlc_video_set_callbacks(_player, _lockCallback, _unlockCallback, _displayCallback, IntPtr.Zero);
        }

        public void SetFormatSetupCallback(Func<BitmapFormat, BitmapFormat> setupCallback)
        {
            _setupCallback = setupCallback;
        }

        public void SetExceptionHandler(Action<Exception> handler)
        {
            _exceptionHandler = handler;
        }

        public void SetCallback(Action<PlanarFrame> callback)
        {
            _frameCallback = callback;
        }

        /// <summary>True when a displayed picture is waiting for NextDisplayFrame.</summary>
        public bool HasRenderFrame()
        {
            lock (_sync) return _readyBuffers.Count > 0;
        }

        /// <summary>Gives the current display frame back to the pool and takes the oldest queued one.</summary>
        public void NextDisplayFrame()
        {
            lock (_sync)
            {
                if (_readyBuffers.Count == 0)
                    return;
                // On the first call _displayFrame is IntPtr.Zero, which Release skips.
                Release(_displayFrame);
                _displayFrame = _readyBuffers.Dequeue();
            }
        }

        /// <summary>The picture taken by the last NextDisplayFrame, or IntPtr.Zero.</summary>
        public IntPtr GetDisplayFrame()
        {
            lock (_sync) return _displayFrame;
        }

        private uint OnFormat(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, IntPtr pitches, IntPtr lines)
        {
            try
            {
                var offered = new BitmapFormat((int)width, (int)height, ChromaType.I420);
                var format = _setupCallback != null ? _setupCallback(offered) : offered;

                // Padded or cut to exactly four ASCII bytes, the size of VLC's chroma field.
                var code = Encoding.ASCII.GetBytes(format.ChromaCode.PadRight(4).Substring(0, 4));
                Marshal.Copy(code, 0, chroma, 4);
                width = (uint)format.Width;
                height = (uint)format.Height;
                for (int i = 0; i < format.Planes; i++)
                {
                    // Both arrays hold one 32-bit value per plane, hence the 4-byte stride.
                    Marshal.WriteInt32(pitches, i * 4, format.Pitches[i]);
                    Marshal.WriteInt32(lines, i * 4, format.Lines[i]);
                }

                lock (_sync)
                {
                    // Retiring first keeps buffers of the old size out of the new free queue.
                    RetireBuffers();
                    _format = format;
                    for (int i = 0; i < PoolSize; i++)
                    {
                        // At least one byte is allocated, even for a zero-sized format.
                        var buffer = Marshal.AllocHGlobal(Math.Max(format.ImageSize, 1));
                        _allBuffers.Add(buffer);
                        _freeBuffers.Enqueue(buffer);
                    }
                }
                return PoolSize;
            }
            catch (Exception e)
            {
                OnException(e);
                // A count of 0 tells VLC no buffers were set up.
                return 0;
            }
        }

        private void OnCleanup(IntPtr opaque)
        {
        }

        private IntPtr OnLock(IntPtr opaque, IntPtr planes)
        {
            IntPtr buffer;
            lock (_sync)
            {
                // Prefers a free buffer, then drops the oldest queued picture, and as a last
                // resort reuses the last buffer of the pool.
                if (_freeBuffers.Count > 0)
                    buffer = _freeBuffers.Dequeue();
                else if (_readyBuffers.Count > 0)
                    buffer = _readyBuffers.Dequeue();
                else
                    buffer = _allBuffers[_allBuffers.Count - 1];
            }

            var offset = 0;
            for (int i = 0; i < _format.Planes; i++)
            {
                // Planes lie back to back; for 640x480 I420 they start at offsets 0, 307200 and
                // 384000.
                Marshal.WriteIntPtr(planes, i * IntPtr.Size, new IntPtr(buffer.ToInt64() + offset));
                offset += _format.PlaneSizes[i];
            }
            return buffer;
        }

        private void OnUnlock(IntPtr opaque, IntPtr picture, IntPtr planes)
        {
        }

        private void OnDisplay(IntPtr opaque, IntPtr picture)
        {
            BitmapFormat format;
            lock (_sync)
            {
                format = _format;
                // A picture locked before a format change belongs to a retired pool and is not
                // queued.
                if (!_allBuffers.Contains(picture))
                    return;
                _readyBuffers.Enqueue(picture);
                // Anything beyond MaxQueued goes back to the free queue, so a slow reader sees
                // only the newest pictures.
                while (_readyBuffers.Count > MaxQueued)
                    Release(_readyBuffers.Dequeue());
            }

            // Copied to a local so a concurrent SetCallback cannot change the delegate between the
            // null check and the call.
            var callback = _frameCallback;
            if (callback == null)
                return;
            try
            {
                var planePointers = new IntPtr[format.Planes];
                var offset = 0;
                for (int i = 0; i < format.Planes; i++)
                {
                    planePointers[i] = new IntPtr(picture.ToInt64() + offset);
                    offset += format.PlaneSizes[i];
                }
                // A cloned array, so the callback cannot alter the plane sizes the renderer keeps
                // using.
                callback(new PlanarFrame(planePointers, (int[])format.PlaneSizes.Clone()));
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        // Caller holds _sync.
        private void Release(IntPtr buffer)
        {
            // The checks keep a buffer from being queued twice and keep retired buffers out of the
            // pool.
            if (buffer != IntPtr.Zero && _allBuffers.Contains(buffer) && !_freeBuffers.Contains(buffer))
                _freeBuffers.Enqueue(buffer);
        }

        // Caller holds _sync. Old buffers may still be read by the main thread, so they are freed
        // only on Dispose.
        private void RetireBuffers()
        {
            _retiredBuffers.AddRange(_allBuffers);
            _allBuffers.Clear();
            _freeBuffers.Clear();
            _readyBuffers.Clear();
        }

        private void OnException(Exception e)
        {
            var handler = _exceptionHandler;
            if (handler != null)
                handler(e);
        }

        protected override void Dispose(bool disposing)
        {
            lock (_sync)
            {
                // Moves the live pool to the retired list so the loop below frees every buffer
                // ever allocated; clearing _displayFrame makes GetDisplayFrame return IntPtr.Zero
                // afterwards.
                RetireBuffers();
                _displayFrame = IntPtr.Zero;
                foreach (var buffer in _retiredBuffers)
                    Marshal.FreeHGlobal(buffer);
                _retiredBuffers.Clear();
            }
        }
    }
}
