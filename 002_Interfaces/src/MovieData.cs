/*
 * Picks a movie texture backend from configuration and loads SourceFile into it through the
 * texture's own coroutine. It shares the texture with every MediaMovie receiver, giving it
 * directly to receivers added after loading ended. Unload asks the texture to unload but keeps the
 * reference. IsUnloaded then judges by the texture itself, reporting true once it no longer
 * reports being loaded.
 */
using UnityEngine;
using System.Collections;

public class MovieData : LoadedData
{
	protected IMovieTexture _MovieTex;
	
	#region public methods
	
	public override void Load()
	{
		UnLoaded = false;
		Coroutiner.Instance.StartNonMonoCoroutine(LoadMovie());
	}

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            this.SetTextureInMedia(obj as MediaMovie);
        else
            base.AddReceivingObject(obj);
    }

    #endregion

    #region protected methods

    protected IEnumerator LoadMovie()
	{
		// EnforceUnityMovieTexture set to true wins. Otherwise GridCell VLC is used unless
		// EnforcedGridCellVLCTexture is set to false, which selects plain VLC. With neither tag
		// present, the result is MovieTextureGridCellVLC.
		if (CheckEnforcedUnityMovieTexture())
			_MovieTex = new MovieTextureUnity();
		else
			if (CheckEnforcedGridCellVLCTexture())
                _MovieTex = new MovieTextureGridCellVLC();
            else
                _MovieTex = new MovieTextureVLC();

		Coroutiner.Instance.StartNonMonoCoroutine(_MovieTex.Load(SourceFile));
		while (!_MovieTex.IsLoaded())
			yield return null;
		
		MediaNotFoundException = _MovieTex.GetMediaNotFoundException();
		if (MediaNotFoundException != null)
		{

			Loaded = true;
			yield break;
		}
		foreach (object obj in ReceivingObjects)
			SetTextureInMedia(obj as MediaMovie);
		
		Loaded = true;
    }

    public override object GetData()
	{
		return _MovieTex;
	}

    public override void Unload()
    {
        if(_MovieTex == null)
            return;

        _MovieTex.Unload();
        UnLoaded = true;
    }
	
	public override bool IsUnloaded()
	{
		if(_MovieTex == null)
			return true;
		// Clears the reference here so that later calls return true on the null check.
		if(!_MovieTex.IsLoaded())
		{
			_MovieTex = null;
			return true;
		}
		return false;
	}
	
    protected virtual void SetTextureInMedia(MediaMovie movie)
    {
        movie.SetTexture(_MovieTex);
    }
	
	private bool CheckEnforcedUnityMovieTexture()
	{
		bool useUnityTex = false;
		if (ConfigManager.Instance.HasProperty("EnforceUnityMovieTexture"))
			useUnityTex = ConfigManager.Instance.GetBool("EnforceUnityMovieTexture");
		return useUnityTex;
	}
	
	public static bool CheckEnforcedGridCellVLCTexture()
	{
		bool useGridCellTex = true; // Default is GridCell, normal VLC must be enabled using config-tags
        if (ConfigManager.Instance.HasProperty("EnforcedGridCellVLCTexture"))
			useGridCellTex = ConfigManager.Instance.GetBool("EnforcedGridCellVLCTexture");
        return useGridCellTex;
	}

	#endregion
}
