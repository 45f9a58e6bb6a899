using System.Collections;

/// <summary>
/// An XML feed loaded from a file or URL.
/// </summary>
public interface IXMLFeed
{
    IEnumerator Load(string xmlFeedURL);
    bool IsLoaded();
    MediaNotFoundException GetMediaNotFoundException();
}
