/*
 * Sets up the cameras for one compositing layer, then either feeds them renderer textures through
 * ScreenLayerTextureCopy for 2D content or gives them a viewport for 3D content. Init must follow
 * SetSize and SetPosition, whose percent values it turns into absolute texture sizes and camera
 * viewports. It creates a child GameObject on a Unity layer derived from the priority, with one,
 * two or five cameras. The five-view overload also skews each camera's projection so the views
 * converge at a focal distance. The later setters act only through the left camera.
 */
using UnityEngine;

public class ScreenLayer : MonoBehaviour {
    /// <summary>
    /// Priority 0 maps to Unity layer 8. GameObject.layer accepts 0 to 31, so priorities up to 23
    /// fit.
    /// </summary>
    public const int FirstUnityUserLayer = 8;

    /// <summary>
    /// Absolute size: the percent size times the screen size in Init, then times the texture size
    /// in SetTexture.
    /// </summary>
    private float _absoluteWidth;
    private float _absoluteHeight;

    private GameObject _screenLayer;
    private ScreenLayerType _layerType;

    private GameObject _layerObjCameraLeft;
    private GameObject _layerObjCameraRight;

    private GameObject _layerObjCameraLeftOuter;
    private GameObject _layerObjCameraRightOuter;
    private GameObject _layerobjCameraMiddle;

    /// <summary>
    /// Only the left view's copy is kept, so SetTexture reaches the left view alone.
    /// </summary>
    private ScreenLayerTextureCopy _textureCopyLeft;

    /// <summary>
    /// Percent of the target. (100,100) covers all of it, and position is measured from the
    /// top-left, as the viewport math in Init shows.
    /// </summary>
    private Vector2 _size = new Vector2(100, 100);
    private Vector2 _position = new Vector2(0, 0);

    #region > INITIALIZERS <
    public void Init(Transform parent, ScreenLayerType layerType = ScreenLayerType.empty, int priority = 0, GC2dRenderer renderer = null, bool stereo = false, RenderTexture renderTexture = null, RenderTexture renderTextureRight = null, float stereoStrength3d=0.0f)
    {
        // General
        _screenLayer = new GameObject("Layer " + priority);
        _screenLayer.layer = GetLayerIndex(priority);
        _screenLayer.transform.parent = parent;

        // For renderer
        float relativeWidth = _size.x / 100;
        float relativeHeight = _size.y / 100;
        // For example, size (50,40) with ScreenSizeManager at 1920x1080 gives relative 0.5 by 0.4
        // and an absolute size of 960 by 432.
        this._absoluteWidth = relativeWidth * ScreenSizeManager.Width;
        this._absoluteHeight = relativeHeight * ScreenSizeManager.Height;

        // Screen Layers
        if (stereo)
        {
            // Left at x = -strength and right at +strength, with no frustum shift, so the two
            // views differ only by this parallel offset.
            _layerObjCameraLeft = CreateLayerCamera("Camera Left", priority, renderTexture, -(stereoStrength3d));
            _layerObjCameraRight = CreateLayerCamera("Camera Right", priority, renderTextureRight, stereoStrength3d);
        }
        else
        {
            // Mono uses a single camera, which stands in as the left camera for every later call.
            _layerObjCameraLeft = CreateLayerCamera("Camera", priority, renderTexture);
        }        

        _layerType = layerType;

        switch (_layerType)
        {
            case ScreenLayerType.layer2d:
                // Asks the renderer for a left-view texture of the absolute layer size. The copy
                // component on the left camera gets it together with the layer's target texture.
                RenderTexture rtTextureFlatLeft = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_Left);
                ScreenLayerTextureCopy textureCopyFlatLeft = _layerObjCameraLeft.AddComponent<ScreenLayerTextureCopy>();
                // Both copies use the layer size and position. Position is taken as a
                // percentage here, as in the 3D branch below.
                textureCopyFlatLeft.Init(renderTexture, rtTextureFlatLeft, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                this._textureCopyLeft = textureCopyFlatLeft;

                if (stereo)
                {
                    RenderTexture rtTextureFlatRight = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_Right);
                    ScreenLayerTextureCopy textureCopyFlatRight = _layerObjCameraRight.AddComponent<ScreenLayerTextureCopy>();
                    // The right copy uses the same layer size and position as the left copy.
                    textureCopyFlatRight.Init(renderTextureRight, rtTextureFlatRight, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                }
                break;

            case ScreenLayerType.layer3d:
                Rect rectCam;
                rectCam = new Rect();
                rectCam.width = _size.x / 100;
                rectCam.height = _size.y / 100;
                rectCam.x = _position.x / 100;
                // Unity viewports start at the bottom-left, so the top-based percent position is
                // flipped. Size (50,40) at position (10,20) gives x 0.1, y 1 - 0.4 - 0.2 = 0.4,
                // width 0.5 and height 0.4.
                rectCam.y = 1.0f - rectCam.height - (_position.y / 100);
                // Both cameras get the same viewport in stereo.
                _layerObjCameraLeft.GetComponent<Camera>().rect = rectCam;
                if (stereo)
                {
                    _layerObjCameraRight.GetComponent<Camera>().rect = rectCam;
                }
                break;

            case ScreenLayerType.empty:
            default:
                // Only the references are cleared; the camera objects made above stay in the scene
                // under the layer object. GetCameraObject then returns null.
                _layerObjCameraLeft = null;
                _layerObjCameraRight = null;
                break;
        }
    }

    public void Init(Transform parent, ScreenLayerType layerType = ScreenLayerType.empty, int priority = 0, GC2dRenderer renderer = null, bool stereo = false, RenderTexture leftOuterRenderTexture = null, RenderTexture leftRenderTexture= null, RenderTexture middleRenderTexture= null, RenderTexture rightRenderTexture= null, RenderTexture rightOuterRenderTexture= null, float stereoStrength3d=0.0f)
    {
        // General
        _screenLayer = new GameObject("Layer " + priority);
        _screenLayer.layer = GetLayerIndex(priority);
        _screenLayer.transform.parent = parent;

        // For renderer
        float relativeWidth = _size.x / 100;
        float relativeHeight = _size.y / 100;
        this._absoluteWidth = relativeWidth * ScreenSizeManager.Width;
        this._absoluteHeight = relativeHeight * ScreenSizeManager.Height;

        // Screen Layers
        if (stereo)
        {
            // For stereo strength s, the cameras sit at -2s, -s, 0, s and 2s along x. Each gets a
            // frustum shifted toward the centre. Mono uses leftRenderTexture, not
            // leftOuterRenderTexture.
            _layerObjCameraLeftOuter = CreateLayerCamera_Tridelity("Camera Left Outer", priority, leftOuterRenderTexture, ScreenCompositor.c_StereoSide_LeftOuter, -(stereoStrength3d*2));
            _layerObjCameraLeft = CreateLayerCamera_Tridelity("Camera Left", priority, leftRenderTexture, ScreenCompositor.c_StereoSide_Left, -(stereoStrength3d));
            _layerobjCameraMiddle = CreateLayerCamera_Tridelity("Camera Middle", priority, middleRenderTexture, ScreenCompositor.c_StereoSide_None, 0);
            _layerObjCameraRight = CreateLayerCamera_Tridelity("Camera Right", priority, rightRenderTexture, ScreenCompositor.c_StereoSide_Right, stereoStrength3d);
            _layerObjCameraRightOuter = CreateLayerCamera_Tridelity("Camera Right Outer", priority, rightOuterRenderTexture, ScreenCompositor.c_StereoSide_RightOuter, stereoStrength3d*2);
        }
        else
        {
            _layerObjCameraLeft = CreateLayerCamera("Camera", priority, leftRenderTexture);
        }        

        _layerType = layerType;

        switch (_layerType)
        {
            case ScreenLayerType.layer2d:
                RenderTexture rtTextureFlatLeft = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_Left);
                ScreenLayerTextureCopy textureCopyFlatLeft = _layerObjCameraLeft.AddComponent<ScreenLayerTextureCopy>();
                // In stereo, the left view gets its copy here and the other four get theirs below,
                // each with its own renderer texture for its side.
                textureCopyFlatLeft.Init(leftRenderTexture, rtTextureFlatLeft, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                this._textureCopyLeft = textureCopyFlatLeft;

                if (stereo)
                { 
                    RenderTexture rtTextureFlatLeftOuter = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_LeftOuter);
                    RenderTexture rtTextureFlatMiddle = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_None);
                    RenderTexture rtTextureFlatRight = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_Right);
                    RenderTexture rtTextureFlatRightOuter = renderer.CreateLayerTexture(priority, _absoluteWidth, _absoluteHeight, ScreenCompositor.c_StereoSide_RightOuter);

                    ScreenLayerTextureCopy textureCopyFlatLeftOuter = _layerObjCameraLeftOuter.AddComponent<ScreenLayerTextureCopy>();
                    ScreenLayerTextureCopy textureCopyFlatMiddle = _layerobjCameraMiddle.AddComponent<ScreenLayerTextureCopy>();
                    ScreenLayerTextureCopy textureCopyFlatRight= _layerObjCameraRight.AddComponent<ScreenLayerTextureCopy>();
                    ScreenLayerTextureCopy textureCopyFlatRightOuter = _layerObjCameraRightOuter.AddComponent<ScreenLayerTextureCopy>();

                    textureCopyFlatLeftOuter.Init(leftOuterRenderTexture, rtTextureFlatLeftOuter, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                    textureCopyFlatMiddle.Init(middleRenderTexture, rtTextureFlatMiddle, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                    textureCopyFlatRight.Init(rightRenderTexture, rtTextureFlatRight, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                    textureCopyFlatRightOuter.Init(rightOuterRenderTexture, rtTextureFlatRightOuter, priority, relativeWidth, relativeHeight, _position.x / 100, _position.y / 100);
                    
                }
                break;

            case ScreenLayerType.layer3d:
                Rect rectCam;
                rectCam = new Rect();
                rectCam.width = _size.x / 100;
                rectCam.height = _size.y / 100;
                rectCam.x = _position.x / 100;
                rectCam.y = 1.0f - rectCam.height - (_position.y / 100);
                _layerObjCameraLeft.GetComponent<Camera>().rect = rectCam;
                if (stereo)
                {
                    _layerObjCameraLeftOuter.GetComponent<Camera>().rect = rectCam;
                    _layerobjCameraMiddle.GetComponent<Camera>().rect = rectCam;
                    _layerObjCameraRight.GetComponent<Camera>().rect = rectCam;
                    _layerObjCameraRightOuter.GetComponent<Camera>().rect = rectCam;
                }
                break;

            case ScreenLayerType.empty:
            default:
                _layerObjCameraLeftOuter= null;
                _layerObjCameraLeft = null;
                _layerobjCameraMiddle = null;
                _layerObjCameraRight = null;
                _layerObjCameraRightOuter= null;
                break;
        }
    }
    #endregion

    #region > GENERAL FUNCTIONS <
    /// <summary>
    /// Works only for 2D layers, the only type that sets _textureCopyLeft. It recomputes the
    /// absolute size from the new texture: for example, 50% of a 1024-wide texture gives 512, which
    /// GetTextureSize then reports.
    /// </summary>
    public void SetTexture(RenderTexture texture)
    {
        if (_textureCopyLeft != null)
        {
            Debug.Log("_textureCopyLeft set");
            float relativeWidth = _size.x/100;
		    float relativeHeight = _size.y/100;
		    this._absoluteWidth = relativeWidth * texture.width;
		    this._absoluteHeight = relativeHeight * texture.height;
            Debug.Log("_textureCopyLeft: " + _absoluteWidth + ", " + _absoluteHeight);
            _textureCopyLeft.SetLayerTexture(texture);
        }
    }

    public Vector2 GetTextureSize()
    {
        return new Vector2(_absoluteWidth, _absoluteHeight);
    }

    public void SetPosition(Vector2 position)
    {
        this._position = position;
    }

    public void SetSize(Vector2 size)
    {
        _size = size;
    }

    /// <summary>
    /// Places the camera at (strength, 3.3, -25) with a 30 degree field of view, rendering only
    /// this priority's Unity layer. Depth equals priority, so higher priorities draw later.
    /// Priority 0 clears to black and the rest clear only depth, so they draw over lower layers in
    /// the same target.
    /// </summary>
    private GameObject CreateLayerCamera(string name, int priority, RenderTexture renderTexture, float stereoStrength = 0f)
    {
        GameObject layerCamera = new GameObject(name);
        layerCamera.layer = GetLayerIndex(priority);
        layerCamera.transform.parent = _screenLayer.transform;
        layerCamera.transform.position = new Vector3(stereoStrength, 3.3f, -25);
        Camera cameraComponent = layerCamera.AddComponent<Camera>();
        cameraComponent.fieldOfView = 30;
        cameraComponent.depth = priority;
        cameraComponent.cullingMask = (1 << GetLayerIndex(priority));
        cameraComponent.backgroundColor = Color.black;
        cameraComponent.targetTexture = renderTexture;
        if (priority == 0)
        {
            cameraComponent.clearFlags = CameraClearFlags.SolidColor;
        }
        else
        {
            cameraComponent.clearFlags = CameraClearFlags.Depth;
        }
        layerCamera.AddComponent<GUILayer>();

        return layerCamera;
    }

    /// <summary>
    /// Same camera as CreateLayerCamera, plus an off-centre projection from FrustimShift for the
    /// given side.
    /// </summary>
    private GameObject CreateLayerCamera_Tridelity(string name, int priority, RenderTexture renderTexture, int nStereoSide, float stereoStrength=0f)
    {
        GameObject layerCamera = new GameObject(name);
        layerCamera.layer = GetLayerIndex(priority);
        layerCamera.transform.parent = _screenLayer.transform;
        layerCamera.transform.position = new Vector3(stereoStrength, 3.3f, -25);
        Camera cameraComponent = layerCamera.AddComponent<Camera>();
        cameraComponent.fieldOfView = 30;
        cameraComponent.depth = priority;
        cameraComponent.cullingMask = (1 << GetLayerIndex(priority));
        cameraComponent.backgroundColor = Color.black;
        cameraComponent.targetTexture = renderTexture;
        // Once projectionMatrix is assigned, later changes to fieldOfView or aspect no longer
        // affect the projection.
        cameraComponent.projectionMatrix = FrustimShift(cameraComponent, 25.0f, nStereoSide, stereoStrength);

        if (priority == 0)
        {
            cameraComponent.clearFlags = CameraClearFlags.SolidColor;
        }
        else
        {
            cameraComponent.clearFlags = CameraClearFlags.Depth;
        }
        layerCamera.AddComponent<GUILayer>();

        return layerCamera;
    }

    // Probably for tridelity stereo
    private Matrix4x4 FrustimShift(Camera cameraComponent, float focalDistance, int nStereoSide, float stereoStrenght = 0)
    {
        // Builds symmetric near-plane extents from field of view and aspect, then slides them by
        // |strength| * near / focalDistance. Left-side views slide right, right-side views slide
        // left, and the middle view stays centred. At the focal distance the slide equals
        // |strength| and cancels the camera's x offset. For example, with strength 0.5 and near
        // 0.3 the slide is 0.006, which grows to 0.5 at distance 25. The views therefore meet at z
        // = 0 when the camera's near clip plane matches the 0.3 used below.
        float l, r, t, b;
        float w, h;
        float fovRad;
        float aspect;

        // Degrees to radians; 30 degrees gives about 0.524.
        fovRad = cameraComponent.fieldOfView / 180.0f * Mathf.PI;
        aspect = cameraComponent.aspect;

        h = cameraComponent.nearClipPlane * Mathf.Tan(fovRad * 0.5f);
        w = cameraComponent.nearClipPlane / focalDistance;

        // The 0.0f * w terms keep l and r symmetric, which the middle view keeps.
        l = -aspect * h + 0.0f * w;
        r = aspect * h + 0.0f * w;

        if ((nStereoSide == ScreenCompositor.c_StereoSide_LeftOuter) || nStereoSide == ScreenCompositor.c_StereoSide_Left)
        {
            l = -aspect * h + Mathf.Abs(stereoStrenght) * w;
            r = aspect * h + Mathf.Abs(stereoStrenght) * w;

        }
        else if ((nStereoSide == ScreenCompositor.c_StereoSide_RightOuter) || nStereoSide == ScreenCompositor.c_StereoSide_Right)
        {
            l = -aspect * h - Mathf.Abs(stereoStrenght) * w;
            r = aspect * h - Mathf.Abs(stereoStrenght) * w;
        }
        b = -h;
        t = h;

        // Near and far are fixed at 0.3 and 1000 here, whatever the camera's own clip planes are.
        return PerspectiveOffCenter(l, r, b, t, 0.3f, 1000.0f);

    }

    /// <summary>
    /// Standard off-axis perspective matrix built from near-plane extents. x and y scale, a and b
    /// skew by the offset of the centre, c and d map depth to clip space, and row 3 puts -z into w.
    /// With left = -right the skew a is 0; with left == right the divisions are by zero.
    /// </summary>
    private Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x, y, a, b, c, d, e;

        x = (2.0f * near) / (right - left);
        y = (2.0f * near) / (top - bottom);
        a = (right + left) / (right - left);
        b = (top + bottom) / (top - bottom);
        c = -(far + near) / (far - near);
        d = -(2.0f * far * near) / (far - near);
        e = -1.0f;

        return new Matrix4x4()
        {
            [0, 0] = x,
            [0, 1] = 0,
            [0, 2] = a,
            [0, 3] = 0.0f,

            [1, 0] = 0,
            [1, 1] = y,
            [1, 2] = b,
            [1, 3] = 0,

            [2, 0] = 0,
            [2, 1] = 0,
            [2, 2] = c,
            [2, 3] = d,

            [3, 0] = 0,
            [3, 1] = 0,
            [3, 2] = e,
            [3, 3] = 0
        };


    }

    private int GetLayerIndex(int priority)
    {
        // The layer object and its cameras both use this index, and the culling mask selects only
        // it, so each priority renders only objects on its own Unity layer.
        return FirstUnityUserLayer + priority;
    }
    #endregion

    #region > LAYER SETTINGS <
    /// <summary>
    /// Like the other three setters, this acts only on the left view's copy and does nothing for 3D
    /// or empty layers.
    /// </summary>
    public void SetOffsetX(float offsetX)
    {
		if(_layerType == ScreenLayerType.layer2d)
		{
			ScreenLayerTextureCopy layerCopy = _layerObjCameraLeft.GetComponent<ScreenLayerTextureCopy>();
			layerCopy.SetOffsetX(offsetX);
		}
    }

    public void SetOffsetY(float offsetY)
    {
		if(_layerType == ScreenLayerType.layer2d)
		{
			ScreenLayerTextureCopy layerCopy = _layerObjCameraLeft.GetComponent<ScreenLayerTextureCopy>();
			layerCopy.SetOffsetY(offsetY);
		}
    }

    public void SetWidthFactor(float widthFactor)
    {
		if(_layerType == ScreenLayerType.layer2d)
		{
			ScreenLayerTextureCopy layerCopy = _layerObjCameraLeft.GetComponent<ScreenLayerTextureCopy>();
			layerCopy.SetWidthFactor(widthFactor);
		}
    }

    public void SetHeightFactor(float heightFactor)
    {
		if(_layerType == ScreenLayerType.layer2d)
		{
			ScreenLayerTextureCopy layerCopy = _layerObjCameraLeft.GetComponent<ScreenLayerTextureCopy>();
			layerCopy.SetHeightFactor(heightFactor);
		}
    }

    /// <summary>
    /// The left camera, which is the only camera in mono; null for empty layers.
    /// </summary>
    public GameObject GetCameraObject()
    {
        return _layerObjCameraLeft;
    }

    /// <summary>
    /// Neutral values: zero offsets and unit width and height factors.
    /// </summary>
    public void Reset()
    {
        SetOffsetX(0);
        SetOffsetY(0);
        SetWidthFactor(1);
        SetHeightFactor(1);
    }
    #endregion
}
