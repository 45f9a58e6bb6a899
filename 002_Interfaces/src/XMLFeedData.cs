/*
 * Loads SourceFile into an XMLFeed through the feed's own coroutine and polls until it reports
 * loaded. It then passes the feed to each MediaXMLFeed receiver, or directly to receivers added
 * after loading ended. A feed error stores its MediaNotFoundException and ends loading without
 * notifying receivers.
 */
using UnityEngine;
using System.Collections;

public class XMLFeedData : LoadedData
{	
	private IXMLFeed _xmlFeed;
	
	public override void Load()
	{
		UnLoaded = false;
		Coroutiner.Instance.StartNonMonoCoroutine(LoadXMLFeed());
	}

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            (obj as MediaXMLFeed).SetXMLFeed(_xmlFeed);
        else
            base.AddReceivingObject(obj);
    }

    IEnumerator LoadXMLFeed()
	{
        _xmlFeed = new XMLFeed();
        Coroutiner.Instance.StartNonMonoCoroutine(_xmlFeed.Load(SourceFile));
        while (!_xmlFeed.IsLoaded())
            yield return null;

        MediaNotFoundException = _xmlFeed.GetMediaNotFoundException();
        if (MediaNotFoundException != null)
        {
            Loaded = true;
            yield break;
        }

        foreach (object obj in ReceivingObjects)
				(obj as MediaXMLFeed).SetXMLFeed(_xmlFeed);
				
		Loaded = true;
    }

	public override object GetData()
	{
		return _xmlFeed;
	}
	
	public override void Unload()
	{	
		// Only sets the flag; the feed stays referenced, and GetData still returns it.
		UnLoaded = true;
	}
}
