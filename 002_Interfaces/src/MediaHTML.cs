/*
 * A media component for web content. Its XML Init also requires "width" and "height" attributes
 * and publishes them to VariableDatabase under keys derived from the media source. It then asks
 * PreloadManager to load the source. SetTexture applies the rendered texture to the Module on the
 * same GameObject, with stereo mode when the active container is stereo.
 */
using System;
using UnityEngine;

public class MediaHTML : MediaComponent
{
    protected int _Width;
    protected int _Height;
    protected readonly string _Postfix = string.Empty;

    public override void Init(XMLNode mediaNode, string scenename)
    {
        // The base Init catches its own exceptions, but the XMLParserException thrown below for a
        // missing size leaves this Init uncaught.
        base.Init(mediaNode, scenename);

        SetWebViewVariables(mediaNode);

        PreloadManager.Instance.LoadData(MediaSource, "MediaHTML", this, false);
    }

    private void SetWebViewVariables(XMLNode mediaNode)
    {
        XMLPropertyAttributes mediaAttributes = XMLPropertyManager.getInstance.GetAttributes(mediaNode);
        GetWebViewWidth(mediaAttributes);
        GetWebViewHeight(mediaAttributes);

        // The keys are the first source plus a suffix exactly as written here, so readers of these
        // values must use the same spelling.
        string variableWidth = MediaSource + "_" + "WebViewWidht";
        string variableHeight = MediaSource + "_" + "WebViewHeight";
        VariableDatabase.getInstance.SetValue(variableWidth, _Width);
        VariableDatabase.getInstance.SetValue(variableHeight, _Height);
    }

    private void GetWebViewWidth(XMLPropertyAttributes mediaAttributes)
    {
        // 1024 remains only when the attribute is missing, and in that case an exception follows
        // immediately.
        _Width = 1024;
        if (mediaAttributes.HasAttribute("width"))
        {
            _Width = mediaAttributes.GetInt("width");
        }
        else
        {
            string message = "Couldn't parse media component: " + name + ". Attribute 'width' coudn't be found Line: " + mediaAttributes.GetLineNumber();
            throw new XMLParserException(message);
        }
    }

    private void GetWebViewHeight(XMLPropertyAttributes mediaAttributes)
    {
        _Height = 1024;
        if (mediaAttributes.HasAttribute("height"))
        {
            _Height = mediaAttributes.GetInt("height");
        }
        else
        {
            string message = "Couldn't parse media component: " + name + ". Attribute 'height' coudn't be found Line: " + mediaAttributes.GetLineNumber();
            throw new XMLParserException(message);
        }
    }

    public void SetTexture(Texture2D texture)
    {
        try
        {
            // Clamping keeps edge pixels from wrapping around to the opposite side when sampled.
            texture.wrapMode = TextureWrapMode.Clamp;

            Module m = GetComponent<Module>();
            // Uses the active container's id as the texture slot on the module.
            m.SetTexture(texture, _ID);
            if (_IsStereoMedia)
            {
                m.SetStereoMode(true, _StereoType);
            }
        }
        catch (System.Exception ex)
        {
            print(ex.Message);
        }
    }
}
