using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Class that handles downloading and loading of all the assets
/// </summary>
public class PreloadManager {

	private readonly Dictionary<string, LoadedData> _preloadedData = new Dictionary<string, LoadedData>();
	private string _pathToExternal;
	// Movies waiting in CoWaitAndLoad, not yet in _preloadedData; IsLoadingComplete counts them.
	private int _deferredLoads;
	public GameObject LoadedAssetsParent;

	private static PreloadManager _instance;

	private PreloadManager () {}

	public static PreloadManager Instance {
		get {
			if(_instance == null) {
				_instance = new PreloadManager();
			}
			return _instance;
		}
	}

	public void SetPlatform (string className) {}
	
	public void LoadData (string filePath, string fileType, UnityEngine.Object receivingObject, bool forceLoad = false) {

		string fileName = GetFilename(filePath);
		LoadedData newData = null;

		if(fileType == "MediaImage") {
			newData = new ImageData();
		} else if (fileType == "MediaMovie") {
			newData = new MovieData();
		} else if (fileType == "MediaAudio") {
			newData = new AudioData();
		} else if (fileType == "MediaFont") {
			newData = new FontData();
		} else if (fileType == "MediaXMLFeed") {
			newData = new XMLFeedData();
		} else if (fileType == "MediaExternal") {
			newData = new MediaExternalData();
		} else if (fileType == "MediaAssetBundle") {
			newData = new AssetData();
		} else if (fileType == "MediaHTML") {
			newData = new HTMLData();
		}
		
		// Unknown media types are ignored and nothing is loaded.
		if (newData == null) {
			return;
		}
		
		newData.Init(filePath);
		newData.AddReceivingObject(receivingObject);

		//We have to wait with loading the new data until all the movies are loaded into RAM, otherwise the loading of movies can get significantly slower.
		if (newData is MovieData && !Application.isWebPlayer && !MovieData.CheckEnforcedGridCellVLCTexture()) {
			MovieData lastMovieData = GetLoadingMovie();
			if (lastMovieData != null) {
				// The deferred entry is not in the dictionary until its wait ends; _deferredLoads
				// keeps IsLoadingComplete false in the meantime.
				_deferredLoads++;
				Coroutiner.Instance.StartNonMonoCoroutine(CoWaitAndLoad(newData, fileName, lastMovieData));
				return;
			}
		}

		// Entries are keyed by file name only, so two paths ending in the same file name share one
		// entry and the later one replaces the earlier.
		_preloadedData[fileName] = newData;
		newData.Load();

	}

	IEnumerator CoWaitAndLoad (LoadedData data, string fileName, MovieData movieToWaitFor) {
		while (movieToWaitFor != null) {
			// Wait until the last loading movie is loaded, then check if it's the last one.
			while (!movieToWaitFor.IsLoadingFinished()) {
				yield return null;
			}
			// Another movie may have started loading during the wait, so check again before
			// loading.
			movieToWaitFor = GetLoadingMovie();
		}
		_preloadedData[fileName] = data;
		_deferredLoads--;
		data.Load();
	}

	MovieData GetLoadingMovie () {
		List<LoadedData> currentMovies = (from x in _preloadedData select x.Value).ToList().Where(x => x is MovieData).ToList();
		if (currentMovies.Any()) {
			// check if any of the movies is currently loading, don't start loading the new movie until the last one is fully loaded into RAM.
			LoadedData lastLoadedData = currentMovies.FirstOrDefault(x => !x.IsLoadingFinished());
			if (lastLoadedData != null) {
				return (MovieData)lastLoadedData;
			}
		}
		return null;
	}
	
	public string ConvertMediaFilePath (string filePath, string sceneName) {

		filePath = filePath.Replace("\\", "/");
		if(filePath.StartsWith("/")) {
			filePath = filePath.TrimStart(new char[]{'/'});
		}

		if(!PathGenerator.Instance.IsPathLink(filePath)) {

			bool absolutePathIsWindowsPath = false;
			Regex rx = new Regex(@"^[a-zA-Z]{1}:/.*");
			if (rx.IsMatch(filePath)) {
				absolutePathIsWindowsPath = true;
			}
			
			if(absolutePathIsWindowsPath) {
				filePath = "file:///" + filePath;
				return filePath;
			}

			// Only the file name is kept, so "media/clips/a.mp4" resolves to "a.mp4" under the
			// external path plus scene name.
			filePath = GetFilename(filePath);
			filePath = PathGenerator.Instance.GetPathComplete(_pathToExternal + sceneName, filePath);
		}
		
		return filePath;

	}

	public void Setup () {
		Resources.UnloadUnusedAssets();
		_pathToExternal = ConfigManager.Instance.GetExternalPath();
		_pathToExternal = _pathToExternal.Replace("\\", "/");
		// The trailing slash lets the scene name be appended directly: "D:\ext" becomes "D:/ext/".
		if (!_pathToExternal.EndsWith("/")) {
			_pathToExternal += "/";
		}
		LoadedAssetsParent = new GameObject("_LOADED_ASSETS");
	}
	
	public bool IsLoadingComplete () {
		if (_deferredLoads > 0) {
			return false;
		}
		foreach(KeyValuePair<string, LoadedData> pair in _preloadedData) {
			if(!pair.Value.Loaded) {
				return false;
			}
		}
		return true;
	}

	public MediaNotFoundException ErrorOccurred () {
		MediaNotFoundException ex = null;
		foreach(KeyValuePair<string, LoadedData> pair in _preloadedData) {
			ex = pair.Value.MediaNotFoundException;
			// Each unhandled exception is marked here, so later calls move on to the next one; with none
			// left the result is null.
			if(ex != null && !ex.IsExceptionHandled()) {
				ex.SetExceptionHandled();
				return ex;
			}
		}

		return null;
	}
	
	public object GetData (string name) {
		if(!_preloadedData.ContainsKey(name)) {
			Debug.LogError(name + " not present in media file");
			return null;
		} else {
			return _preloadedData[name].GetData();
		}
	}
	
	public void UnloadData () {
		foreach(KeyValuePair<string, LoadedData> pair in _preloadedData) {
			pair.Value.Unload();
		}
	}

	public void UnloadObjectData (UnityEngine.Object obj) {
		foreach(KeyValuePair<string, LoadedData> pair in _preloadedData) {
			if (pair.Value.HasReceivingObject(obj)) {
				if (pair.Value.UnloadReceivingObject(obj)) {
					// Removing changes the dictionary being enumerated; the break that follows
					// ends the loop before the enumerator moves on. Only the first entry holding
					// the object is handled.
					_preloadedData.Remove(pair.Key);
				}
				break;
			}
		}
	}

	public bool IsUnloaded () {
		foreach(KeyValuePair<string, LoadedData> pair in _preloadedData) {
			if(!pair.Value.IsUnloaded()) {
				return false;
			}
		}
		return true;
	}

	public void CleanUp() 
	{
		_preloadedData.Clear();
		UnityEngine.Object.Destroy (LoadedAssetsParent);
		// The next Instance access creates a new manager, and Setup must run again before paths
		// resolve.
		_instance = null;
	}

	public string GetExternalPath() 
	{
		return _pathToExternal;
	}

	public string GetFilename(string filePath) 
	{
		// With no slash, LastIndexOf gives -1 and the whole string is returned. "a/b/c.mp4" gives
		// "c.mp4".
		return filePath.Substring(filePath.LastIndexOf("/") + 1);
	}

}
