using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Loader Class for loading xml feed lists.
/// </summary>
public class XMLFeed : IXMLFeed
{

    #region Fields

    /// <summary>
    /// Normalized by CheckURLIsHTMLConform before loading.
    /// </summary>
    private string _xmlFeedURL;
    /// <summary>
    /// Last loaded content; an unchanged download skips parsing and updating receivers.
    /// </summary>
    private string _xmlFeedConentString;

    private bool _isLoading;
    private bool _isLoaded;

    private List<MediaXMLFeed> _receivingObjects;

    private MediaNotFoundException _mediaNotFoundException;
    #endregion

    #region Constructor

    public XMLFeed()
    {
        _receivingObjects = new List<MediaXMLFeed>();
    }

    #endregion

    #region Properties

    public GameObject ModuleObject
    {
        get;
        set;
    }

    public XMLFeed GetXMLFeed()
    {
        return this;
    }

    public MediaNotFoundException GetMediaNotFoundException()
    {
        return _mediaNotFoundException;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Coroutine loads the feed list from feedURL
    /// </summary>
    /// <param name="xmlFeedURL">The URL to the feed list</param>
    /// <returns></returns>
    public IEnumerator Load(string xmlFeedURL)
    {
        // A second Load while one is running returns immediately.
        if (!_isLoading)
        {
            _isLoading = true;

            _xmlFeedURL = xmlFeedURL;
            _xmlFeedURL = CheckURLIsHTMLConform(_xmlFeedURL);
            
            var dataLoadingTask = new DataLoadingTask(_xmlFeedURL, DataLoadingTask.DataType.Other);
            while (!dataLoadingTask.IsDone)
            {
                yield return null;
            }
            if (!(string.IsNullOrEmpty(dataLoadingTask.Error)))
            {
                _mediaNotFoundException = new MediaNotFoundException("Could not load XML-Feed: " + _xmlFeedURL);
                _mediaNotFoundException.Data.Add("XMLFeedURL", xmlFeedURL);
                _mediaNotFoundException.Data.Add("DAtaLoadingTask", dataLoadingTask.Error);
                _isLoading = false;
                _isLoaded = true;
                yield break;
            }
            
            string rssText = dataLoadingTask.Text;
            if (string.IsNullOrEmpty(rssText))
            {
                Debug.LogError(rssText + " could not be read. Please check your file for any errors(encoding/should contain \"<rss\")");
                _isLoading = false;
                _isLoaded = true;
                yield break;
            }

            if(rssText.Equals(_xmlFeedConentString))
            {
                Debug.Log("No XML-Feed Updates available!");
            }
            else
            {
                Debug.Log("Loading XML-Feed");
                _xmlFeedConentString = rssText;
                CreateRSSChannels(rssText);
                UpdateReceivingObjects();
            }
            _isLoading = false;
            _isLoaded = true;
        }
    }

    /// <summary>
    /// Checks if the URL contains backslash-chars and trims the end.
    /// Adds file-prefix to URL if URL is a local file and file-prefix is not available.
    /// </summary>
    /// <param name="url">URL to be checked</param>
    /// <returns>Checked URL</returns>
    private string CheckURLIsHTMLConform(string url)
    {
        //check backslashes and convert them to normal
        if (url.Contains(@"\"))
        {
            url = url.Replace(@"\", @"/");
        }

        if (url.EndsWith("/"))
        {
            url = url.TrimEnd('/');
        }

        // Anything without a file or web scheme is taken as a local path.
        if (!url.StartsWith("file:///") && !url.StartsWith("http://") && !url.StartsWith("https://"))
        {
            url = "file:///" + url;
        }

        return url;
    }

    /// <summary>
    /// Updates all registered receiving objects (e.g. MediaXMLFeed)
    /// </summary>
    private void UpdateReceivingObjects()
    {
        // Receivers are notified only after the channel list has been rebuilt.
        foreach (MediaXMLFeed mXmlFeed in _receivingObjects)
        {
            mXmlFeed.UpdateFeedContent(this);
        }

    }

    /// <summary>
    /// Adds a receiving object to the list of receiving objects
    /// </summary>
    /// <param name="xmlFeed">the receiving object</param>
    public void AddMediaXMLFeed(MediaXMLFeed xmlFeed)
    {
        _receivingObjects.Add(xmlFeed);
    }

    /// <summary>
    /// Gets the URL to the RSS-Source
    /// </summary>
    /// <returns>The URL</returns>
    public string GetFeedURL()
    {
        return _xmlFeedURL;
    }

    /// <summary>
    /// Checks if the loading of the XMLFeed is done
    /// </summary>
    /// <returns>True if done</returns>
    public bool IsLoaded()
    {
        return _isLoaded;
    }
    #endregion

    #region subclasses
    /// <summary>
    /// One child of the document root: image fields, a list of items, and every other child element
    /// by name.
    /// </summary>
    public struct _XMLChannel
    {
        public Dictionary<string, string> ChannelAttributes;
        public Dictionary<string, string> ChannelImage;
        public List<Dictionary<string, string>> ChannelItems;
    }

    #endregion

    /// <summary>
    /// Replaced as a whole on each changed download.
    /// </summary>
    public List<_XMLChannel> _xmlChannels;

    public List<_XMLChannel> GetChannelList()
    {
        return _xmlChannels;
    }

    #region load functions
    private void CreateRSSChannels(string xmlFileContent)
    {
        XmlDocument xml = new XmlDocument();
        // No resolver, so external DTDs and entities are not fetched while parsing.
        xml.XmlResolver = null;
        xml.Load(new StringReader(xmlFileContent));
        XmlNode root = xml.DocumentElement;
        // Every child of the root is read as a channel, e.g. each channel element of an RSS root.
        XmlNodeList xmlChannels = root.ChildNodes;
        if(xmlChannels!=null)
        {
            _xmlChannels = new List<_XMLChannel>();
            foreach(XmlNode xmlChannel in xmlChannels)
            {
                _XMLChannel channel = new _XMLChannel();
                channel = CreateRSSChannel(xmlChannel);
                _xmlChannels.Add(channel);
            }
        }
    }
    private _XMLChannel CreateRSSChannel(XmlNode rssChannel)
    {
        _XMLChannel channel = new _XMLChannel();
        channel.ChannelAttributes = new Dictionary<string, string>();
        channel.ChannelImage = new Dictionary<string, string>();
        channel.ChannelItems = new List<Dictionary<string, string>>();

        XmlNodeList properties = rssChannel.ChildNodes;
        foreach (XmlNode property in properties)
        {
            switch (property.Name)
            {
                case "item":
                    {
                        channel.ChannelItems.Add(CreateRSSFeed(property));break;
                    }
                case "image":
                    {
                        channel.ChannelImage = CreateChannelImage(property);break;
                    }
                default:
                    {
                        // A repeated element name within a channel keeps the last value.
                        channel.ChannelAttributes[property.Name] = property.InnerText;break;
                    }
            }
        }
        return channel;
    }

    private Dictionary<string, string> CreateRSSFeed(XmlNode rssFeed)
    {
        Dictionary<string, string> feedAttributes = new Dictionary<string, string>();        
        XmlNodeList properties = rssFeed.ChildNodes;
        foreach (XmlNode property in properties)
        {
            // Repeated child names in one item, e.g. two category elements, keep the last value.
            feedAttributes[property.Name] = property.InnerText;    
        }
        return feedAttributes;
    }
    private Dictionary<string, string> CreateChannelImage(XmlNode channelImage)
    {
        Dictionary<string, string> imageAttributes = new Dictionary<string, string>();
        XmlNodeList properties = channelImage.ChildNodes;
        foreach (XmlNode property in properties)
        {
            imageAttributes[property.Name] = property.InnerText;
        }
        return imageAttributes;
    }

    #endregion
}
