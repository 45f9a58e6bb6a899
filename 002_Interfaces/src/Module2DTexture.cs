/*
 * Wraps an image or video texture as a 2D layout element. Most setters follow one pattern: the
 * public override stores the value in _PropertyDictionary, then a private parameterless overload
 * reads it back and pushes it into _renderParamsImage. The dictionary keeps the values that
 * SetupModule reapplies and GenerateXmlNode writes out, while the render params hold what is
 * drawn. Init creates the render params, Paint hands them to the LayoutEngine as an "image"
 * element and remembers the engine, and PostInit may switch to YUV and flipping once the video
 * components are known. OnPause and OnResume share _wasPlaying.
 */
using System;
using System.Text;
using UnityEngine;
using System.Xml;

public class Module2DTexture : Module2D
{
    // This is an own media class for 2D modules. This media handler is used for images and videos.
    private RenderParamsImage _renderParamsImage = null;
    /// <summary>
    /// Mirrors the texture last applied through SetTexture(), and becomes null after
    /// RemoveComponent.
    /// </summary>
    public Texture TEX;

    public override void Init(IScene scene)
    {
        // The setters below use _renderParamsImage without a null check, so it is created before
        // base.Init runs.
        _renderParamsImage = new RenderParamsImage();

        base.Init(scene);

        // not possible to set flip mode with an xml-Tag because of the new module templates
        // are used for all images, but not all images have to be flipped
        _PropertyDictionary.Add("flip", false);

        // Indexer assignment replaces any colour stored earlier, so the image starts untinted
        // white. SetupModule then pushes both the stored flip and the colour into the render
        // params.
        _PropertyDictionary["color"] = Color.white;

        // includes SetFlipMode() and SetColor()
        SetupModule();
    }

    public override void Init(XMLNode node)
    {
        // Created before base.Init, as in the other Init overload.
        _renderParamsImage = new RenderParamsImage();

        base.Init(node);
        // These defaults are used when the tags are absent: no flip, and -1 passed on as the
        // aspect ratio.
        bool flipValue = false;
        float aspectRatio = -1;

        if ( XMLPropertyManager.getInstance.hasTag(node, "flip") ) 
        {
            flipValue = XMLPropertyManager.getInstance.GetBool(node, "flip");
        }
        if ( XMLPropertyManager.getInstance.hasTag(node, "aspectRatio") ) 
        {
            string strAspectRatio = XMLPropertyManager.getInstance.GetString(node, "aspectRatio");
            // The value must have the form "width:height". "16:9" splits into two parts and gives
            // 16f / 9f ≈ 1.78, while "16/9" gives one part and throws the ModuleException with the
            // node's line.
            string[] parts = strAspectRatio.Split(':');
            if (parts.Length != 2) {
                throw new ModuleException ("Tag <aspectRatio> has wrong format Line: "+node.LineNumber);
            }

            // Convert.ToInt32 throws a FormatException for a part such as "1.5". The division is
            // done in float, so a height of 0 yields infinity rather than an exception.
            float width = Convert.ToInt32(parts [0]);
            float height = Convert.ToInt32(parts [1]);
            aspectRatio = width / height;
        } 
        // other tags are not available for 2D moduls now

        SetFlipMode(flipValue);

        // set the alphaBlend here
        bool alphaBlend = (bool)_PropertyDictionary["alphaBlend"];
        _renderParamsImage.SetAlphaBlend(alphaBlend);

        // set the formatYUV here
        bool formatYUV = (bool)_PropertyDictionary["formatYUV"];
        // Like alphaBlend above, formatYUV is read by an unboxing cast, so base.Init must have
        // stored a bool under that key.
        _renderParamsImage.SetYUVFormat(formatYUV);

        _renderParamsImage.SetAspectRatio (aspectRatio);

        // StartScale is captured after base initialisation, and it comes from the world-space
        // lossyScale rather than localScale.
        StartScale = transform.lossyScale;
    }

    public override void Paint(LayoutEngine layout)
    {
        // An inactive module is not painted by the base class and is not added to the layout for
        // this frame.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        base.Paint(layout);

        // _layout is only set here; a texture change before the first Paint is taken up by this
        // AddLayoutElement.
        layout.AddLayoutElement(Parent, LayoutName, "image", LayoutParams, _renderParamsImage, OnLayoutInfo);
        _layout = layout;
    }

	public override void ReceiveInput (object inputData, string identifier)
	{
        // Any input that is not a string is rejected with a console message. The identifier is not
        // used.
        if(!(inputData is string))
        {
            print("Only string data allowed");
            return;
        }

        string strData = inputData as string;
        // TrimEnd removes every trailing dot, so "logo.." becomes "logo" before the preload
        // lookup.
        if(strData.EndsWith("."))
        {
            strData = (inputData as string).TrimEnd('.');
        }

        object obj = null;
        obj = PreloadManager.Instance.GetData(strData);
        if (obj == null)
        {
            print("media "+strData+" not found.");
            return;
        }

        // Only a Texture2D result is applied. Any other preloaded object is ignored without a
        // message.
        if(obj is Texture2D)
        {
            SetTexture(obj as Texture2D);
        }
	}

    /// <summary>
    /// Stores the colour so SetupModule can reapply it, then forwards it to the render params.
    /// </summary>
    protected override void SetColor2D(Color color2D)
    {
        _PropertyDictionary["color"] = color2D;
        SetColor2D();
    }

    void SetColor2D()
    {
        Color color2D =(Color) _PropertyDictionary ["color"];
        _renderParamsImage.SetColor2D(color2D);
    }

    protected void SetColor()
    {
        Color color2D =(Color) _PropertyDictionary ["color"];
        _renderParamsImage.SetColor2D(color2D);
    }

    /// <summary>
    /// Reads from the render params, not from the "alpha" entry in _PropertyDictionary.
    /// </summary>
    public override float GetAlpha()
    {
        return _renderParamsImage.GetAlpha();
    }
	
    public override void SetAlpha(float alpha)
    {
        _PropertyDictionary["alpha"] = alpha;
        SetAlpha();
    }

    void SetAlpha()
    {
        float alpha = (float) _PropertyDictionary["alpha"];
        _renderParamsImage.SetAlpha(alpha);
    }

	public override Texture GetTexture ()
	{
		return _renderParamsImage.GetTexture();
	}

	/// <summary>
	/// The id is ignored, because this module has a single texture slot.
	/// </summary>
	public override void SetTexture (Texture tex, int id = 0)
	{
        _PropertyDictionary["texture"] = tex;
        SetTexture();
	}

    void SetTexture()
    {
        Texture tex = (Texture)_PropertyDictionary["texture"];
        _renderParamsImage.SetTexture(tex);
        TEX = tex;

        // The texture sizes the element only when the layout has neither a width nor a height. A
        // 512x256 texture then gets an explicit 512 by 256 size and ScaleToFit. A null texture, or
        // any non-zero dimension, leaves the layout size and scale mode unchanged.
        if (tex != null && LayoutParams.GetHeight () == 0f && LayoutParams.GetWidth () == 0f) {
            LayoutParams.SetExplicitWidth (tex.width);
            LayoutParams.SetExplicitHeight (tex.height);

            _renderParamsImage.SetScaleMode (ScaleMode.ScaleToFit);
        }

        // In high-performance mode the registered layout element is updated at once. Otherwise, or
        // before the first Paint, the change reaches the layout through the next AddLayoutElement.
        if (HighPerformance.active && _layout != null)
        {
            _layout.UpdateLayoutElement(Parent, LayoutName, "image", LayoutParams, _renderParamsImage);
        }
    }

    public void SetAspectRatioTexture(float aspectRatio)
    {
        _renderParamsImage.SetAspectRatio (aspectRatio);
    }

    public void GetAspectRatioTexture()
    {
        _renderParamsImage.GetAspectRatio();
    }

    /// <summary>
    /// Only the on/off flag is stored. The requested stereo type is passed straight to the private
    /// overload and is not kept in the dictionary.
    /// </summary>
    public override void SetStereoMode(bool b, StereoTypeEnum stereoType = StereoTypeEnum.SideBySide) {
        _PropertyDictionary["stereomode"] = b;
        SetStereoMode(stereoType);
    }

    // texture sets configuration of stereo type.
    void SetStereoMode(StereoTypeEnum stereoTypeTexture) {
        bool b = (bool) _PropertyDictionary["stereomode"];
        
        // When stereo is disabled the result is None, whatever type was requested. When it is
        // enabled, the result is Tridelity only if Tridelity was requested, and SideBySide for
        // every other request, including None.
        StereoTypeEnum stereoType = StereoTypeEnum.None;
        if(b) {
            stereoType = StereoTypeEnum.SideBySide;
            if (stereoTypeTexture == StereoTypeEnum.Tridelity)
                stereoType = StereoTypeEnum.Tridelity;
        }

        _renderParamsImage.SetStereoType(stereoType);
    }

    protected override void SetOffset(Transform trans)
    {
        _PropertyDictionary["offsetPosition"] = trans;
        SetOffset();
    }

    void SetOffset()
    {
        Transform trans = (Transform)_PropertyDictionary["offsetPosition"];
        _renderParamsImage.SetOffset(trans);
    }

	public override void OnSetRenderPriority (int nRenderPriority)
	{
        _renderParamsImage.SetRenderPriority(nRenderPriority);
	}

    /// <summary>
    /// The anchor is stored as its alignment string, and the parameterless overload turns that
    /// string back into the int.
    /// </summary>
    protected override void SetTransformAnchor(int anchor)
    {
        string alignment = global::LayoutParams.GetStringFromAlignment(anchor);
        _PropertyDictionary["transformAnchor"] = alignment;
        // this calls _renderParamsImage.SetTransformAnchor() and performs all necessary checks/conversions
        SetTransformAnchor();
        _renderParamsImage.SetTransformAnchor(anchor);
    }

    protected override void SetTransformAnchor()
    {
        // because C# does not have overloaded functions with same argument list but different return types

        String alignment=(String)_PropertyDictionary["transformAnchor"];
        int anchor=global::LayoutParams.GetAlignmentFromString(alignment);
        _renderParamsImage.SetTransformAnchor(anchor);
    }

    protected override void SetZPosition(int zPosition)
    {
        // The position is kept as a string array with z at index 2. The array taken from the
        // dictionary is changed in place and then stored back.
        string[] posArray = (string[])_PropertyDictionary["position"];
        posArray[2] = zPosition.ToString();
        _PropertyDictionary["position"] = posArray;
        SetZPosition();
    }

    void SetZPosition()
    {
        string[] posArray = (string[])_PropertyDictionary["position"];
        int zPos = Convert.ToInt32(posArray[2]);// throws exception if fails		
        _renderParamsImage.SetZPosition(zPos);
    }

    public override void OnPause ()
    {
        // Reset first, so that a module without a playable media component never restarts media in
        // OnResume.
        _wasPlaying = false;

        MediaComponent comp = GetComponent<MediaComponent>();

        if(comp == null)
        {
            return;
        }

        IMediaPlayable media = comp as IMediaPlayable;

        if(media == null)
        {
            return;
        }

        // Media that is already paused or stopped is left alone, and OnResume will not start it.
        _wasPlaying = media.IsPlaying();

        if(_wasPlaying == true)
        {
            media.Pause();
        }
    }

    public override void OnResume ()
    {
        MediaComponent comp = GetComponent<MediaComponent>();

        if(comp == null)
        {
            return;
        }

        // Play is called only when the matching OnPause found the media playing.
        if(_wasPlaying != true)
        {
            return;
        }

        IMediaPlayable media = comp as IMediaPlayable;

        media.Play();
    }

    public override void SetFlipMode(bool flip)
    {
        _PropertyDictionary["flip"] = flip;
        SetFlipMode();
    }

    void SetFlipMode()
    {
        bool flip = (bool)_PropertyDictionary["flip"];		
        _renderParamsImage.SetFlipMode(flip);
    }

    public override void SetLayer(int layer)
    {
        _PropertyDictionary["layer"] = layer;
        SetLayer();
    }

    void SetLayer()
    {
        int layer = (int)_PropertyDictionary["layer"];
        _renderParamsImage.SetLayer(layer);
    }

    /// <summary>
    /// Expects a ScaleMode stored under "scaleMode". GenerateXmlNode writes that entry only when
    /// the key exists.
    /// </summary>
    protected override void SetScaleMode()
    {
        ScaleMode scaleMode = (ScaleMode)_PropertyDictionary["scaleMode"];
        _renderParamsImage.SetScaleMode(scaleMode);
    }

    /// <summary>
    /// Reapplies the stored flip and colour after the base setup, so the render params match the
    /// dictionary.
    /// </summary>
    protected override void SetupModule()
    {
        base.SetupModule();
        SetFlipMode();
        SetColor();
    }

    public override void RemoveComponent(string componentName)
    {
        base.RemoveComponent(componentName);
        // Clearing through SetTexture also clears TEX and, in high-performance mode, updates the
        // layout element.
        SetTexture(null, 0);
    }

    public override XmlNode GenerateXmlNode(XmlDocument document)
    {
        // _ModuleXmlNode is already set when base.GenerateXmlNode runs, and that same node is
        // returned.
        _ModuleXmlNode = CreateModuleXMLNode(document);
        base.GenerateXmlNode(document);

        return _ModuleXmlNode;
    }

    private XmlNode CreateModuleXMLNode(XmlDocument document)
    {
        XmlNode moduleNode = document.CreateElement("Module");

        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "2D-object";
        moduleNode.Attributes.Append(typeAttr);
        XmlAttribute nameAttr = document.CreateAttribute("name");
        nameAttr.InnerText = this.name;
        moduleNode.Attributes.Append(nameAttr);

        // The visible flag is read by an unboxing cast, so a bool must be stored under that key.
        // The scaleMode and flip children are written only when their keys are present.
        bool visible = (bool)_PropertyDictionary ["visible"];
        XmlAttribute visibleAttr = document.CreateAttribute("visible");
        visibleAttr.InnerText = visible.ToString();
        moduleNode.Attributes.Append(visibleAttr);

        if(_PropertyDictionary.ContainsKey("scaleMode"))
        {
            XmlNode scaleModeNode = document.CreateElement("scaleMode");
            scaleModeNode.InnerText = _PropertyDictionary["scaleMode"].ToString();
            moduleNode.AppendChild(scaleModeNode);
        }

        if(_PropertyDictionary.ContainsKey("flip"))
        {
            XmlNode flipNode = document.CreateElement("flip");
            flipNode.InnerText = _PropertyDictionary["flip"].ToString();
            moduleNode.AppendChild(flipNode);
        }

        return moduleNode;
    }

    public override void SetLastBoxElement(bool last)
    {
        _renderParamsImage.SetLastBoxElement(last);
    }

    /// <summary>
    /// RenderParamsImage here is the method's type parameter, not the class. The as cast yields
    /// null when the field is not of the requested type.
    /// </summary>
    public override RenderParamsImage GetRenderparams<RenderParamsImage>()
    {
        return _renderParamsImage as RenderParamsImage;
    }

    /// <summary>
    /// Returns true as soon as one entry of _MediaComponentList is a MediaMovie. An empty list
    /// gives false.
    /// </summary>
    bool HasVideoComponent()
    {
        bool hasVideo = false;
        
        for (int i = 0; i < _MediaComponentList.Count; i++)
        {
            if (_MediaComponentList [i] as MediaMovie != null)
            {
                hasVideo = true;
                break;
            }
        }

        return hasVideo;
    }

    public override void PostInit (XMLNode node)
    {
        base.PostInit (node);

        // Images (images and videos) have different texture formats and have to be 
        // flipped if the video texture is provided by a VLC adapter.
        // The shader vgaShaderImage.shader checks if the flip flag is set.
        //
        // Therefore the flip flag has to be defined after loading the media components.
        // This is not possible in method module.Init because the order of calling is not fixed
        // in the different versions of the framework.
        // Therefore this is implemented in method module.PostInit of the 2D images.

        if(HasVideoComponent() && MovieData.CheckEnforcedGridCellVLCTexture() && Application.platform != RuntimePlatform.WebGLPlayer) {
            // All three conditions must hold: a MediaMovie component, the enforced VLC grid-cell
            // texture, and a platform other than WebGL. The YUV flag is written to the dictionary
            // key that Init reads, as well as to the render params.
            _PropertyDictionary["formatYUV"] = true;
            _renderParamsImage.SetYUVFormat(true);
            SetFlipMode(true);
        }
    }

    #region Private member variables

    /// <summary>
    /// Null until the first Paint. SetTexture updates the layout directly only once this is set.
    /// </summary>
    private LayoutEngine _layout;
    /// <summary>
    /// Written by OnPause and read by OnResume.
    /// </summary>
    private bool _wasPlaying;

	#endregion
}
