/*
 * Image effect that, on each OnRenderImage, has TridelityMaterial combine five view render
 * textures, from left outer to right outer, into the destination with one full-screen quad. The
 * shader pass comes from TridelityViewShader. The per-screen resolution and the shift matrix are
 * passed as _LimitsX, _LimitsY and Shifts. All of these come in through the properties and are
 * read fresh each frame.
 */
using UnityEngine;

public class Tridelity : MonoBehaviour {
    private RenderTexture _leftOuterRenderTexture;
    private RenderTexture _leftRenderTexture;
    private RenderTexture _middleRenderTexture;
    private RenderTexture _rightRenderTexture;
    private RenderTexture _rightOuterRenderTexture;
    private TridelityViewShaderEnum _tridelityViewShader;
    private Vector2 _wallSingleScreenResoltution;
    private Matrix4x4 _wallShiftMatrix;
    /// <summary>
    /// Must be assigned before rendering, as DrawFullscreenQuad uses it without a null check.
    /// </summary>
    public Material TridelityMaterial;

    public RenderTexture LeftOuterRenderTexture
    {
        get { return _leftOuterRenderTexture; }
        set { _leftOuterRenderTexture = value; }
    }

    public RenderTexture LeftRenderTexture
    {
        get { return _leftRenderTexture; }
        set { _leftRenderTexture = value; }
    }

    public RenderTexture MiddleRenderTexture
    {
        get { return _middleRenderTexture; }
        set { _middleRenderTexture = value; }
    }

    public RenderTexture RightRenderTexture
    {
        get { return _rightRenderTexture; }
        set { _rightRenderTexture = value; }
    }

    public RenderTexture RightOutertRenderTexture
    {
        get { return _rightOuterRenderTexture; }
        set { _rightOuterRenderTexture = value; }
    }

    public TridelityViewShaderEnum TridelityViewShader
    {
        get { return _tridelityViewShader; }
        set { _tridelityViewShader = value; }
    }

    public Vector2 WallSingleScreenResoltution
    {
        get { return _wallSingleScreenResoltution; }
        set { _wallSingleScreenResoltution = value; }
    }

    public Matrix4x4 WallShiftMatrix
    {
        get { return _wallShiftMatrix; }
        set { _wallShiftMatrix = value; }
    }

    // Use this for initialization
	void Start () {
	
	}

    void DrawFullscreenQuad()
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.LoadIdentity();

        // The enum's integer value is the pass index, so its order must line up with the
        // material's passes.
        TridelityMaterial.SetPass((int)_tridelityViewShader);
        TridelityMaterial.SetFloat("_LimitsX", _wallSingleScreenResoltution.x);
        TridelityMaterial.SetFloat("_LimitsY", _wallSingleScreenResoltution.y);
        TridelityMaterial.SetMatrix("Shifts", _wallShiftMatrix);

        TridelityMaterial.SetTexture("_LeftOuterTex", _leftOuterRenderTexture);
        TridelityMaterial.SetTexture("_LeftTex", _leftRenderTexture);
        TridelityMaterial.SetTexture("_MiddleTex", _middleRenderTexture);
        TridelityMaterial.SetTexture("_RightTex", _rightRenderTexture);
        TridelityMaterial.SetTexture("_RightOuterTex", _rightOuterRenderTexture);

        GL.Begin(GL.QUADS);
        // Texture and vertex coordinates match, covering the whole target in LoadOrtho's 0..1
        // space.
        GL.TexCoord2(0, 0);
        GL.Vertex3(0, 0,0);

        GL.TexCoord2(1, 0);
        GL.Vertex3(1.0f, 0, 0);

        GL.TexCoord2(1, 1);
        GL.Vertex3(1.0f, 1.0f, 0);

        GL.TexCoord2(0, 1);
        GL.Vertex3(0, 1.0f, 0);

        GL.End();

        GL.PopMatrix();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // With any view missing, returns before making destination active, so nothing is drawn
        // into it this frame.
        if (_leftOuterRenderTexture == null || _leftRenderTexture == null || _middleRenderTexture == null || _rightRenderTexture == null || _rightOuterRenderTexture == null)
        {
            return;
        }

        // Making destination the active render texture points the GL quad at it.
        RenderTexture.active = destination;

        DrawFullscreenQuad();
    }
}
