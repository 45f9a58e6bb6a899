/*
 * A Unity component that keeps one or more media source containers for a media item, each holding
 * a tag, name, source list, id, flip flag, stereo settings and type. Init builds a single active
 * container, either from defaults or from an XML node's attributes and inner text.
 * LoadAllMediaSources adds further containers, and the tag-based Add, Update and Remove methods
 * edit them. The protected and public properties all read and write the first container whose
 * IsActive is set, so they need an initialized list with an active entry. GenerateXmlNode writes
 * every container back as an "object" element, and subclasses override Init and Load to request
 * the media through PreloadManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

public class MediaComponent : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Signature of the callback passed to Load; subclasses keep it in _LoadCallback and invoke it
    /// once the requested media has been applied.
    /// </summary>
    public delegate void LoadCallbackDelegate();
	protected MediaComponent.LoadCallbackDelegate _LoadCallback = null;

    //Container for all source data which are needed a for mediatype (example: if we have a multiscreen)
    protected List<MediaSourceContainer> _MediaSourceContainerList;
    /// <summary>
    /// Set by the XML Init; InitializeSources passes it to PreloadManager.ConvertMediaFilePath to
    /// resolve each source path.
    /// </summary>
    protected string _SceneName;

    public List<MediaSourceContainer> MediaSourceContainerList
    {
        get { return _MediaSourceContainerList; }
    }

    /// <summary>
    /// Recomputed on every read by scanning the list; returns null when no container is active.
    /// </summary>
    public MediaSourceContainer ActiveMediaSourceConatainer
    {
        get { return FindActiveMediaSourceContainer(); }
    }

    /// <summary>
    /// Like the other container-backed properties, this throws NullReferenceException when the list
    /// is null or no container is active, so it may be used only after Init.
    /// </summary>
    protected int _ID
    {
        get { return FindActiveMediaSourceContainer().ID; }
        set { FindActiveMediaSourceContainer().ID = value; }
    }

    public string MediaName
    {
        get { return FindActiveMediaSourceContainer().MediaName; }
    }

    /// <summary>
    /// Returns only the first source. It falls back to an empty string when Sources is null, which
    /// InitializeSources returns when the node text holds no non-empty entries.
    /// </summary>
    public string MediaSource
    {
        get
        {
            MediaSourceContainer mediaSourceContainer = FindActiveMediaSourceContainer();
            if (mediaSourceContainer.Sources != null)
            {
                return mediaSourceContainer.Sources[0];
            }

            return string.Empty;
        }
    }

    protected bool _IsStereoMedia
    {
        get { return FindActiveMediaSourceContainer().IsStereoMedia; }
        set { FindActiveMediaSourceContainer().IsStereoMedia = value; }
    }

    protected StereoTypeEnum _StereoType
    {
        get { return FindActiveMediaSourceContainer().StereoType; }
        set { FindActiveMediaSourceContainer().StereoType = value; }
    }

    protected bool _IsFlipped
    {
        get { return FindActiveMediaSourceContainer().IsFlipped; }
        set { FindActiveMediaSourceContainer().IsFlipped = value; }
    }

    protected string _MediaTag
    {
        get { return FindActiveMediaSourceContainer().MediaTag; }
        set { FindActiveMediaSourceContainer().MediaTag = value; }
    }
    #endregion

    #region virtual Methods
    /// <summary>
    /// Builds one active container with defaults: empty tag, a single empty source, id 0, not
    /// flipped, mono, stereo type SideBySide. Any existing list is replaced.
    /// </summary>
    public virtual void Init(string mediaName, string mediaType)
    {
        string mediaTag = string.Empty;
        string[] sources = new string[] { string.Empty };
        bool isStereoMedia = false;
        StereoTypeEnum stereoType = StereoTypeEnum.SideBySide;
        bool isFlipped = false;
        int id = 0;

        _MediaSourceContainerList = new List<MediaSourceContainer>();
        _MediaSourceContainerList.Add(new MediaSourceContainer(mediaTag, mediaName, sources, id, isFlipped, isStereoMedia, stereoType, true, mediaType));
    }

    /// <summary>
    /// Any exception is only printed. The list then keeps its previous value, which is null on a
    /// first call, so later property reads will throw.
    /// </summary>
    public virtual void Init(XMLNode mediaNode, string sceneName)
    {
        try
        {
            XMLPropertyAttributes mediaAttributes = XMLPropertyManager.getInstance.GetAttributes(mediaNode);
            // Must be set before InitializeSources runs, because path conversion uses the scene
            // name.
            _SceneName = sceneName;

            string mediaName = InitializeName(mediaAttributes);
            string mediaType = InitializeType(mediaAttributes);

            bool isStereoMedia = InitializeStereoMedia(mediaAttributes);

            // Passing isStereoMedia makes SideBySide the default when stereo="true", and an
            // explicit stereotype attribute overrides it. For example, stereo="true" with no
            // stereotype gives SideBySide, and stereo stays true.
            StereoTypeEnum stereoType = InitializeStereoType(mediaAttributes, isStereoMedia);
            // Any stereo type other than None turns stereo on, even if the stereo attribute was
            // absent or false.
            if (stereoType != StereoTypeEnum.None)
            {
                isStereoMedia = true;
            }

            int id = InitializeID(mediaAttributes);
            bool isFlipped = InitializeIsFlipped(mediaAttributes);

            string mediaTag = InitializeMediaTag(mediaAttributes);

            string[] sources = InitializeSources(mediaNode);

            _MediaSourceContainerList = new List<MediaSourceContainer>();
            _MediaSourceContainerList.Add(new MediaSourceContainer(mediaTag, mediaName, sources, id, isFlipped, isStereoMedia, stereoType, true, mediaType));
        }
        catch (Exception ex)
        {
            print(ex.Message);
        }
    }

    /// <summary>
    /// Each Initialize helper returns the attribute value when the attribute is present and
    /// otherwise a fixed default: empty string, false, 0 or None.
    /// </summary>
    private string InitializeName(XMLPropertyAttributes propertyAttributes)
    {
        string mediaComponentName = string.Empty;

        if (propertyAttributes.HasAttribute("name"))
        {
            mediaComponentName = propertyAttributes.GetString("name");
        }

        return mediaComponentName;
    }

    private string InitializeType(XMLPropertyAttributes propertyAttributes)
    {
        string mediaType = string.Empty;

        if (propertyAttributes.HasAttribute("type"))
        {
            mediaType = propertyAttributes.GetString("type");
        }

        return mediaType;
    }

    /// <summary>
    /// With no stereotype attribute, the result is None for mono media and SideBySide for stereo
    /// media.
    /// </summary>
    private StereoTypeEnum InitializeStereoType(XMLPropertyAttributes mediaAttributes, bool isStereoMedia = false)
    {
        StereoTypeEnum stereoType = StereoTypeEnum.None;
        if (isStereoMedia)
        {
            stereoType = StereoTypeEnum.SideBySide;
        }

        if (mediaAttributes.HasAttribute("stereotype"))
        {
            stereoType = mediaAttributes.GetStereoType("stereotype");
        }

        return stereoType;
    }

    private bool InitializeStereoMedia(XMLPropertyAttributes propertyAttributes)
    {
        bool isStereoMedia = false;

        if (propertyAttributes.HasAttribute("stereo"))
        {
            isStereoMedia = propertyAttributes.GetBool("stereo");
        }

        return isStereoMedia;
    }

    private int InitializeID(XMLPropertyAttributes propertyAttributes)
    {
        int id = 0;

        if (propertyAttributes.HasAttribute("id"))
        {
            id = propertyAttributes.GetInt("id");
        }

        return id;
    }

    private bool InitializeIsFlipped(XMLPropertyAttributes propertyAttributes)
    {
        bool isFlipped = false;

        if (propertyAttributes.HasAttribute("flip"))
        {
            isFlipped = propertyAttributes.GetBool("flip");
        }

        return isFlipped;
    }

    private string InitializeMediaTag(XMLPropertyAttributes propertyAttributes)
    {
        string mediaTag = string.Empty;

        if (propertyAttributes.HasAttribute("tag"))
        {
            mediaTag = propertyAttributes.GetString("tag");
        }

        return mediaTag;
    }

    /// <summary>
    /// Splits the node's inner text on ';', drops empty pieces and converts each remaining piece
    /// into a scene-relative path. For example, "a.png;;b.png;" yields two converted entries. It
    /// returns null, not an empty array, when nothing remains.
    /// </summary>
    private string[] InitializeSources(XMLNode mediaNode)
    {
        string sourcesString = XMLPropertyManager.getInstance.GetString(mediaNode);

        bool stereo = false;
        if (ConfigManager.Instance.HasProperty("Stereo"))
        {
            stereo = ConfigManager.Instance.GetBool("Stereo");
        }

        int number = 1;
        if (stereo)
        {
            if (ScreenCompositor.GetInstance().m_StereoType == StereoTypeEnum.Tridelity)
            {
                number = 5;
            }
            else
            {
                number = 2;
            }
        }

        string[] tmp = sourcesString.Split(';');
        int iMin = Mathf.Min(tmp.Length, number);

        List<string> sources = new List<string>();

        foreach (string source in tmp)
        {
            if (string.IsNullOrEmpty(source))
            {
                continue;
            }

            string uri = PreloadManager.Instance.ConvertMediaFilePath(source, _SceneName);

            sources.Add(uri);
        }

        if (sources.Count > 0)
        {
            return sources.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Lets PreloadManager release whatever it loaded for this component when the GameObject is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        PreloadManager.Instance.UnloadObjectData(this);
    }

    /// <summary>
    /// Does nothing here; subclasses that support reloading override it.
    /// </summary>
    public virtual void Load(string mediaSource, LoadCallbackDelegate callbackMethod)
    {
    }

	/// <summary>
	/// Replaces only the first source of the active container, and does nothing when its Sources is
	/// null.
	/// </summary>
	protected void SetMediaSource(string mediaSource)
    {
        MediaSourceContainer mediaSourceContainer = FindActiveMediaSourceContainer();
        if (mediaSourceContainer.Sources != null)
        {
            mediaSourceContainer.Sources[0] = mediaSource;
        }
    }

    public void SetMediaName(string mediaName)
    {
        MediaSourceContainer mediaSourceContainer = FindActiveMediaSourceContainer();
        mediaSourceContainer.MediaName = mediaName;
    }

    /// <summary>
    /// Marks the given container active, then copies its values through the properties. These write
    /// to the first active container in list order, which is a different container if an earlier
    /// one was already active. The given container's Sources must be non-null, because Sources[0]
    /// is read.
    /// </summary>
    protected void UpdateCurrentSourceData(MediaSourceContainer mediaSourceContainer)
    {
        mediaSourceContainer.IsActive = true;
        SetMediaName(mediaSourceContainer.MediaName);
        SetMediaSource(mediaSourceContainer.Sources[0]);
        _IsStereoMedia = mediaSourceContainer.IsStereoMedia;
        _StereoType = mediaSourceContainer.StereoType;
        _IsFlipped = mediaSourceContainer.IsFlipped;
        _ID = mediaSourceContainer.ID;
    }

    /// <summary>
    /// Creates the list if needed, then adds one container per dictionary value. A container whose
    /// tag is already present is silently skipped, so the first entry with a given tag wins.
    /// </summary>
    public void LoadAllMediaSources(Dictionary<string, XMLNode> mediaSourceDictionary)
    {
        if (_MediaSourceContainerList == null)
        {
            _MediaSourceContainerList = new List<MediaSourceContainer>();
        }

        foreach (KeyValuePair<string, XMLNode> kvp in mediaSourceDictionary)
        {
            MediaSourceContainer mediaSourceContainer = CreateMediaSourceContainer(kvp.Value);
            if (!CheckMediaTagAlreadyExisting(mediaSourceContainer.MediaTag))
            {
                _MediaSourceContainerList.Add(mediaSourceContainer);
            }
        }
    }

    /// <summary>
    /// Replaces the first container whose tag matches. If no tag matches, nothing changes.
    /// </summary>
    public void UpdateMediaSourceSourceContainer(MediaSourceContainer mediaSourceContainer)
    {
        for (int i = 0; i < _MediaSourceContainerList.Count; i++)
        {
            if (_MediaSourceContainerList[i].MediaTag.Equals(mediaSourceContainer.MediaTag))
            {
                _MediaSourceContainerList[i] = mediaSourceContainer;
                // _MediaTag is read from the active container after the replacement. When the tags
                // match, the active data is refreshed from the new container.
                if (_MediaSourceContainerList[i].MediaTag.Equals(_MediaTag))
                {
                    UpdateCurrentSourceData(_MediaSourceContainerList[i]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unlike LoadAllMediaSources, a duplicate tag here throws instead of being skipped.
    /// </summary>
    public void AddMediaSourceSourceContainer(MediaSourceContainer mediaSourceContainer)
    {
        if (!CheckMediaTagAlreadyExisting(mediaSourceContainer.MediaTag))
        {
            _MediaSourceContainerList.Add(mediaSourceContainer);
        }
        else
        {
            throw new System.Exception("Media Tag is already in use. Please choose an other.");
        }
    }

    /// <summary>
    /// Removes at most the first container whose tag matches.
    /// </summary>
    public void RemoveMediaSourceContainer(MediaSourceContainer mediaSourceContainer)
    {
        foreach (MediaSourceContainer tmpMediaSourceContainer in _MediaSourceContainerList)
        {
            if (tmpMediaSourceContainer.MediaTag.Equals(mediaSourceContainer.MediaTag))
            {
                _MediaSourceContainerList.Remove(tmpMediaSourceContainer);
                // Leaving the loop right after Remove is required, because continuing a foreach
                // over a modified List makes the enumerator throw.
                break;
            }
        }
    }

    /// <summary>
    /// Uses ordinal string equality. Containers without a tag all carry an empty string, so a
    /// second untagged container counts as a duplicate.
    /// </summary>
    private bool CheckMediaTagAlreadyExisting(string mediaTag)
    {
        bool mediaTagAlreadyExisting = false;
        foreach (MediaSourceContainer mediaSourceContainer in _MediaSourceContainerList)
        {
            if (mediaSourceContainer.MediaTag.Equals(mediaTag))
            {
                mediaTagAlreadyExisting = true;
                break;
            }
        }

        return mediaTagAlreadyExisting;
    }

    /// <summary>
    /// Returns the first container with IsActive set in list order, or null if none is set. It
    /// throws if the list itself is null.
    /// </summary>
    private MediaSourceContainer FindActiveMediaSourceContainer()
    {
        MediaSourceContainer activeMediaSourceContainer = null;
        foreach (MediaSourceContainer mediaSourceContainer in _MediaSourceContainerList)
        {
            if (mediaSourceContainer.IsActive)
            {
                activeMediaSourceContainer = mediaSourceContainer;
                break;
            }
        }

        return activeMediaSourceContainer;
    }

    /// <summary>
    /// Unlike the XML Init, the stereo type here defaults to None unless a stereotype attribute is
    /// present, and isStereoMedia is not adjusted from it. The type is read without a HasAttribute
    /// check.
    /// </summary>
    private MediaSourceContainer CreateMediaSourceContainer(XMLNode xmlNode)
    {
        XMLPropertyAttributes mediaAttributes = XMLPropertyManager.getInstance.GetAttributes(xmlNode);

        string mediaComponentName = InitializeName(mediaAttributes);

        bool isStereoMedia = InitializeStereoMedia(mediaAttributes);
        StereoTypeEnum stereoType = InitializeStereoType(mediaAttributes);
        int id = InitializeID(mediaAttributes);
        bool isFlipped = InitializeIsFlipped(mediaAttributes);

        string mediaTag = InitializeMediaTag(mediaAttributes);

        string[] sources = InitializeSources(xmlNode);

        // A container is active only when its tag equals the current active tag. If no container
        // is active yet, the new one is not active either.
        bool isActive = InitializeIsActive(mediaTag);

        string mediaType = InitializeMediaType(mediaAttributes);

        return new MediaSourceContainer(mediaTag, mediaComponentName, sources, id, isFlipped, isStereoMedia, stereoType, isActive, mediaType);
    }

    private bool InitializeIsActive(string mediaTag)
    {
        bool isActive = false;
        MediaSourceContainer activeMediaSourceContainer = FindActiveMediaSourceContainer();
        if (activeMediaSourceContainer != null && mediaTag.Equals(activeMediaSourceContainer.MediaTag))
        {
            isActive = true;
        }

        return isActive;
    }

    private string InitializeMediaType(XMLPropertyAttributes propertyAttributes)
    {
        return propertyAttributes.GetString("type");
    }
    #endregion

    #region Write into XmlDocument

    /// <summary>
    /// Produces one "object" element per container, in list order. The elements are created in the
    /// document but not appended to it, so the caller must insert them.
    /// </summary>
    public virtual XmlNode[] GenerateXmlNode(XmlDocument document, XmlNode componentsNode)
    {
        List<XmlNode> xmlNodeList = new List<XmlNode>();
        foreach (MediaSourceContainer mediaSourceContainer in _MediaSourceContainerList)
        {
            xmlNodeList.Add(CreateMediaXmlNodeFromContainerList(document, mediaSourceContainer));
        }

        return xmlNodeList.ToArray();
    }

    /// <summary>
    /// Type and name are always written, the tag only when it is non-empty, and the id only when it
    /// is non-zero. Whether stereo, stereoType and flip are written depends on the active
    /// container's flags, while the written values come from mediaSourceContainer.
    /// </summary>
    private XmlNode CreateMediaXmlNodeFromContainerList(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlNode mediaNode = document.CreateElement("object");
        mediaNode.InnerText = CreateMediaSourceString(mediaSourceContainer);
        mediaNode.Attributes.Append(CreateTypeAttribute(document, mediaSourceContainer));
        mediaNode.Attributes.Append(CreateNameAttribute(document, mediaSourceContainer));

        if (!string.IsNullOrEmpty(mediaSourceContainer.MediaTag))
        {
            mediaNode.Attributes.Append(CreateMediaTagAttribute(document, mediaSourceContainer));
        }

        if (mediaSourceContainer.ID != 0)
        {
            mediaNode.Attributes.Append(CreateIDAttribute(document, mediaSourceContainer));
        }

        if (_IsStereoMedia)
        {
            mediaNode.Attributes.Append(CreateStereoAttribute(document, mediaSourceContainer));
        }

        // A stereo type of None on the active container also leads to a stereoType attribute.
        if (_StereoType != StereoTypeEnum.SideBySide)
        {
            mediaNode.Attributes.Append(CreateStereoTypeAttribute(document, mediaSourceContainer));
        }

        if (_IsFlipped)
        {
            mediaNode.Attributes.Append(CreateFlippedAttribute(document, mediaSourceContainer));
        }

        return mediaNode;
    }

    private string CreateMediaSourceString(MediaSourceContainer mediaSourceContainer)
    {
        string rsString = string.Empty;

        foreach (string source in mediaSourceContainer.Sources ?? new string[0])
        {
            string fileName = source;

            if (!source.StartsWith("http://") && !source.StartsWith("https://"))
            {
                string[] split = source.Split('/', '\\');
                fileName = split[split.Length - 1];
            }

            rsString += fileName + ";";
        }

        // Removes the trailing separator added after the last source.
        return rsString.TrimEnd(';');
    }

    private XmlAttribute CreateTypeAttribute(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = document.CreateAttribute("type");
        xmlAttribute.InnerText = mediaSourceContainer.MediaType;

        return xmlAttribute;
    }

    private XmlAttribute CreateNameAttribute(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = document.CreateAttribute("name");
        xmlAttribute.InnerText = mediaSourceContainer.MediaName;

        return xmlAttribute;
    }

    private XmlAttribute CreateMediaTagAttribute(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = document.CreateAttribute("tag");
        xmlAttribute.InnerText = mediaSourceContainer.MediaTag;

        return xmlAttribute;
    }

    private XmlAttribute CreateIDAttribute(XmlDocument documnet, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = documnet.CreateAttribute("id");
        xmlAttribute.InnerText = mediaSourceContainer.ID.ToString();

        return xmlAttribute;
    }

    private XmlAttribute CreateStereoAttribute(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = document.CreateAttribute("stereo");
        xmlAttribute.InnerText = mediaSourceContainer.IsStereoMedia.ToString();

        return xmlAttribute;
    }

    private XmlAttribute CreateStereoTypeAttribute(XmlDocument document, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = document.CreateAttribute("stereoType");
        xmlAttribute.InnerText = mediaSourceContainer.StereoType.ToString();

        return xmlAttribute;
    }

    private XmlAttribute CreateFlippedAttribute(XmlDocument docmunet, MediaSourceContainer mediaSourceContainer)
    {
        XmlAttribute xmlAttribute = docmunet.CreateAttribute("flip");
        xmlAttribute.InnerText = mediaSourceContainer.IsFlipped.ToString();

        return xmlAttribute;
    }
    #endregion
}
