/*
 * Loads a capture card texture through ExternalTextureCaptureCard and gives it to every
 * MediaExternal receiver, directly to those added after loading ended. InitializeMedia starts the
 * texture's own Load as a separate coroutine and only polls IsLoaded. It then copies the texture's
 * MediaNotFoundException, and a non-null one ends loading without notifying receivers.
 */
using UnityEngine;
using System.Collections;

public class MediaExternalData : LoadedData
{
	protected IMovieTexture _MovieTex;
	
	#region public methods
	
	public override void Load()
	{
		UnLoaded = false;
		Coroutiner.Instance.StartNonMonoCoroutine(InitializeMedia());
	}

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            this.SetTextureInMedia(obj as MediaExternal);
        else
            base.AddReceivingObject(obj);
    }
	
	#endregion
	
	#region protected methods
	
	/// <summary>
	/// Virtual, so a subclass can supply another texture source.
	/// </summary>
	protected virtual IEnumerator InitializeMedia()
	{
		_MovieTex = new ExternalTextureCaptureCard();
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
            SetTextureInMedia(obj as MediaExternal);
		
		Loaded = true;
	}
	
	public override object GetData()
	{
		return _MovieTex;
	}
	
    protected virtual void SetTextureInMedia(MediaExternal movie)
    {
        movie.SetTexture(_MovieTex);
    }
	
	public override void Unload()
	{
		_MovieTex.Unload();
		_MovieTex = null;
		UnLoaded = true;
	}
	
	#endregion
}
