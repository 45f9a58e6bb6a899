/*
 * Loads an asset bundle from SourceFile in a coroutine. It creates the bundle's main asset once,
 * as an inactive GameObject under the preload manager's parent object, and passes that object to
 * each ModuleAssetBundle registered before loading ended. A load error stores a
 * MediaNotFoundException with the source and task error, and Loaded is still set.
 */
using UnityEngine;
using System.Collections;

public class AssetData : LoadedData
{
	private AssetBundle _assetBundle;
	
	public override void Load()
	{
		Coroutiner.Instance.StartNonMonoCoroutine(LoadAsset());
	}
	
	IEnumerator LoadAsset()
	{
		UnLoaded = false;
		DataLoadingTask dataLoadingTask = new DataLoadingTask(SourceFile, DataLoadingTask.DataType.AssetBundle);

		while (!dataLoadingTask.IsDone)
			yield return null;

		if (!string.IsNullOrEmpty(dataLoadingTask.Error))
		{
			MediaNotFoundException mediaNotFoundException = new MediaNotFoundException("Could not load Asset");
			mediaNotFoundException.Data.Add("SourceFile", SourceFile);
			mediaNotFoundException.Data.Add("DataLoadingTasError", dataLoadingTask.Error);
			MediaNotFoundException = mediaNotFoundException;
			// The item counts as finished even on failure, so polling through IsLoadingFinished
			// ends; callers check MediaNotFoundException to tell failure apart.
			Loaded = true;
			yield break;
		}
		
		if (dataLoadingTask.AssetBundle == null)
		{
			Debug.Log("AssetBundle Could not be loaded. Check Compatibiliy with this Version: " + Application.unityVersion);
		}
		else
		{
			_assetBundle = dataLoadingTask.AssetBundle;
			GameObject myGO = (GameObject)Object.Instantiate(_assetBundle.mainAsset);
			myGO.transform.parent = PreloadManager.Instance.LoadedAssetsParent.transform;
			myGO.SetActive(false);
						 
			foreach (object obj in ReceivingObjects)
				SetAssetInModule(obj as ModuleAssetBundle, myGO);
		}
		
		Loaded = true;
	}
	
	public override object GetData()
	{ 
		return _assetBundle; 
	}
	
	public override void Unload()
	{
		if (_assetBundle != null)
		{
			// Passing false frees the bundle's loaded data but keeps objects already created from
			// it, such as the instantiated main asset.
			_assetBundle.Unload(false);
			_assetBundle = null;
		}
		
		UnLoaded = true;
	}
	
	private void SetAssetInModule(ModuleAssetBundle moduleAssetBundle, GameObject go)
	{
		moduleAssetBundle.SetAssetBunlde(go);
	}
}
