/*
 * Draws a packed region of a texture into a GUI rect. RenderArea picks the source region from the
 * texture's stereo layout: a vertical half for side-by-side, or one of six cells for Tridelity,
 * with a separate order for YUV textures. It then optionally shrinks the draw rect to keep the
 * aspect and calls Draw, which uses Graphics.DrawTexture with an alpha-copy or YUV material, or
 * GUI.DrawTextureWithTexCoords for blended RGB images.
 */
using UnityEngine;

public class TextureRenderer
{
    private Material _alphaCopyMaterial;
    private Material _YUVMaterial;
    
    private Rect _areaRect;
    /// <summary>
    /// Side-by-side halves are stacked vertically: index 0 is the lower half in texture
    /// coordinates, index 1 the upper.
    /// </summary>
    private Rect[] _normalRects = new Rect[] { new Rect(0, 0, 1f, 0.5f), new Rect(0, 0.5f, 1f, 0.5f) };
    /// <summary>
    /// Two 0.4-high rows of half-width cells, then a 0.2-high bottom strip in two halves; the YUV
    /// table mirrors this vertically and swaps the strip halves.
    /// </summary>
    private Rect[] _tridelityRects = new Rect[] { new Rect(0f, 0.6f, 0.5f, 0.4f), new Rect(0.5f, 0.6f, 0.5f, 0.4f), new Rect(0f, 0.2f, 0.5f, 0.4f), new Rect(0.5f, 0.2f, 0.5f, 0.4f), new Rect(0f, 0f, 0.5f, 0.2f), new Rect(0.5f, 0f, 0.5f, 0.2f) };    
    private Rect[] _tridelityRectsYUV = new Rect[] { new Rect(0f, 0f, 0.5f, 0.4f), new Rect(0.5f, 0f, 0.5f, 0.4f), new Rect(0f, 0.4f, 0.5f, 0.4f), new Rect(0.5f, 0.4f, 0.5f, 0.4f), new Rect(0.5f, 0.8f, 0.5f, 0.2f), new Rect(0f, 0.8f, 0.5f, 0.2f) };    
                                                    
    private bool onlyonce = true;

    public TextureRenderer()
    {
        _areaRect = new Rect(0, 0, 1, 1); // Default has a width 1 and a height of 1 (full screen / rendertexture)  
        _alphaCopyMaterial = Resources.Load("Materials/GuiTextureAlphaCopy", typeof(Material)) as Material;
        _YUVMaterial = Resources.Load("Materials/Yuv12", typeof(Material)) as Material;
    }

    public void RenderArea(StereoTypeEnum renderMode, StereoTypeEnum stereoTypeTexture, int stereoSide, Rect drawRect, Texture tex, bool isImageBlendOn, bool isYUVformatted, ScaleMode scaleMode = ScaleMode.StretchToFill, float aspect = 0f)
    {
        Rect areaRect = _areaRect; // Default has a width 1 and a height of 1 (full screen / rendertexture)

        // Tridelity //
        if (stereoTypeTexture == StereoTypeEnum.Tridelity)
        {
            Rect[] currRects = _tridelityRects;
            if (isYUVformatted)
                currRects = _tridelityRectsYUV;

            // stereoSide indexes the table directly, so it must be 0..5.
            areaRect = currRects[stereoSide];
            // The right-outer view is split over two cells: its own cell fills the first half of
            // drawRect, then cell 5 fills the second; y 0 and height 400 give draws at y 0 and y
            // 200, each 200 high.
            if (stereoSide == ScreenCompositor.c_StereoSide_RightOuter)
            {
                drawRect.height *= 0.5f;
                Draw(isImageBlendOn, isYUVformatted, drawRect, tex, areaRect);
                
                drawRect.y += drawRect.height;
            

                areaRect = currRects[5];
            }
        }
        else if (stereoTypeTexture == StereoTypeEnum.SideBySide)
        {
            areaRect = _normalRects[0];
                        
            
            // The second half is used only for the right side when the output is also
            // side-by-side; otherwise both sides show half 0.
            if (stereoSide == ScreenCompositor.c_StereoSide_Right && renderMode == StereoTypeEnum.SideBySide)
                areaRect = _normalRects[1];
        }

        if (scaleMode != ScaleMode.StretchToFill)
            ManipulateRects(ref drawRect, ref areaRect, tex.width, tex.height, scaleMode, isYUVformatted, aspect);

        Draw(isImageBlendOn, isYUVformatted, drawRect, tex, areaRect);              
    }

    private void ManipulateRects(ref Rect drawRect, ref Rect areaRect, float texWidth, float texHeight, ScaleMode scalemode, bool isYUVformatted, float predefinedRatioTex = 0f)
    {
        // YUV textures are 1.5 times taller than the image, matching _imageHeight in Draw, so the
        // height is divided back. The size then shrinks to the packed cell: 1920x1080 in a
        // half-height cell gives 1920x540.
        if (isYUVformatted)
            texHeight /= 1.5f;

        texWidth *= areaRect.width;
        texHeight *= areaRect.height;
                
        float drawAspect = (drawRect.width * 1f) / drawRect.height;
        if (drawAspect < 0)
        {
            drawAspect *= -1;
        }

        float texAspect = 16f / 9f;

        if (predefinedRatioTex <= 0f)
            texAspect = (texWidth * 1f) / texHeight;
        else
            texAspect = predefinedRatioTex;

        // Only ScaleToFit changes the rects; other modes leave them as they are.
        if (scalemode == ScaleMode.ScaleToFit)
        {
            // When the draw area is wider than the texture, the rect is narrowed and centered;
            // 1600x900 with aspect 4/3 gives width 1200, shifted right by 200.
            if (drawAspect > texAspect)
            {
                float width = drawRect.width;
                drawRect.width = Mathf.Abs(drawRect.height) * texAspect;
                drawRect.x += (width - drawRect.width) / 2f;
            }
            else if (texAspect > drawAspect)
            {
                float height = drawRect.height;
                if (height >= 0)
                {

                        drawRect.height = drawRect.width / texAspect;
                        drawRect.y += ((height - drawRect.height) / 2f);
                   }
                   else
                   {

                        // For a flipped rect, the new height stays negative, and the centering
                        // offset is reversed for YUV textures.
                        drawRect.height = -(drawRect.width / texAspect);
                        float offset = ((height - drawRect.height) / 2f);
                        if (isYUVformatted)
                            offset *= -1;

                       drawRect.y -= offset;
                   }
            }
        }
    }

    private void Draw(bool isImageBlendOn, bool isYUVformatted, Rect drawRect, Texture tex, Rect area)
    {
        // GUI.DrawTextureWithTexCoords will not honor color alpha component when blending (used for either in green or opacity settings).  
        // Using custom shader to copy the alpha over.

        if (isYUVformatted || !isImageBlendOn)                
        {
            // Event.current is read, so this must run inside OnGUI; Graphics.DrawTexture is issued
            // only during the repaint event.
            if (Event.current.type == EventType.Repaint)
            {
                Material currentMaterial = _alphaCopyMaterial;
                if (isYUVformatted)
                {
                    currentMaterial = _YUVMaterial;
                    currentMaterial.SetColor("_Color", GUI.color);
                    currentMaterial.SetFloat("_imageWidth", tex.width);
                    currentMaterial.SetFloat("_imageHeight", tex.height / 1.5f);
                }

                Graphics.DrawTexture(drawRect, tex, area, 0, 0, 0, 0, currentMaterial);                
            }
        }
        else if (isImageBlendOn)
        {
            GUI.DrawTextureWithTexCoords(drawRect, tex, area);               
        }
    }

    /// <summary>
    /// Returns a rect relative to drawRect's own origin, not in absolute coordinates; 800x600 with
    /// a 1920x1080 texture gives height 450 at y 75.
    /// </summary>
    public static Rect ScaleToFit(Rect drawRect, float texWidth, float texHeight)
    {
        Rect returnRect = new Rect(0, 0, drawRect.width, drawRect.height);
        float drawAspect = (drawRect.width * 1f) / drawRect.height;
        float texAspect = (texWidth * 1f) / texHeight;

        if (drawAspect > texAspect)
        {
            returnRect.width = (drawRect.height) * texAspect;
            returnRect.x += (drawRect.width - returnRect.width) / 2f;
        }
        else if (texAspect > drawAspect)
        {
            returnRect.height = (drawRect.width) / texAspect;
            returnRect.y += (drawRect.height - returnRect.height) / 2f;
        }

        return returnRect;
    }
}
