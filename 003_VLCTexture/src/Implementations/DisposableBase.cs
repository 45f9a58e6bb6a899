/*
 * Base for the dispose pattern: subclasses implement Dispose(bool), which the public Dispose calls
 * with true and the finalizer calls with false, and the volatile flag keeps either path from
 * running it twice.
 */
using System;
using System.Runtime.ConstrainedExecution;

namespace VLCTexture.Implementations
{
    public abstract class DisposableBase : CriticalFinalizerObject, IDisposable
    {
        private volatile bool _mIsDisposed;

        #region Dispose-related stuff

        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            if (!_mIsDisposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                _mIsDisposed = true;
            }
        }

        ~DisposableBase()
        {
            if (!_mIsDisposed)
            {
                Dispose(false);
                _mIsDisposed = true;
            }
        }

        /// <summary>
        /// Subclasses call this at member entry to throw ObjectDisposedException after disposal.
        /// </summary>
        protected void VerifyObjectNotDisposed()
        {
            if (_mIsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        #endregion
    }   
}
