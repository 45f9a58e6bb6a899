/*
 * Marks a focus highlight by position and size, stored through plain properties, and its
 * constructor tags it focusTexture.
 */
using UnityEngine;

public class RenderParamsFocusTexture : RenderParams {
    Vector2 _position;
    Vector2 _size;

    public RenderParamsFocusTexture() 
    {
        m_strParamType = "focusTexture";
    }

    public Vector2 Position 
    {
        get { return _position; }
        set { _position = value; }
    }

    public Vector2 Size 
    {
        get { return _size; }
        set { _size = value; }
    }
}
