/*
 * Draws one layer texture as a quad over its camera's image after each render, placed and sized in
 * 0..1 viewport units by an offset and width and height factors. Init picks an opaque unlit shader
 * for priority 0 and a transparent one otherwise, binds the layer texture and stores the
 * placement. SetLayerTexture and the setters change these later, taking effect on the next render.
 */
using UnityEngine;

public class ScreenLayerTextureCopy : MonoBehaviour {
    public RenderTexture _renderTexture;
    public RenderTexture _layerTexture;
    public Material _material;

    private float _widthFactor;
    private float _heightFactor;
    private float _offsetX;
    private float _offsetY;

    public void SetLayerTexture(RenderTexture texture)
    {
        _layerTexture = texture;
        // Before Init there is no material, so only the field changes.
        if (_material != null)
        {
            _material.mainTexture = _layerTexture;
        }
    }

    // Use this for initialization
    public void Init (RenderTexture renderTexture, RenderTexture layerTexture, int priority = 0, float widthFactor = 1.0f, float heightFactor = 1.0f, float offsetX = 0.0f, float offsetY = 0.0f)
    {
        _renderTexture = renderTexture;
        _layerTexture = layerTexture;
        // Priority 0 gives an opaque background layer; any other value is drawn with transparency.
        if (priority == 0)
        {
            
            _material = new Material(Shader.Find("Unlit/Texture"));
            if (_material == null)
            {
                Debug.Log("Could not create material for texture copy background layer");
            }
        }
        else
        {
            _material = new Material(Shader.Find("Unlit/Transparent"));
            if (_material == null)
            {
                Debug.Log("Could not create material for texture copy foreground layer: " + priority);
            }
        }
        if (_material != null)
        {
            _material.mainTexture = layerTexture;
        }
        _widthFactor = widthFactor;
        _heightFactor = heightFactor;
        _offsetX = offsetX;
        _offsetY = offsetY;
    }

    /// <summary>
    /// Skips drawing when no material exists, as before Init.
    /// </summary>
    void OnPostRender()
    {
        if (_material == null)
        {
            return;
        }
        GL.PushMatrix();
        _material.SetPass(0);
        GL.LoadOrtho();
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0, 0);
        // Corners run from (offsetX, offsetY) to (offsetX+widthFactor, offsetY+heightFactor); with
        // offsetX 0.25 and widthFactor 0.5 the quad spans x 0.25..0.75.
        GL.Vertex3(_offsetX, _offsetY, 0);

        GL.TexCoord2(0, 1);
        GL.Vertex3(_offsetX, _offsetY+_heightFactor, 0);

        GL.TexCoord2(1, 1);
        GL.Vertex3(_offsetX+_widthFactor, _offsetY+_heightFactor, 0);

        GL.TexCoord2(1, 0);
        GL.Vertex3(_offsetX+_widthFactor, _offsetY, 0);

        GL.End();

        GL.PopMatrix();
    }

    public void SetOffsetX(float offsetX) {
        _offsetX = offsetX;
    }

    public void SetOffsetY(float offsetY) {
        _offsetY = offsetY;
    }

    public void SetWidthFactor(float widthFactor) {
        _widthFactor = widthFactor;
    }

    public void SetHeightFactor(float heightFactor) {
        _heightFactor = heightFactor;
    }
}
