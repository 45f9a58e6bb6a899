/*
 * Builds the render targets that each priority's screen layer draws into, and wires them to the
 * output script on the main camera. Init must run first. It records this object as the instance
 * GetInstance returns and reads the stereo, multi-screen and render-to-texture flags from
 * ConfigManager. It then picks one output path, creating render textures and handing them to
 * LineByLineScript, Tridelity or MultiScreenBorder. RequestLayer later adds a ScreenLayer
 * component for each priority, sized from a matching SetLayerDefinition entry and bound to the
 * textures made in Init. It keeps each layer in LayerList so later lookups by that priority return
 * the same layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenCompositor : MonoBehaviour {
	/// <summary>
	/// Five view indices ordered from leftmost to rightmost, passed to ScreenLayer and the renderer
	/// to tell views apart. Two-view stereo uses only Left and Right; five-view output uses all
	/// five.
	/// </summary>
	public const int c_StereoSide_LeftOuter = 0;
	public const int c_StereoSide_Left = 1;
	public const int c_StereoSide_None = 2;
	public const int c_StereoSide_Right = 3;
	public const int c_StereoSide_RightOuter = 4;

	/// <summary>
	/// Filled by SetLayerDefinition. Several entries may share a layer number, and
	/// GetLayerDefinition returns the first of them.
	/// </summary>
	private List<LayerDefinitionsListObject> LayerDefinitionsList;

	/// <summary>
	/// Holds at most one entry per priority, because RequestLayer reuses an existing entry before
	/// adding a new one.
	/// </summary>
	private List<LayerListObject> LayerList;

    private GC2dRenderer _renderer;

    // normal stereo
    private RenderTexture _LeftOuterRenderTexture;
    /// <summary>
    /// Eye targets for two-view stereo, and the outermost views in five-view mode. Multi-screen
    /// without stereo uses only the left one. In plain output both stay null.
    /// </summary>
    private RenderTexture _RightOuterRenderTexture;

    // tridelity stereo
    private RenderTexture _LeftRenderTexture;
    private RenderTexture _MiddleRenderTexture;
    private RenderTexture _RightRenderTexture;

    /// <summary>
    /// Shared target for every layer in render-to-texture-only mode. Init creates it only on that
    /// path; otherwise it stays null.
    /// </summary>
    private RenderTexture _rtRenderToTexture;
	public RenderTexture RtRenderToTexture { 
		get { return this._rtRenderToTexture; } 
	}

    // tridelity settings
    Vector2 _trideltyWallSingleScreenResolution;
    /// <summary>
    /// Handed to the five-view output scripts. It stays the all-zero matrix when
    /// TridelityWallShifts is absent.
    /// </summary>
    Matrix4x4 _tridelityWallShiftMatrix;

    
    /// <summary>
    /// Read from config in Init and changeable later by SetStereo. Textures and output scripts,
    /// however, are set up only during Init.
    /// </summary>
    protected bool m_bRenderStereo;

	protected float m_fStereoStrength = 1.0f;
	/// <summary>
	/// Horizontal camera offset handed to each layer. The left camera sits at its negative and the
	/// right at its positive value; five-view outer cameras use twice it.
	/// </summary>
	protected float m_fStereoStrength3d;
	/// <summary>
	/// Keeps its enum default unless stereo is on. RequestLayer treats that default like
	/// SideBySide.
	/// </summary>
	public StereoTypeEnum m_StereoType;

    protected bool m_bUseMultiScreen;
    protected bool m_bUseRenderToTextureOnly;

    private TridelityViewShaderEnum _tridelityViewShader;

    /// <summary>
    /// Null until Init runs; a later Init on another compositor replaces it.
    /// </summary>
    private static ScreenCompositor _instance;

    public static ScreenCompositor GetInstance()
    {
        return _instance;
    }

    void Start()
    {
    }

    public GC2dRenderer GetRenderer()
    {
        return this._renderer;
    }

    /// <summary>
    /// Config is read in the order below because Initialize_StereoType checks m_bRenderStereo, so
    /// Initialize_IsStereoActive must run before it. Stereo takes precedence over multi-screen, and
    /// multi-screen over render-to-texture-only.
    /// </summary>
    public void Init(GC2dRenderer renderer)
    {
        _instance = this;
        LayerList = new List<LayerListObject>();
        LayerDefinitionsList = new List<LayerDefinitionsListObject>();
        
        _renderer = renderer;

        Initialize_IsStereoActive();
        Initialize_StereoType();
        Initialize_StereoStrenght();
        Initialize_StereoStrength3D();
        Initialize_Multiscreen();
        Initialize_RenderToTextureOnly();
        
        if (IsStereoEnabled())
        {
            SetupStereo();
        }
        else if (IsMultiScreenEnabled())
        {
            // One screen-sized texture with a 16-bit depth buffer. RequestLayer passes it to every
            // layer as the left target.
            _LeftOuterRenderTexture = new RenderTexture(Screen.width, Screen.height, 16);
            MultiScreenBorder multiscreenBorderScript = Camera.main.GetComponent<MultiScreenBorder>();
            multiscreenBorderScript.enabled = true;
            try
            {
                multiscreenBorderScript.LeftImage = _LeftOuterRenderTexture;
            }
            catch (System.NullReferenceException e)
            {
                MonoBehaviour.print("No MultiScreenBorder found on MainCamera: " + e.Message);
            }
        }
        else if(IsRenderToTextureOnlyEnabled())
        {
            // A zero width or height falls back to the screen size. For example, (0,1080) becomes
            // Screen.width by Screen.height.
            Vector2 resolution = ResolutionManager.GetInstance().GetResolution();
            if(resolution.x == 0 || resolution.y == 0)
            {
                resolution = new Vector2(Screen.width, Screen.height);
            }
            Debug.Log("Player ScreenCompositor Init: " + resolution.ToString());
            // 24-bit depth buffer; other code reads it through RtRenderToTexture.
            this._rtRenderToTexture = new RenderTexture((int)resolution.x, (int)resolution.y, 24);
        }
        else
        {
            // With no special mode set, layers get no target texture, so their cameras draw
            // straight to the screen in place of the main camera.
            Camera.main.enabled = false;
        }
    }

    // ***  STEREO  *** //
    private void Initialize_IsStereoActive()
    {
        // A missing key leaves stereo off. Turning stereo on presets SideBySide, so a missing
        // StereoType still gives two-view output.
        if (ConfigManager.Instance.HasProperty("Stereo"))
        {
            this.m_bRenderStereo = ConfigManager.Instance.GetBool("Stereo");

            if (m_bRenderStereo)
            {
                this.m_StereoType = StereoTypeEnum.SideBySide;
            }
        }
    }

    private void Initialize_StereoType()
    {
        if(m_bRenderStereo && ConfigManager.Instance.HasProperty("StereoType"))
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not in
            // StereoTypeEnum.
            this.m_StereoType = (StereoTypeEnum)System.Enum.Parse(typeof(StereoTypeEnum), ConfigManager.Instance.GetString("StereoType"));
        }
    }

    private void Initialize_StereoStrenght()
    {
        if (ConfigManager.Instance.HasProperty("StereoStrength"))
        {
            this.m_fStereoStrength = ConfigManager.Instance.GetFloat("StereoStrength");
        }
    }
    private void Initialize_StereoStrength3D()
    {
        if (ConfigManager.Instance.HasProperty("StereoStrength3d"))
        {
            this.m_fStereoStrength3d = ConfigManager.Instance.GetFloat("StereoStrength3d");
        }
    }

    // ***  MULTI SCREEN  *** //
    private void Initialize_Multiscreen()
    {
        if (ConfigManager.Instance.HasProperty("MultiScreen"))
        {
            this.m_bUseMultiScreen = ConfigManager.Instance.GetBool("MultiScreen");
        }
    }

    // ***  TRIDELITY  *** //
    private void Initialize_TridelityMonitorType()
    {
        // Set default
        _tridelityViewShader = TridelityViewShaderEnum.ML;

        if (ConfigManager.Instance.HasProperty("TridelityMonitorType"))
        {
            // An unknown monitor type name throws here, just as with StereoType.
            this._tridelityViewShader = (TridelityViewShaderEnum)System.Enum.Parse(typeof(TridelityViewShaderEnum), ConfigManager.Instance.GetString("TridelityMonitorType"));
        }
    }

    private void Initialize_TridelityWallSingleScreenResolution()
    {
        float width = 1920, height = 1080;
        if (ConfigManager.Instance.HasProperty("TridelityWallSingleScreenResolution"))
        {
            // Expects width and height separated by ';'. For example, "1280;720" gives (1280,720);
            // a list of any other length keeps 1920x1080.
            List<string> values = ConfigManager.Instance.GetStringListBySeparator("TridelityWallSingleScreenResolution", ';');
            if (values.Count == 2)
            {
                width = System.Convert.ToSingle(values[0]);
                height = System.Convert.ToSingle(values[1]);
            }
        }

        this._trideltyWallSingleScreenResolution = new Vector2(width, height);
    }

    private void Initialize_RenderToTextureOnly()
    {
        if (ConfigManager.Instance.HasProperty("RenderToTextureOnly"))
        {
            this.m_bUseRenderToTextureOnly = ConfigManager.Instance.GetBool("RenderToTextureOnly");
        }
    }


    // ***  TIRDELITY WALL SHIFTS *** //
    private void InitializeWallShifts()
    {
        // The struct default is the all-zero matrix, which is kept when the key is missing.
        _tridelityWallShiftMatrix = new Matrix4x4();

        if (ConfigManager.Instance.HasProperty("TridelityWallShifts"))
        {
            _tridelityWallShiftMatrix = ConfigManager.Instance.GetMatrixBySeperator("TridelityWallShifts", ';');
        }
    }

    // ***  STEREO SETUP  *** //
    private void SetupStereo()
    {
        // Any other StereoType value sets up no textures and no output script.
        if (this.m_StereoType == StereoTypeEnum.SideBySide)
        {
            Debug.Log("Normal StereoSettings");
            SetupStereo_NormalMode();
        }
        else if (this.m_StereoType == StereoTypeEnum.Tridelity)
        {
            Debug.Log("Tridality StereoSettings");
            SetupStereo_TridelityMode();
        }
    }

    // ***  NORMAL STEREO SETTINGS  *** //
    private void SetupStereo_NormalMode()
    {
        // Both eye textures are screen-sized with a 16-bit depth buffer; any that already exist
        // are kept.
        this.CreateStereoTextures();

        if (!this.IsMultiScreenEnabled())
        {
            // Without multi-screen the two eyes go to LineByLineScript; with it they go to
            // MultiScreenBorder.
            LineByLineScript lineByLine = Camera.main.GetComponent<LineByLineScript>();
            lineByLine.enabled = true;
            try
            {
                lineByLine.LeftImage = _LeftOuterRenderTexture;
                lineByLine.RightImage = _RightOuterRenderTexture;
                // StereoSwitch swaps which texture each output eye reads. The layer cameras and
                // their positions stay unchanged.
                if (ConfigManager.Instance.HasProperty("StereoSwitch") && ConfigManager.Instance.GetBool("StereoSwitch"))
                {
                    lineByLine.LeftImage = _RightOuterRenderTexture;
                    lineByLine.RightImage = _LeftOuterRenderTexture;
                }
            }
            catch (System.NullReferenceException e)
            {
                MonoBehaviour.print("No LineByLineScript found on MainCamera: " + e.Message);
            }
        }
        else
        {
            MultiScreenBorder multiscreenBorderScript = Camera.main.GetComponent<MultiScreenBorder>();
            multiscreenBorderScript.enabled = true;
            try
            {
                multiscreenBorderScript.LeftImage = _LeftOuterRenderTexture;
                multiscreenBorderScript.RightImage = _RightOuterRenderTexture;
                if (ConfigManager.Instance.HasProperty("StereoSwitch") && ConfigManager.Instance.GetBool("StereoSwitch"))
                {
                    multiscreenBorderScript.LeftImage = _RightOuterRenderTexture;
                    multiscreenBorderScript.RightImage = _LeftOuterRenderTexture;
                }
            }
            catch (System.NullReferenceException e)
            {
                MonoBehaviour.print("No MultiScreenBorder found on MainCamera: " + e.Message);
            }
        }
    }

    // ***  TRIDELITY STEREO SETTINGS  *** //
    private void SetupStereo_TridelityMode()
    {
        // The textures and all three config reads are complete before any value is copied to an
        // output script below.
        CreateTridelityStereoTextures();
        Initialize_TridelityMonitorType();
        Initialize_TridelityWallSingleScreenResolution();
        InitializeWallShifts();

        if (!IsMultiScreenEnabled())
        {
            // The single-screen and multi-screen paths receive the same five textures, view
            // shader, wall resolution and shift matrix.
            Tridelity tridelityScript = Camera.main.GetComponent<Tridelity>();
            tridelityScript.enabled = true;
            try
            {
                tridelityScript.LeftOuterRenderTexture = _LeftOuterRenderTexture;
                tridelityScript.LeftRenderTexture = _LeftRenderTexture;
                tridelityScript.MiddleRenderTexture = _MiddleRenderTexture;
                tridelityScript.RightRenderTexture = _RightRenderTexture;
                tridelityScript.RightOutertRenderTexture = _RightOuterRenderTexture;
                tridelityScript.TridelityViewShader = _tridelityViewShader;
                tridelityScript.WallSingleScreenResoltution = _trideltyWallSingleScreenResolution;
                tridelityScript.WallShiftMatrix = _tridelityWallShiftMatrix;
            }
            catch (System.NullReferenceException e)
            {
                MonoBehaviour.print("No Tridelity Script found on MainCamera: " + e.Message);
            }
        }
        else
        {
            MultiScreenBorder multiscreenBorderScript = Camera.main.GetComponent<MultiScreenBorder>();
            multiscreenBorderScript.enabled = true;
            try
            {
                multiscreenBorderScript.LeftOuterImage = _LeftOuterRenderTexture;
                multiscreenBorderScript.LeftImage = _LeftRenderTexture;
                multiscreenBorderScript.MiddleImage = _MiddleRenderTexture;
                multiscreenBorderScript.RightImage = _RightRenderTexture;
                multiscreenBorderScript.RightOuterImage = _RightOuterRenderTexture;
                multiscreenBorderScript.TrideliteyViewShader = _tridelityViewShader;
                multiscreenBorderScript.WallSingleScreenResoltution = _trideltyWallSingleScreenResolution;
                multiscreenBorderScript.WallShiftMatrix = _tridelityWallShiftMatrix;
            }
            catch (System.NullReferenceException e)
            {
                MonoBehaviour.print("No MultiScreenBorder found on MainCamera: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Call this before RequestLayer for the same number, because the definition is read only when
    /// the layer is first created. A second definition for the same number has no effect, since
    /// lookup returns the first.
    /// </summary>
    public void SetLayerDefinition(int layer, Vector2 size, Vector2 position)
    {
        LayerDefinitionsListObject layerDefinitionsListObject = new LayerDefinitionsListObject(layer, size, position);
        LayerDefinitionsList.Add(layerDefinitionsListObject);
    }

    /// <summary>
    /// Linear search returning the first match. An unknown layer yields a fresh default of 100x100
    /// at (0,0), which means full size at the origin in ScreenLayer's percent units.
    /// </summary>
    public LayerDefinitionsListObject GetLayerDefinition(int layer)
    {
        foreach (LayerDefinitionsListObject layerDefinitionsListObject in LayerDefinitionsList)
        {
            if (layerDefinitionsListObject.Layer == layer) return layerDefinitionsListObject;
        }
        return new LayerDefinitionsListObject();
    }

    /// <summary>
    /// Returns the layer's current absolute size, or (0,0) when no layer has this priority.
    /// </summary>
    public Vector2 GetLayerTextureSize(int layer)
    {
        Vector2 result = Vector2.zero;
        foreach (LayerListObject llo in LayerList)
        {
            if (llo.Priority == layer)
            {
                result = llo.Layer.GetTextureSize();
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Only the layer registered with this priority receives the texture.
    /// </summary>
    public void SetTexture(int layer, RenderTexture texture)
    {
        foreach (LayerListObject layerListObject in LayerList)
        {
            if (layerListObject.Priority == layer) layerListObject.Layer.SetTexture(texture);
        }
    }

    /// <summary>
    /// Returns the live list, so callers see later additions and can also change it.
    /// </summary>
    public List<LayerListObject> GetLayerList()
    {
        return LayerList;
    }

    /// <summary>
    /// Returns the existing layer for this priority, ignoring layerType. Otherwise it creates one
    /// on this GameObject. Size and position must be set before Init, because Init reads them to
    /// build textures and viewports.
    /// </summary>
    public ScreenLayer RequestLayer(int priority, ScreenLayerType layerType)
    {
        ScreenLayer layer = null;
        foreach (LayerListObject layerListObject in LayerList)
        {
            if (layerListObject.Priority == priority)
            {
                layer = layerListObject.Layer;
                break;
            }
        }

        if (layer == null)
        {
            layer = gameObject.AddComponent<ScreenLayer>();
            layer.SetSize(this.GetLayerDefinition(priority).Size);
            layer.SetPosition(GetLayerDefinition(priority).Position);

            // In render-to-texture-only mode every layer draws into the one shared texture and
            // gets no right target. Otherwise layers get the outer pair, which are null when
            // neither stereo nor multi-screen is on.
            if (m_StereoType == StereoTypeEnum.SideBySide || m_StereoType == default(StereoTypeEnum))
            {
                if (!IsRenderToTextureOnlyEnabled())
                {
                    layer.Init(gameObject.transform, layerType, priority, this._renderer, IsStereoEnabled(), _LeftOuterRenderTexture, _RightOuterRenderTexture, m_fStereoStrength3d);
                }
                else
                {
                    layer.Init(gameObject.transform, layerType, priority, this._renderer, IsStereoEnabled(), this._rtRenderToTexture, null, m_fStereoStrength3d);
                }
            }
            else if (m_StereoType == StereoTypeEnum.Tridelity)
            {
                // Five-view layers use the ScreenLayer.Init overload that takes all five targets.
                layer.Init(gameObject.transform, layerType, priority, this._renderer, IsStereoEnabled(), _LeftOuterRenderTexture, this._LeftRenderTexture, _MiddleRenderTexture, _RightRenderTexture, _RightOuterRenderTexture, m_fStereoStrength3d);
            }

            var layerListObject = new LayerListObject(priority, layer);
            LayerList.Add(layerListObject);
        }

        return layer;
    }

    // ***  CREATING TEXTURES  ***  //
    private void CreateStereoTextures()
    {
        if( _LeftOuterRenderTexture == null)
        {
            _LeftOuterRenderTexture = new RenderTexture(Screen.width, Screen.height, 16);
        }

    if(_RightOuterRenderTexture == null)
        {
            _RightOuterRenderTexture = new RenderTexture(Screen.width, Screen.height, 16);
        }
    }

    /// <summary>
    /// Each of the five views gets its own texture; any texture already set is kept.
    /// </summary>
    private void CreateTridelityStereoTextures()
    {
        if( _LeftOuterRenderTexture == null)
        {
            _LeftOuterRenderTexture = CreateTridelityRenderTexture();
        }

        if( _LeftRenderTexture == null)
        {
            _LeftRenderTexture = CreateTridelityRenderTexture();
        }
        
        if(_MiddleRenderTexture == null)
        {
            _MiddleRenderTexture = CreateTridelityRenderTexture();
        }
        
        if(_RightRenderTexture == null)
        {
            _RightRenderTexture = CreateTridelityRenderTexture();
        }
        
        if(_RightOuterRenderTexture == null)
        {
            _RightOuterRenderTexture = CreateTridelityRenderTexture();
        }
    }

    /// <summary>
    /// Screen-sized, with a 24-bit depth buffer, 2x multisampling and trilinear filtering. The size
    /// is fixed here, so a later screen resize does not change it.
    /// </summary>
    private RenderTexture CreateTridelityRenderTexture()
    {
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        renderTexture.antiAliasing = 2;
        renderTexture.filterMode = FilterMode.Trilinear;

        return renderTexture;
    }

    public bool IsMultiScreenEnabled()
    {
        return this.m_bUseMultiScreen;
    }

    public bool IsRenderToTextureOnlyEnabled()
    {
        return m_bUseRenderToTextureOnly;
    }

    /// <summary>
    /// Changes only the flag. Textures and output scripts from Init stay as they were, while layers
    /// created afterwards by RequestLayer receive the new value.
    /// </summary>
    public virtual void SetStereo(bool bStereo)
    {
        this.m_bRenderStereo = bStereo;
    }

    public bool IsStereoEnabled()
    {
        return m_bRenderStereo;
    }

    /// <summary>
    /// Scans the whole list and returns the last match, or null if none. RequestLayer keeps
    /// priorities unique, so this agrees with its lookup.
    /// </summary>
    public ScreenLayer GetScreenLayer(int layerNumber)
    {
        ScreenLayer chosenScreenLayer = null;
        foreach (LayerListObject layerObject in LayerList)
        {
            if (layerObject.Priority == layerNumber)
            {
                chosenScreenLayer = layerObject.Layer;
            }
        }
        return chosenScreenLayer;
    }

    /// <summary>
    /// Each layer's Reset restores neutral offsets and scale factors; only 2D layers are affected.
    /// </summary>
    public void ResetScreenLayers()
    {
        foreach (LayerListObject layerObject in LayerList)
        {
            layerObject.Layer.Reset();
        }
    }

	/// <summary>
	/// Requested size and position of a layer, in percent, keyed by layer number.
	/// </summary>
	public class LayerDefinitionsListObject
	{
		public int Layer;
		public Vector2 Size;
		public Vector2 Position;

		public LayerDefinitionsListObject()
		{
			Layer = 0;
			Size = new Vector2(100, 100);
			Position = new Vector2(0, 0);
		}

		public LayerDefinitionsListObject(int layer, Vector2 size, Vector2 position)
		{
			Layer = layer;
			Size = size;
			Position = position;
		}
	}

	/// <summary>
	/// Pairs a created ScreenLayer with the priority it was requested under.
	/// </summary>
	public class LayerListObject
	{
		public ScreenLayer Layer;
		public int Priority;

		public LayerListObject()
		{
			Priority = 0;
			Layer = null;
		}

		public LayerListObject(int priority, ScreenLayer layer)
		{
			Priority = priority;
			Layer = layer;
		}
	}
}
