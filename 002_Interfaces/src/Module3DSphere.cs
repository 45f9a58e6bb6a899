/*
 * Init builds a sphere on the module's own object from a temporary primitive's mesh. It adds a
 * white Diffuse material at the module's Alpha, a sphere collider, and an optional shader from
 * XML. An unknown shader aborts Init with the line number. Visibility is the MeshRenderer's
 * enabled flag. SetAlpha and GetAlpha change only the material color's alpha.
 */
using UnityEngine;

public class Module3DSphere : Module3D
{
	public override void Init(XMLNode node)
	{
		base.Init(node);
		GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = sphere.GetComponent<MeshFilter>().mesh;
		Destroy(sphere);
		
		var meshRenderer = gameObject.AddComponent<MeshRenderer>();
		gameObject.GetComponent<Renderer>().material = new Material (Shader.Find("Diffuse"));
		gameObject.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f,1.0f, Alpha);
		
		var sphereCollider = gameObject.AddComponent<SphereCollider>();
		// 0.5 matches Unity's built-in sphere primitive, which has a diameter of one unit, so the
		// collider fits the mesh at any scale.
		sphereCollider.radius = 0.5f;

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

	public override void SetVisible(bool visible)
	{
		// GetComponentInChildren checks this object first, so it finds the MeshRenderer added in
		// Init.
		gameObject.GetComponentInChildren<MeshRenderer>().enabled = visible;
	}

	public override bool IsPaintVisible()
	{
		return gameObject.GetComponentInChildren<MeshRenderer>().enabled;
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
