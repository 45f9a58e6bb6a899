/*
 * Before each render of its camera, points the GUITexture given to Init at the stored render
 * texture, so Init must run first.
 */
using UnityEngine;

public class ScreenLayerTextureSwitch : MonoBehaviour
{
    private RenderTexture _renderTexture;
    private GUITexture _layerTexture;

    public void Init(RenderTexture renderTexture, GUITexture layerTexture)
    {
        _renderTexture = renderTexture;
        _layerTexture = layerTexture;
    }

    void OnPreRender()
    {
        _layerTexture.texture = _renderTexture;

    }
}
