/*
 * Loads a Texture2D from SourceFile in a coroutine, prepares it for display and shares it with
 * every MediaImage receiver. Receivers added after loading ended get it at once. A failure stores
 * a MediaNotFoundException and still sets Loaded. SetTextureInMedia is virtual, so subclasses can
 * change how the texture is applied.
 */
using UnityEngine;
using System.Collections;


public class ImageData : LoadedData
{
    protected Texture2D _texture;
	
	public override void Load()
	{
		UnLoaded = false;
		Coroutiner.Instance.StartNonMonoCoroutine(LoadImage());
	}

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            SetTextureInMedia(obj as MediaImage);
        else
            base.AddReceivingObject(obj);
    }
	
	IEnumerator LoadImage()
    {
        DataLoadingTask dataLoadingTask = new DataLoadingTask(SourceFile, DataLoadingTask.DataType.Texture2D);

        while (!dataLoadingTask.IsDone)
            yield return null;

        if (!string.IsNullOrEmpty(dataLoadingTask.Error))
        {
            MediaNotFoundException = new MediaNotFoundException("Could not load image file. " + SourceFile);
            MediaNotFoundException.Data.Add("SourceFile", SourceFile);
            MediaNotFoundException.Data.Add("DataLoadingTask", dataLoadingTask.Error);
            Loaded = true;
            yield break;
        }

        _texture = dataLoadingTask.Texture2D;
        // Clamp keeps border samples from wrapping in pixels from the opposite edge, and trilinear
        // filtering blends between mip levels.
        _texture.wrapMode = TextureWrapMode.Clamp;
        _texture.filterMode = FilterMode.Trilinear;

        // Compresses the texture in place to a GPU format; passing true requests the
        // higher-quality, slower compression.
        _texture.Compress(true);

        foreach (object obj in ReceivingObjects)
            SetTextureInMedia(obj as MediaImage);

		Loaded = true;
	}
	
	public override object GetData()
	{
		return _texture;
	}
	
	public override void Unload()
	{
        Object.Destroy(_texture);
		_texture = null;

		UnLoaded = true;
	}

    protected virtual void SetTextureInMedia(MediaImage image)
    {
        image.SetTexture(_texture);
    }
}
