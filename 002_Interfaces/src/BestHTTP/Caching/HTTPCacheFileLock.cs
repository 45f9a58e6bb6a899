/*
 * Hands out one shared lock object per cache Uri for callers to lock on, with SyncRoot guarding
 * the dictionary itself.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
	internal sealed class HTTPCacheFileLock
	{
		private static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
		private static object SyncRoot = new object();

		internal static object Acquire(Uri uri)
		{
			lock(SyncRoot)
			{
				object lockRef;
				// A later Acquire after Remove or Clear gets a fresh object.
				if (!FileLocks.TryGetValue(uri, out lockRef))
					FileLocks.Add(uri, lockRef = new object());
				
				return lockRef;
			}
		}
		
		internal static void Remove(Uri uri)
		{
			lock(SyncRoot)
			{
				if (FileLocks.ContainsKey(uri))
					FileLocks.Remove(uri);
			}
		}
		
		internal static void Clear()
		{
			lock(SyncRoot)
				FileLocks.Clear();
		}
	}
}
