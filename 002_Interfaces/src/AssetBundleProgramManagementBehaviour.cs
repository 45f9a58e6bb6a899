/*
 * Loads all assets of one AssetBundle file in the background and keeps them by object name for
 * lookup. The shared instance is found or created on first use of Instance. LoadProgramAsync
 * clears the table, raises IsLoading and starts the LoadAssetBundle coroutine, which fills the
 * table and then sets ProgramLoaded. Callers poll those flags before reading assets through
 * GetProgramAsset or GetText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AssetBundleProgramManagementBehaviour : MonoBehaviour
{
    #region Singleton
    private static AssetBundleProgramManagementBehaviour _instance;

    public static AssetBundleProgramManagementBehaviour Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed component as null, so a destroyed manager
            // is replaced on the next access.
            if (_instance == null)
            {
                _instance = CreateAssetBundleProgramManagementBehaviour();
            }
            return _instance;
        }
    }

    #endregion

    public Dictionary<string, UnityEngine.Object> ProgramAssetDictionary
    {
        get;
        private set;
    }

    public bool IsLoading
    {
        get;
        private set;
    }

    public bool ProgramLoaded
    {
        get;
        private set;
    }

    private static AssetBundleProgramManagementBehaviour CreateAssetBundleProgramManagementBehaviour()
    {
        // A component already in the scene is reused as it is. Only a newly created one gets its
        // dictionary and flags set here, which is why LoadProgramAsync checks the dictionary for
        // null.
        AssetBundleProgramManagementBehaviour behaviour = FindObjectOfType<AssetBundleProgramManagementBehaviour>();
        if (behaviour == null)
        {
            GameObject newObject = new GameObject("AssetBundleProgramManager");
            behaviour = newObject.AddComponent<AssetBundleProgramManagementBehaviour>();
            behaviour.ProgramAssetDictionary = new Dictionary<string, UnityEngine.Object>();
            behaviour.IsLoading = false;
            behaviour.ProgramLoaded = false;
        }
        return behaviour;
    }


    void Start()
    {
    }

    void Update()
    {
    }

    public void LoadProgramAsync(string programName)
    {
        // A call made while a load is running is dropped, not queued.
        if (this.IsLoading == true)
        {
            return;
        }

        if (this.ProgramAssetDictionary == null)
        {
            this.ProgramAssetDictionary = new Dictionary<string, UnityEngine.Object>();
        }
        // The previous program's assets are removed before loading starts, so lookups return
        // nothing until the coroutine finishes.
        this.ProgramAssetDictionary.Clear();

        this.IsLoading = true;
        this.ProgramLoaded = false;

        // Starting the coroutine by string name passes programName on as the file path of the
        // bundle.
        StartCoroutine("LoadAssetBundle", programName);
    }

    public T GetProgramAsset<T>(string assetName)
    {
        T returnAsset = default(T);
        try
        {
            // A null dictionary makes ContainsKey throw, and the catch turns that into default(T)
            // as well.
            if (this.ProgramAssetDictionary.ContainsKey(assetName) == true)
            {
                // Convert.ChangeType returns an object that is not IConvertible only when its
                // runtime type is exactly T. In every other case it throws, and the catch yields
                // default(T).
                returnAsset = (T)Convert.ChangeType(this.ProgramAssetDictionary[assetName], typeof(T));
            }
        }
        catch
        {
            returnAsset = default(T);
        }
        return returnAsset;
    }

    public string GetText(string assetName)
    {
        string returnText = string.Empty;

        // A missing name, or an asset that is not a TextAsset, gives an empty string.
        TextAsset text = this.GetProgramAsset<TextAsset>(assetName);
        if (text != null)
        {
            returnText = text.text;
        }

        return returnText;
    }

    #region Private

    IEnumerator LoadAssetBundle(string assetBundlePath)
    {
        // realtimeSinceStartup ignores Time.timeScale, so the logged duration is wall-clock time.
        float startTime = Time.realtimeSinceStartup;
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(assetBundlePath);
        while (request.isDone == false)
        {
            yield return null;
        }

        AssetBundle programAssetBundle = request.assetBundle;
        if (programAssetBundle == null)
        {
            Debug.LogError("AssetBundle could not be loaded: " + assetBundlePath);
            // On failure only IsLoading is reset. ProgramLoaded stays false and the table stays
            // empty.
            this.IsLoading = false;
            yield break;
        }
        AssetBundleRequest programRequest = programAssetBundle.LoadAllAssetsAsync();
        while (programRequest.isDone == false)
        {
            yield return null;
        }

        UnityEngine.Object[] programAssets = programRequest.allAssets;
        foreach (UnityEngine.Object obj in programAssets)
        {
            // Assets with the same name overwrite each other, so the last one in allAssets wins.
            ProgramAssetDictionary[obj.name] = obj;
        }
        float endTime = Time.realtimeSinceStartup;
        float deltaTime = (endTime - startTime);
        Debug.Log("Loading time of AssetBundle with all assets: " + deltaTime);
        // Unload(false) frees the bundle but keeps the asset objects already in the table usable.
        programAssetBundle.Unload(false);

        this.IsLoading = false;
        this.ProgramLoaded = true;
    }

    #endregion
}
