/*
 * Loads an AudioClip from SourceFile in a coroutine and shares that one clip with every MediaAudio
 * receiver. Receivers added before loading ends get it when the task finishes, and later ones get
 * it straight from AddReceivingObject. A failed task leaves the clip unset, stores a
 * MediaNotFoundException and still marks the item loaded.
 */
using UnityEngine;
using System.Collections;

public class AudioData : LoadedData
{
	private AudioClip _audio;

	public override void Load()
	{
		UnLoaded = false;
		Coroutiner.Instance.StartNonMonoCoroutine(LoadAudio());
	}

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            (obj as MediaAudio).SetAudio(_audio);
        else
            base.AddReceivingObject(obj);
    }

	IEnumerator LoadAudio()
	{
		DataLoadingTask dataLoadingTask = new DataLoadingTask(SourceFile, DataLoadingTask.DataType.AudioClip);

		while (!dataLoadingTask.IsDone)
			yield return null;

		if (!string.IsNullOrEmpty(dataLoadingTask.Error))
		{
            MediaNotFoundException = new MediaNotFoundException("Could not load audio file. " + SourceFile);
            MediaNotFoundException.Data.Add("SourceFile", SourceFile);
            MediaNotFoundException.Data.Add("DataLoadingTaskError", dataLoadingTask.Error);
			Loaded = true;
			yield break;
		}

		_audio = dataLoadingTask.AudioClip;

		foreach (object obj in ReceivingObjects)
				(obj as MediaAudio).SetAudio(_audio);

		Loaded = true;
    }

	public override object GetData()
	{
		return _audio;
	}

	public override void Unload()
	{
		// Destroys the shared clip, which affects every receiver still holding it.
		Object.Destroy(_audio);
		_audio = null;

		UnLoaded = true;
	}
}
