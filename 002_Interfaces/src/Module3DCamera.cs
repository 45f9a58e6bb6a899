/*
 * Adds a Camera component to the module's GameObject and configures it from XML after Module3D has
 * positioned it. Each setting takes the tag value or falls back to a fixed value. For the culling
 * mask and background colour, the fallback is the main camera's setting instead. renderingPath and
 * clearFlags keep the component's own value when their tag is absent. Visibility of this module is
 * the Camera's enabled state rather than a Renderer's.
 */
using UnityEngine;

public class Module3DCamera : Module3D
{
    #region Private member variables

    private Camera _camera;

    #endregion Private member variables

    #region Public member methods

    public override void Init(XMLNode node)
    {
        base.Init(node);

        // Added after base.Init, so the camera starts at the position, rotation and scale that
        // were already applied.
        _camera = gameObject.AddComponent<Camera>();

        XMLPropertyManager xpm = XMLPropertyManager.getInstance;

        if ( xpm.hasTag( node, "fieldOfView" ) )
        {
            float fieldOfView = xpm.GetFloat( node, "fieldOfView" );
            // Each setting is assigned only when it differs from the component's current value.
            if ( _camera.fieldOfView != fieldOfView )
            {
                _camera.fieldOfView = fieldOfView;
            }
        }
        else
        {
            if ( _camera.fieldOfView != 60 )
            {
                _camera.fieldOfView = 60;
            }
        }

        if ( xpm.hasTag( node, "nearClipPlane" ) )
        {
            float nearClipPlane = xpm.GetFloat( node, "nearClipPlane" );
            if ( _camera.nearClipPlane != nearClipPlane )
            {
                _camera.nearClipPlane = nearClipPlane;
            }
        }
        else
        {
            if ( _camera.nearClipPlane != 0.3f )
            {
                _camera.nearClipPlane = 0.3f;
            }
        }

        if ( xpm.hasTag( node, "farClipPlane" ) )
        {
            float farClipPlane = xpm.GetFloat( node, "farClipPlane" );
            if ( _camera.farClipPlane != farClipPlane )
            {
                _camera.farClipPlane = farClipPlane;
            }
        }
        else
        {
            if ( _camera.farClipPlane != 1000 )
            {
                _camera.farClipPlane = 1000;
            }
        }

        if ( xpm.hasTag( node, "renderingPath" ) )
        {
            RenderingPath path = xpm.GetRenderingPath( node );
            // The check compares against actualRenderingPath, the path the camera ends up using,
            // while the assignment goes to renderingPath.
            if ( _camera.actualRenderingPath != path )
            {
                _camera.renderingPath = path;
            }
        }

        if ( xpm.hasTag( node, "hdr" ) )
        {
            bool hdr = xpm.GetBool( node, "hdr" );
            if ( _camera.hdr != hdr )
            {
                _camera.hdr = hdr;
            }
        }
        else
        {
            if ( _camera.hdr != false )
            {
                _camera.hdr = false;
            }
        }

        if ( xpm.hasTag( node, "depth" ) )
        {
            float depth = xpm.GetFloat( node, "depth" );
            if ( _camera.depth != depth )
            {
                _camera.depth = depth;
            }
        }
        else
        {
            if( _camera.depth != -1 )
            {
                _camera.depth = -1;
            }
        }

        if ( xpm.hasTag( node, "layer" ) ) 
        {
            // The tag names one Unity layer, and 2 to the power of its index gives a mask with
            // only that bit set, so layer 8 gives 256. An unknown name yields -1, and 0.5 rounds
            // to 0, giving an empty mask.
            LayerMask layer = LayerMask.NameToLayer(xpm.GetString( node, "layer" ));
            float layerPowered = Mathf.Pow (2, layer.value);
            int layerAsInt = Mathf.RoundToInt(layerPowered);
            if( _camera.cullingMask != layerAsInt )
            {
                _camera.cullingMask = layerAsInt;
            }
        }
        else
        {
            // Without a layer tag, the camera renders the same layers as Camera.main.
            int layerAsInt = Camera.main.cullingMask;
            if (_camera.cullingMask != layerAsInt)
            {
                _camera.cullingMask = layerAsInt;
            }  
        }

        if ( xpm.hasTag( node, "clearFlags" ) && xpm.hasTag( node, "clearFlags" ) ) 
        {
            CameraClearFlags clearFlags = xpm.GetCameraClearFlags(node);
            if( _camera.clearFlags != clearFlags )
            {
                _camera.clearFlags = clearFlags;
            }
        }

        if ( xpm.hasTag( node, "backgroundColor" ) )
        {
            Color color = xpm.GetColor(node, "backgroundColor");
            if( _camera.backgroundColor != color )
            {
                _camera.backgroundColor = color;
            }
        }
        else
        {
            // Copied from Camera.main unconditionally when no colour tag is given.
            _camera.backgroundColor = Camera.main.backgroundColor; 
        }

        if ( xpm.hasTag( node, "useOcclusionCulling" ) ) 
        {
            bool useOcclusionCulling = xpm.GetBool( node, "useOcclusionCulling" );
            if( _camera.useOcclusionCulling != useOcclusionCulling )
            {
                _camera.useOcclusionCulling = useOcclusionCulling;
            }

            // layerCullSpherical is considered only when occlusion culling ends up on. With
            // culling on but no tag, it is forced to false.
            if (_camera.useOcclusionCulling == true) 
            {
                if ( xpm.hasTag( node, "layerCullSpherical" ) ) 
                {
                    bool layerCullSpherical = xpm.GetBool( node, "layerCullSpherical" );
                    if( _camera.layerCullSpherical != layerCullSpherical )
                    {
                        _camera.layerCullSpherical = layerCullSpherical;
                    }

                }else{
                    _camera.layerCullSpherical = false;
                }
            }
        }
        else
        {
            // Occlusion culling is off unless the tag turns it on.
            if(_camera.useOcclusionCulling != false)
            {
                _camera.useOcclusionCulling = false;
            }
        }
    }

    /// <summary>
    /// Replaces the Renderer-based visibility of Module3D and does not call base.SetVisible.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        gameObject.GetComponent<Camera>().enabled = visible;
    }

    public override bool IsPaintVisible()
    {
        return gameObject.GetComponent<Camera>().enabled;
    }

    #endregion Public member methods
}
