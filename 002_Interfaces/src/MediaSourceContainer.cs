/// <summary>
/// One named media source of a media component: its tag, files, stereo settings and whether it is
/// the active one.
/// </summary>
public class MediaSourceContainer
{
    public MediaSourceContainer(string mediaTag, string mediaName, string[] sources, int id, bool isFlipped, bool isStereoMedia, StereoTypeEnum stereoType, bool isActive, string mediaType)
    {
        MediaTag = mediaTag;
        MediaName = mediaName;
        Sources = sources;
        ID = id;
        IsFlipped = isFlipped;
        IsStereoMedia = isStereoMedia;
        StereoType = stereoType;
        IsActive = isActive;
        MediaType = mediaType;
    }

    public string MediaTag { get; set; }
    public string MediaName { get; set; }
    public string[] Sources { get; set; }
    public int ID { get; set; }
    public bool IsFlipped { get; set; }
    public bool IsStereoMedia { get; set; }
    public StereoTypeEnum StereoType { get; set; }
    public bool IsActive { get; set; }
    public string MediaType { get; private set; }
}
