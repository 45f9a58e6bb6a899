/*
 * Drives a ScreenLayer from this object's transform. Init can store a layer number in the
 * properties. Each Paint then pushes the world position as the layer's offsets and the lossy scale
 * as its width and height factors.
 */
using UnityEngine;

public class Module2DLayerAnimator : Module2D
{
    private ScreenLayer _screenLayer;

    public override void Init(XMLNode node)
    {
        _screenLayer = null;
        base.Init(node);
        if (XMLPropertyManager.getInstance.hasTag(node, "layer"))
        {
            int layer = XMLPropertyManager.getInstance.GetInt(node, "layer");
            _PropertyDictionary["layer"] = layer;
        }
    }

    public override void Paint(LayoutEngine layout)
    {
        // The layer is looked up once, on the first Paint, and kept afterwards.
        if(_screenLayer == null)
        {
            int layer = (int)_PropertyDictionary["layer"];
            _screenLayer = ScreenCompositor.GetInstance().GetScreenLayer(layer);
        }
        _screenLayer.SetOffsetX(transform.position.x);
        _screenLayer.SetOffsetY(transform.position.y);
        _screenLayer.SetWidthFactor(transform.lossyScale.x);
        _screenLayer.SetHeightFactor(transform.lossyScale.y);

    }
}
