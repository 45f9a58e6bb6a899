/*
 * Init instantiates the skybox prefab from Resources and remembers the main texture of its first
 * six materials. It then parents the skybox under the module with an identity local transform.
 * OnDestroy writes those saved textures back onto the same six material slots. GetMaterial
 * searches the first renderer found on this object or its children. SetVisible and IsPaintVisible
 * use the skybox object's active flag.
 */
using UnityEngine;

public class Module3DSkybox : Module3D
{
	private readonly Texture[] _oldTextures = new Texture[6];
	private GameObject _skybox = null;
	
	public override void Init(XMLNode node)
	{
		base.Init (node);

		// create the skybox
		_skybox = Instantiate(Resources.Load("Skyboxes/skybox_prefab")) as GameObject;
		// If the prefab is missing or is not a GameObject, the cast yields null and Init throws.
		if(_skybox == null)
			throw new ModuleException("Skybox not supported yet. Please contact developers.");
		
		// Indexing up to 5 requires the prefab's renderer to carry at least six materials.
		_oldTextures[0] = _skybox.GetComponent<Renderer>().materials[0].mainTexture;
		_oldTextures[1] = _skybox.GetComponent<Renderer>().materials[1].mainTexture;
		_oldTextures[2] = _skybox.GetComponent<Renderer>().materials[2].mainTexture;
		_oldTextures[3] = _skybox.GetComponent<Renderer>().materials[3].mainTexture;
		_oldTextures[4] = _skybox.GetComponent<Renderer>().materials[4].mainTexture;
		_oldTextures[5] = _skybox.GetComponent<Renderer>().materials[5].mainTexture;
		
		_skybox.transform.parent = transform;
		_skybox.transform.localPosition = Vector3.zero;
		_skybox.transform.localEulerAngles = Vector3.zero;
		_skybox.transform.localScale = Vector3.one;
	}
	
	void OnDestroy()
	{
		// If Init failed before the skybox was created, there is nothing to restore.
		if(_skybox == null)
			return;
		_skybox.GetComponent<Renderer>().materials[0].mainTexture = _oldTextures[0];
		_skybox.GetComponent<Renderer>().materials[1].mainTexture = _oldTextures[1];
		_skybox.GetComponent<Renderer>().materials[2].mainTexture = _oldTextures[2];
		_skybox.GetComponent<Renderer>().materials[3].mainTexture = _oldTextures[3];
		_skybox.GetComponent<Renderer>().materials[4].mainTexture = _oldTextures[4];
		_skybox.GetComponent<Renderer>().materials[5].mainTexture = _oldTextures[5];
	}
	
	public override Material GetMaterial(string sMaterial)
	{
		Material material = null;
		Renderer renderer = GetComponentInChildren<Renderer>();
		
		// Only exact name matches count; null is returned when none matches.
		foreach(Material mat in renderer.materials)
		{
			if(mat.name == sMaterial)
			{
				material = mat;
				break;
			}
		}
		
		return material;
	}
	
	public override Material GetMaterial()
	{
		Renderer renderer = GetComponentInChildren<Renderer>();
		return renderer.materials[0];
	}
	
	public override void SetVisible(bool visible)
	{
		_skybox.SetActive(visible);
	}

	public override bool IsPaintVisible()
	{
		return _skybox.activeSelf;
	}
}
