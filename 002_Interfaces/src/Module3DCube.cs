/*
 * Builds a unit cube module. Init copies the mesh of a temporary primitive cube, then adds a
 * renderer with a white diffuse material whose alpha comes from the inherited Alpha. It also adds
 * a matching box collider and applies an optional shader from XML. Alpha and visibility then work
 * on that material and MeshRenderer.
 */
using UnityEngine;

public class Module3DCube : Module3D
{
    #region Public member methods

    public override void Init(XMLNode node)
    {
        base.Init( node );
        // create default cube
        GameObject cube = GameObject.CreatePrimitive( PrimitiveType.Cube );
        // The temporary primitive only supplies its mesh and is destroyed right after. Object here
        // is UnityEngine.Object.
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = cube.GetComponent<MeshFilter>().mesh;
        Object.Destroy( cube );
        gameObject.AddComponent<MeshRenderer>();
        gameObject.GetComponent<Renderer>().material = new Material( Shader.Find( "Diffuse" ) );
        // Alpha was read by base.Init, so the alpha tag already applies here.
        gameObject.GetComponent<Renderer>().material.color = new Color( 1.0f, 1.0f, 1.0f, Alpha );
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.size = Vector3.one;

        if ( XMLPropertyManager.getInstance.hasTag( node, "shader" ) )
        {
            string shaderName = XMLPropertyManager.getInstance.GetString( node, "shader" );
            Shader pShader = Shader.Find(shaderName);
            // An unknown shader name throws with the node's line number instead of keeping the
            // default shader.
            if(pShader == null)
            {
                throw new ModuleException("Shader " + shaderName + " not found. Line: "+node.LineNumber);
            }
            gameObject.GetComponent<Renderer>().material.shader = pShader;
        }
    }

    public override void SetVisible(bool visible)
    {
        Debug.Log(gameObject.name);
        gameObject.GetComponent<MeshRenderer>().enabled = visible;
    }

    public override bool IsPaintVisible()
    {
        return gameObject.GetComponent<MeshRenderer>().enabled;
    }

    public override float GetAlpha()
    {
        return gameObject.GetComponent<Renderer>().material.color.a;
    }

    public override void SetAlpha( float alpha )
    {
        Color color = gameObject.GetComponent<Renderer>().material.color;
        // Only the alpha changes; red, green and blue are kept.
        gameObject.GetComponent<Renderer>().material.color = new Color( color.r, color.g, color.b, alpha );
    }

    #endregion Public member methods
}
