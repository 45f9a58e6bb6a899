/*
 * After its camera renders, clears the target to cyan and draws one full-screen quad through mat,
 * with the left image as _MainTex and the right as _RightTex, so the material's shader combines
 * them; nothing is drawn until both images are set.
 */
using UnityEngine;

public class LineByLineScript : MonoBehaviour {

    private RenderTexture leftImage;

    public RenderTexture LeftImage
    {
        get { return leftImage; }
        set { leftImage = value; }
    }
    private RenderTexture rightImage;

    public RenderTexture RightImage
    {
        get { return rightImage; }
        set { rightImage = value; }
    }

    public Material mat;
    // Use this for initialization
    void Start () {
    
    }

    void drawFSQuad()
    {
        GL.PushMatrix();
        // LoadOrtho maps 0..1 to the whole viewport, so the unit quad below covers the screen.
        GL.LoadOrtho();
        GL.LoadIdentity();
        mat.SetPass(0);
        mat.SetTexture("_MainTex", leftImage);
        mat.SetTexture("_RightTex", rightImage);

            GL.Begin(GL.QUADS);
            GL.TexCoord2(0, 0);
            GL.Vertex3(0, 0, 0.1f);

            GL.TexCoord2(1, 0);
            GL.Vertex3(1, 0, 0.1f);

            GL.TexCoord2(1, 1);
            GL.Vertex3(1, 1, 0.1f);

            GL.TexCoord2(0, 1);
            GL.Vertex3(0, 1, 0.1f);

            GL.End();

        GL.PopMatrix();
    }

    void OnPostRender()
    {
        if (leftImage != null && rightImage != null)
        {
            GL.Clear(true, true, Color.cyan);
            drawFSQuad();
        }
    }
}
