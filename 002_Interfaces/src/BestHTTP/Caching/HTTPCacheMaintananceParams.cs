using System;

namespace BestHTTP.Caching
{
    public sealed class HTTPCacheMaintananceParams
    {
        #region Public Properties

        /// <summary>
        /// All cache entries that older than DeleteOlder will be deleted on startup
        /// </summary>
        public TimeSpan DeleteOlder { get; private set; }

        /// <summary>
        /// On start up, least recently used cache entries(LRU) will be deleted to fit the cache size under this value
        /// </summary>
        public ulong MaxCacheSize { get; private set; }

        #endregion

        /// <summary>
        /// Both values are stored unchecked and can't be changed afterward; a new instance is
        /// needed for other limits.
        /// </summary>
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            this.DeleteOlder = deleteOlder;
            this.MaxCacheSize = maxCacheSize;
        }
    }
}
