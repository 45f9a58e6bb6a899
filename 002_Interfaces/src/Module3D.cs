/*
 * Base for modules that place a GameObject in 3D space. Init applies the optional position,
 * rotation and scale tags to the transform and keeps alpha and mipmap bias for subclasses. It also
 * reserves the module's layer with the ScreenCompositor as a 3D layer, and PostInit later moves
 * the GameObject onto the matching Unity layer. Visibility, material and texture access go through
 * the Renderer on the same GameObject. The memento records position and rotation.
 */
using UnityEngine;

public class Module3D : Module
{
    #region Protected member variables

    protected Vector3 Position;
    protected Vector3 Rotation;
    protected Vector3 Scale;
    protected float MipMapBias;
    /// <summary>
    /// Defaults to opaque. Only Init changes it, and subclasses read it when they build materials.
    /// </summary>
    protected float Alpha = 1.0f;

    #endregion Protected member variables

    #region Public member methods

    public override void Init(XMLNode node)
    {
        base.Init( node );
        
        XMLPropertyManager	xpm = XMLPropertyManager.getInstance;

        if ( xpm.hasTag(node, "position") )
        {
            Position = xpm.GetVector3(node, "position");
            gameObject.transform.position = Position;
        }
        if ( xpm.hasTag(node, "rotation") )
        {
            Rotation = xpm.GetVector3(node, "rotation");
            // Rotate turns the object from its current orientation by the given Euler angles,
            // rather than replacing the rotation.
            gameObject.transform.Rotate(Rotation);
        }
        if ( xpm.hasTag(node, "scale") )
        {
            Scale = xpm.GetVector3(node, "scale");
            gameObject.transform.localScale = Scale;
            // StartScale is set only when a scale tag exists.
            StartScale = Scale;
        }
        if ( xpm.hasTag(node, "alpha") )
        {
            Alpha = xpm.GetFloat(node, "alpha") ;
        }
        if ( xpm.hasTag(node, "bias") )
        {
            MipMapBias = xpm.GetFloat(node, "bias") ;
        }

        // Expects an int stored under "layer" once base.Init has run.
        int layer = (int)_PropertyDictionary["layer"];

        ScreenCompositor.GetInstance().RequestLayer(layer, ScreenLayerType.layer3d);
    }

    /// <summary>
    /// Sets the bias on the _MainTex texture of every material on every Renderer under groupParent,
    /// including the parent's own Renderer. Materials without that property, or without a texture,
    /// are skipped.
    /// </summary>
    protected virtual void SetMipMapBias(GameObject groupParent)
    {
        // mipmap bias
        Renderer[] pRenderers = groupParent.GetComponentsInChildren<Renderer>();

        if (pRenderers.Length > 0)
        {
            foreach (Renderer pRend in pRenderers)
            {
                foreach (Material pMaterial in pRend.materials)
                {
                    if (pMaterial.HasProperty("_MainTex"))
                    {
                        Texture pTexture = pMaterial.GetTexture("_MainTex");
                        if (pTexture != null)
                        {
                            pTexture.mipMapBias = MipMapBias;
                        }
                    }
                }
            }
        }
    }

    public override Material GetMaterial()
    {
        Material material = null;
        // Without a Renderer, null is returned.
        if ( gameObject.GetComponent<Renderer>() != null )
        {
            material = gameObject.GetComponent<Renderer>().material;
        }
        return material;
    }

    public void SetMaterial(Material material)
    {
        if ( gameObject.GetComponent<Renderer>() != null )
        {
            gameObject.GetComponent<Renderer>().material = material;
        }
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        if ( gameObject.GetComponent<Renderer>() != null )
        {
            gameObject.GetComponent<Renderer>().enabled = visible;
        }
    }

    public override bool IsPaintVisible()
    {
        // A module without a Renderer counts as visible.
        bool visible = true;

        if ( gameObject.GetComponent<Renderer>() != null )
        {
            visible = gameObject.GetComponent<Renderer>().enabled;
        }

        return visible;
    }

    public override void ReceiveInput(object inputData, string identifier)
    {
    }

    /// <summary>
    /// Module3dMemento is the state object filled by GetStateInternal and read by SetStateInternal.
    /// </summary>
    protected override IMemento CreateState()
    {
        return new Module3dMemento();
    }

    /// <summary>
    /// Scale is not part of the saved state. A memento of another type restores only the base part.
    /// </summary>
    protected override void SetStateInternal(IMemento memento)
    {
        base.SetStateInternal(memento);

        Module3dMemento module3dMemento = memento as Module3dMemento;

        if (module3dMemento == null)
        {
            return;
        }

        gameObject.transform.position = module3dMemento.Position;
        gameObject.transform.rotation = module3dMemento.Rotation;
    }

    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);

        Module3dMemento module3dMemento = memento as Module3dMemento;

        if (module3dMemento == null)
        {
            return;
        }

        module3dMemento.Position = gameObject.transform.position;
        module3dMemento.Rotation = gameObject.transform.rotation;
    }

    public  virtual void SetLayer(int layer)
    {

        // Module layers are offset by ScreenLayer.FirstUnityUserLayer, so module layer 0 maps to
        // that Unity layer itself.
        gameObject.layer = ScreenLayer.FirstUnityUserLayer + layer;
    }

    public override void PostInit(XMLNode node)
    {
        base.PostInit(node);

        // The Unity layer is applied after initialisation, from the same stored value that Init
        // reserved with the compositor.
        int layer = (int)_PropertyDictionary["layer"];

        SetLayer(layer);
    }

    public override void SetTexture(Texture tex, int id)
    {
        base.SetTexture(tex, id);
        // Assumes a Renderer exists on this GameObject.
        gameObject.GetComponent<Renderer>().material.mainTexture = tex;
    }

    #endregion Public member methods
}
