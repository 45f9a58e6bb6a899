using UnityEngine;

/// <summary>
/// An XML feed as a media component of a module: the feed named by its source is loaded through
/// the PreloadManager and kept here, and a reload of the feed hands its new content in.
/// </summary>
public class MediaXMLFeed : MediaComponent
{
    private IXMLFeed _xmlFeed;

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        PreloadManager.Instance.LoadData(MediaSource, "MediaXMLFeed", this, false);
    }

    public IXMLFeed XMLFeed
    {
        get { return _xmlFeed; }
    }

    public void SetXMLFeed(IXMLFeed xmlFeed)
    {
        _xmlFeed = xmlFeed;
        if (xmlFeed is XMLFeed)
            ((XMLFeed)xmlFeed).AddMediaXMLFeed(this);
    }

    public void UpdateFeedContent(XMLFeed xmlFeed)
    {
        _xmlFeed = xmlFeed;
    }
}
