/*
 * Composites output for a wall of screens, in edit mode too. After its camera renders,
 * OnPostRender draws one quad per cell of an nrScreensHorizontal by nrScreensVertical grid,
 * pairing each cell with a copy stretched about an anchor by borderX and borderY. It draws that
 * quad plainly, side by side or with the Tridelity shader. Init, called from Start, reads the
 * grid, border and stereo settings from ConfigManager and picks the material. Images and Tridelity
 * shader settings come in through the public properties and are read on every draw.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MultiScreenBorder : MonoBehaviour {
    /// <summary>
    /// Init copies one of these into _material; DrawTridelityQuad also uses TridelityMaterial
    /// directly.
    /// </summary>
    public Material NormalMaterial, SideBySideMaterial, TridelityMaterial;
    /// <summary>
    /// These are inspector defaults that Init overrides from config when the matching key exists.
    /// </summary>
    public int nrScreensHorizontal = 2;
    public int nrScreensVertical = 2;
    public float borderX = 2;
    public float borderY = 2;


    private Material _material;
    private RenderTexture _leftOuterImage;
    private RenderTexture _leftImage;
    private RenderTexture _middleImage;
    private RenderTexture _rightImage;
    private RenderTexture _rightOuterImage;

    /// <summary>
    /// Cast to int to pick the shader pass in DrawTridelityQuad.
    /// </summary>
    private TridelityViewShaderEnum _tridelityViewShader = TridelityViewShaderEnum.ML;
    /// <summary>
    /// Sent to the Tridelity shader as _LimitsX and _LimitsY.
    /// </summary>
    private Vector2 _wallSingleScreenResoltution;
    private Matrix4x4 _wallShiftMatrix;
    /// <summary>
    /// Chooses the draw method in OnPostRender; only SetStereoMaterial assigns it.
    /// </summary>
    private StereoTypeEnum _stereoType;

    public RenderTexture LeftOuterImage
    {
        get { return _leftOuterImage; }
        set { _leftOuterImage = value; }
    }


    public RenderTexture LeftImage
    {
        get { return _leftImage; }
        set { _leftImage = value; }
    }

    
    public RenderTexture MiddleImage
    {
        get { return _middleImage; }
        set { _middleImage = value; }
    }

    public RenderTexture RightImage
    {
        get { return _rightImage; }
        set { _rightImage = value; }
    }

    public RenderTexture RightOuterImage
    {
        get { return _rightOuterImage; }
        set { _rightOuterImage = value; }
    }

    public TridelityViewShaderEnum TrideliteyViewShader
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
	    Init();
	}

	/// <summary>
	/// Each setting is read only if its key exists, so missing keys keep the current values. The
	/// material resets to NormalMaterial before the stereo check, so calling Init again with Stereo
	/// off restores the plain material.
	/// </summary>
	public void Init() {
		if(ConfigManager.Instance.HasProperty("NoHorScreens")) {
			nrScreensHorizontal = ConfigManager.Instance.GetInt("NoHorScreens");
		}
		if(ConfigManager.Instance.HasProperty("NoVertScreens")) {
			nrScreensVertical = ConfigManager.Instance.GetInt("NoVertScreens");
		}
        if (ConfigManager.Instance.HasProperty("BorderX"))
        {
            borderX = ConfigManager.Instance.GetFloat("BorderX");
        }
        if (ConfigManager.Instance.HasProperty("BorderY"))
        {
            borderY = ConfigManager.Instance.GetFloat("BorderY");
        }
        _material = NormalMaterial;
        if (ConfigManager.Instance.HasProperty("Stereo")) {
            SetStereoMaterial();
        }
	}

    /// <summary>
    /// Stereo true gives side-by-side unless the ScreenCompositor instance is in Tridelity mode,
    /// which overrides both material and type; Stereo false leaves both unchanged.
    /// </summary>
    private void SetStereoMaterial() {
        if (ConfigManager.Instance.GetBool("Stereo")) {
            _material = SideBySideMaterial;
            _stereoType = StereoTypeEnum.SideBySide;
            if (ScreenCompositor.GetInstance().m_StereoType == StereoTypeEnum.Tridelity)
            {
                _material = TridelityMaterial;
                _stereoType = StereoTypeEnum.Tridelity;
            }
        }
    }



    /// <summary>
    /// Maps the source rect's texture coordinates onto the destination rect in viewport space,
    /// drawing _leftImage only.
    /// </summary>
    void DrawQuad(Rect source, Rect destination)
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.LoadIdentity();
        _material.SetPass(0);
        _material.SetTexture("_MainTex", _leftImage);
        GL.Begin(GL.QUADS);
        GL.TexCoord2(source.x, source.y);
        GL.Vertex3(destination.x, destination.y, 0.1f);

        GL.TexCoord2(source.x+source.width, source.y);
        GL.Vertex3(destination.x + destination.width, destination.y, 0.1f);

        GL.TexCoord2(source.x+source.width, source.y+source.height);
        GL.Vertex3(destination.x + destination.width, destination.y + destination.height, 0.1f);

        GL.TexCoord2(source.x, source.y+source.height);
        GL.Vertex3(destination.x, destination.y + destination.height, 0.1f);

        GL.End();

        GL.PopMatrix();
    }

    /// <summary>
    /// Same quad as DrawQuad, but also binds _rightImage as _RightTex so the side-by-side shader
    /// can read both images.
    /// </summary>
    void DrawSideBySideQuad(Rect source, Rect destination)
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.LoadIdentity();
        _material.SetPass(0);
        _material.SetTexture("_MainTex", _leftImage);
        _material.SetTexture("_RightTex", _rightImage);


        GL.Begin(GL.QUADS);
        GL.TexCoord2(source.x, source.y);
        GL.Vertex3(destination.x, destination.y, 0.1f);

        GL.TexCoord2(source.x + source.width, source.y);
        GL.Vertex3(destination.x + destination.width, destination.y, 0.1f);

        GL.TexCoord2(source.x + source.width, source.y + source.height);
        GL.Vertex3(destination.x + destination.width, destination.y + destination.height, 0.1f);

        GL.TexCoord2(source.x, source.y + source.height);
        GL.Vertex3(destination.x, destination.y + destination.height, 0.1f);

        GL.End();

        GL.PopMatrix();
    }

    /// <summary>
    /// Binds all five views plus the wall resolution and shift matrix. Textures go to _material,
    /// which equals TridelityMaterial whenever this path is chosen, because SetStereoMaterial sets
    /// both together.
    /// </summary>
    void DrawTridelityQuad(Rect source, Rect destination)
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.LoadIdentity();

        TridelityMaterial.SetPass((int)_tridelityViewShader);
        TridelityMaterial.SetFloat("_LimitsX", _wallSingleScreenResoltution.x);
        TridelityMaterial.SetFloat("_LimitsY", _wallSingleScreenResoltution.y);
        TridelityMaterial.SetMatrix("Shifts", _wallShiftMatrix);

        _material.SetTexture("_LeftOuterTex", _leftOuterImage);
        _material.SetTexture("_LeftTex", _leftImage);
        _material.SetTexture("_MiddleTex", _middleImage);
        _material.SetTexture("_RightTex", _rightImage);
        _material.SetTexture("_RightOuterTex", _rightOuterImage);


        GL.Begin(GL.QUADS);
        GL.TexCoord2(source.x, source.y);
        GL.Vertex3(destination.x, destination.y, 0.1f);

        GL.TexCoord2(source.x + source.width, source.y);
        GL.Vertex3(destination.x + destination.width, destination.y, 0.1f);

        GL.TexCoord2(source.x + source.width, source.y + source.height);
        GL.Vertex3(destination.x + destination.width, destination.y + destination.height, 0.1f);

        GL.TexCoord2(source.x, source.y + source.height);
        GL.Vertex3(destination.x, destination.y + destination.height, 0.1f);

        GL.End();

        GL.PopMatrix();

    }

    void OnPostRender()
    {
        // Clearing the active texture, the camera's target and the render target sends the grid to
        // the screen itself, which is then cleared to white.
        RenderTexture.active = null;
        GetComponent<Camera>().targetTexture = null;
        Graphics.SetRenderTarget(null);
        GL.Clear(true, true, Color.white);

        // Each grid cell takes 1/n of the texture per axis; with two columns, column 1 spans u
        // 0.5..1. With zero screens on an axis the loops draw nothing.
        var UVwidth = 1.0f / nrScreensHorizontal;
        var UVheight = 1.0f / nrScreensVertical;
        for (int h = 0; h < nrScreensHorizontal; h++)
        {
            //do the calculations for the screen width
            var screenWidth = (float)h / Mathf.Max(1, nrScreensHorizontal - 1);
            // leftX and rightX scale the screen's slice about an anchor at h/(n-1) by borderX.
            // With n=2, h=1 and borderX=2 the anchor is 1, so the slice 0.5..1 becomes 0..1. With
            // only one screen, the divisor is held at 1, so the anchor is 0.
            var screenDev = (float)h / nrScreensHorizontal;
            var screenWidthMax = (float)(h + 1) / nrScreensHorizontal;
            var leftX = (screenDev - screenWidth) * borderX + screenWidth;
            var rightX = (screenWidthMax - screenWidth) * borderX + screenWidth;
            for (int v = 0; v < nrScreensVertical; v++)
            {
                //do calculations for the screen height  
                var screenHeight = (float)v / Mathf.Max(1, nrScreensVertical - 1);
                // Uses the same anchor scaling as the horizontal case; with three rows, v=1 and
                // borderY=1.05, the anchor is 0.5, so the cell 0.333..0.667 widens to
                // 0.325..0.675.
                var screenHeightDev = (float)v / nrScreensVertical;
                var screenHeightMax = (float)(v + 1) / nrScreensVertical;
                var beginY = (screenHeightDev - screenHeight) * borderY + screenHeight;
                var endY = (screenHeightMax - screenHeight) * borderY + screenHeight;
                // sourceRect is the plain grid cell and destRect the border-scaled one.
                Rect sourceRect = new Rect(h * UVwidth, v * UVheight, UVwidth, UVheight);
                Rect destRect = new Rect(leftX, beginY, rightX - leftX, endY - beginY);

                // The draw methods take (source, destination), so here destRect supplies the
                // texture coordinates and sourceRect the vertex positions on screen.
                switch (_stereoType) {
                    case StereoTypeEnum.SideBySide:
                        DrawSideBySideQuad(destRect, sourceRect);
                        break;
                    case StereoTypeEnum.Tridelity:
                        DrawTridelityQuad(destRect, sourceRect);
                        break;
                    default:
                        DrawQuad(destRect, sourceRect);
                        break;
                }
            }
        }
    }
}
