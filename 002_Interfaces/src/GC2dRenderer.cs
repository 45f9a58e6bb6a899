/*
 * Base Unity component for 2D renderers: it keeps the display list passed to RenderDisplaylist,
 * reads stereo settings from ConfigManager in Init, and offers virtual texture hooks whose base
 * versions return null. Start and Clear both drop the stored list, so a list passed before Start
 * runs is lost.
 */
using UnityEngine;

public class GC2dRenderer : MonoBehaviour
{
    protected GC2dDisplaylist DisplaylistToRender = null;
    protected bool m_bRenderStereo = false;
    protected StereoTypeEnum m_stereoType;
    protected float m_fStereoStrength = 1.0f;

    public void RenderDisplaylist(GC2dDisplaylist displaylist)
    {
        DisplaylistToRender = displaylist;
    }

    public virtual void Clear()
    {
        DisplaylistToRender = null;
    }

    protected virtual void Start()
    {
        DisplaylistToRender = null;
    }

    public virtual void Init()
    {
        // Turning stereo on through config also resets the type to side-by-side, so only a
        // StereoType key can choose another mode.
        if (ConfigManager.Instance.HasProperty("Stereo"))
        {
            m_bRenderStereo = ConfigManager.Instance.GetBool("Stereo");
            m_stereoType = StereoTypeEnum.SideBySide;
        }

        if (ConfigManager.Instance.HasProperty("StereoType"))
        {
            // The configured string must match a StereoTypeEnum member name, or Enum.Parse throws.
            m_stereoType = (StereoTypeEnum)System.Enum.Parse(typeof(StereoTypeEnum), ConfigManager.Instance.GetString("StereoType"));
        }

        if (ConfigManager.Instance.HasProperty("StereoStrength"))
        {
            m_fStereoStrength = ConfigManager.Instance.GetFloat("StereoStrength");
        }
    }

    public virtual void SetStereo(bool bStereo)
    {
        m_bRenderStereo = bStereo;
    }

    public bool IsStereoEnabled()
    {
        return m_bRenderStereo;
    }

    public virtual RenderTexture CreateLayerTexture(int layer, float width, float height, int nStereoSide = 2)
    {
        return null;
    }

    public virtual RenderTexture[] GetRenderTextures()
    {
        return null;
    }
}
