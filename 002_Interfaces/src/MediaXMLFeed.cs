using UnityEngine;

/// <summary>
/// An XML feed as a media component of a module: the feed named by its source is loaded through
/// the PreloadManager, which registers this component with the feed; a reload of the feed hands
/// its new content in, which nothing here reads.
/// </summary>
public class MediaXMLFeed : MediaComponent
{
    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        PreloadManager.Instance.LoadData(MediaSource, "MediaXMLFeed", this, false);
    }

    public void SetXMLFeed(IXMLFeed xmlFeed)
    {
        if (xmlFeed is XMLFeed)
            ((XMLFeed)xmlFeed).AddMediaXMLFeed(this);
    }

    public void UpdateFeedContent(XMLFeed xmlFeed)
    {
    }
}
