/*
 * Describes an image: a texture, a flip flag, a stereo type and an aspect ratio, all stored as
 * plain values. The texture may be left out of the constructor and set later with SetTexture.
 */
using UnityEngine;

public class RenderParamsImage : RenderParams {
	/// <summary>
	/// Public, so it can be read or replaced without the accessors.
	/// </summary>
	public Texture m_oTexture;
	public bool bFlipTexture;

    float _aspectRatio;
    StereoTypeEnum _stereoType;
	
	public RenderParamsImage(Texture oTexture = null) 
	{
		m_strParamType = "image";
		m_oTexture = oTexture;
	}

	public void SetTexture(Texture tex)
	{
		m_oTexture = tex;
	}

	public Texture GetTexture() 
	{
		return m_oTexture;
	}

    public void SetStereoType(StereoTypeEnum stype)
    {
        _stereoType = stype;
    }

    public StereoTypeEnum GetStereoType()
    {
        return _stereoType;
    }
	
	public void SetFlipMode(bool flip)
	{
		bFlipTexture = flip;
	}
	
	public bool GetFlipMode()
	{
		return bFlipTexture;
	}
    public void SetAspectRatio(float aspectRatio)
    {
        _aspectRatio = aspectRatio;
    }

    public float GetAspectRatio()
    {
        return _aspectRatio;
    }
    
}
