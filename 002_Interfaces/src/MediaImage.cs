/*
 * A media component for still images. Init requests the image through PreloadManager. Load stores
 * a callback, replaces the first source and requests the new image. SetTexture applies the
 * received texture to the Module on the same GameObject, sets stereo mode when needed, then fires
 * the stored callback once; any exception in it is only printed.
 */
using System;
using System.Xml;
using UnityEngine;

public class MediaImage : MediaComponent
{
    #region Constructor
    public override void Init(string mediaName, string mediaType)
    {
        base.Init(mediaName, mediaType);
    }

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        PreloadManager.Instance.LoadData(MediaSource, "MediaImage", this, false);
    }
    #endregion

    #region MethodOverrides
    public override void Load(string mediaSource, LoadCallbackDelegate callbackMethod)
    {
        _LoadCallback = callbackMethod;

        // Changes only the active container's first source, which MediaSource then returns for the
        // request below.
        SetMediaSource(mediaSource);

        PreloadManager.Instance.LoadData(MediaSource, "MediaImage", this, false);
    }

    public void SetTexture(Texture2D oTexture)
    {
        try
        {
            oTexture.wrapMode = TextureWrapMode.Clamp;

            Module m = GetComponent<Module>();
            m.SetTexture(oTexture, _ID);
            if (_IsStereoMedia)
            {
                m.SetStereoMode(true, _StereoType);
            }

            if (_LoadCallback != null)
            {
                _LoadCallback();
                // Cleared after the call so that a later SetTexture does not fire the same
                // callback again.
                _LoadCallback = null;
            }
        }
        catch (System.Exception ex)
        {
            print(ex.Message);
        }
    }

    public override XmlNode[] GenerateXmlNode(XmlDocument document, XmlNode componentsNode)
    {
        // Writes the containers through the base implementation unchanged.
        return base.GenerateXmlNode(document, componentsNode);
    }
    #endregion
}
