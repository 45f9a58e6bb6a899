/*
 * Init builds a plane on the module's own object. It takes the mesh from a temporary primitive and
 * adds a renderer whose Diffuse material is white at the module's Alpha. It also adds a collider
 * on the same mesh and can replace the shader from XML. SetAlpha and GetAlpha read and write only
 * the alpha channel of that material's color.
 */
using UnityEngine;

public class Module3DPlane : Module3D
{
	public override void Init(XMLNode node)
	{
		base.Init(node);
		GameObject plan = GameObject.CreatePrimitive(PrimitiveType.Plane);
		
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = plan.GetComponent<MeshFilter>().mesh;
		// The temporary primitive is needed only for its mesh, which was already assigned to this
		// object's MeshFilter.
		Destroy(plan);
		
		gameObject.AddComponent<MeshRenderer>();
		gameObject.GetComponent<Renderer>().material = new Material (Shader.Find("Diffuse"));
		gameObject.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f,1.0f, Alpha);

		var meshCollider = gameObject.AddComponent<MeshCollider>();
		meshCollider.sharedMesh = meshFilter.mesh;

		XMLPropertyManager xmlPropertyManager = XMLPropertyManager.getInstance;
		if(xmlPropertyManager.hasTag(node, "shader"))
		{
			string shaderFile = xmlPropertyManager.GetString(node, "shader");
			Shader shader = Shader.Find(shaderFile);
			if(shader == null)
				throw new ModuleException(string.Format("Shader {0} not found. Line: {1}", shaderFile, node.LineNumber));
			gameObject.GetComponent<Renderer>().material.shader = shader;
		}
	}

	public override void SetAlpha(float alpha)
	{
		var oldColor = gameObject.GetComponent<Renderer>().material.color;
		gameObject.GetComponent<Renderer>().material.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
	}

	public override float GetAlpha()
	{
		return gameObject.GetComponent<Renderer>().material.color.a;
	}
}
