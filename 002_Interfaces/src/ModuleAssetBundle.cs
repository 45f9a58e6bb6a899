/*
 * Init asks PreloadManager to load the bundle named by the first media node, passing this module
 * along. SetAssetBunlde later receives the loaded object and instantiates it as a child. It aligns
 * the instance to the module, copies the module's layer to every descendant and makes rigidbodies
 * kinematic. Then it applies the stored visible property. Visibility of the content means the
 * active state of each descendant other than the module itself. SetVisible, OnSceneLoaded and
 * OnEnable all reach it through SetVisibilityOfAssetObjects.
 */
using UnityEngine;

public class ModuleAssetBundle : Module3D
{
    protected GameObject m_GameObject;

    public override void Start()
    {
        base.Start();
    }

    public virtual void Update()
    {
    }

    public override void Init(XMLNode node)
    {
        base.Init(node);
        // "media>0" selects the first media child. Its text is converted to a file path by
        // PreloadManager using the referring scene's name.
        XMLNode media = node.GetNode("media>0");

        PreloadManager.Instance.LoadData(PreloadManager.Instance.ConvertMediaFilePath(media.GetValue("_text"), _ReferingScene.Name), "MediaAssetBundle", this, false);
    }

    public override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        // Only descendants present at scene load are hidden here. A bundle that arrives later
        // applies the stored visible value itself in SetAssetBunlde.
        SetVisibilityOfAssetObjects(false);
    }

    public void SetAssetBunlde(GameObject go)
    {
        // Repeated deliveries replace the earlier instance, so at most one loaded instance is
        // kept.
        if (m_GameObject != null)
        {
            Destroy(m_GameObject);
        }

        m_GameObject = Instantiate<GameObject>(go);

        // The module may have been destroyed while the bundle was loading. In that case the
        // instance is discarded.
        if (this)
        {
            m_GameObject.transform.parent = gameObject.transform;
            m_GameObject.transform.localPosition = Vector3.zero;
            m_GameObject.transform.localEulerAngles = Vector3.zero;
            m_GameObject.transform.localScale = Vector3.one;
            m_GameObject.layer = gameObject.layer;
            // The true argument includes inactive objects. The loop covers every transform under
            // the module, its own included, not just the new instance.
            Transform[] ts = gameObject.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in ts)
            {
                t.gameObject.layer = gameObject.layer;
                if (t.GetComponent<Rigidbody>() != null)
                {
                    t.GetComponent<Rigidbody>().isKinematic = true;
                }
            }
            // Requires _PropertyDictionary to hold a bool under "visible"; a missing key or
            // another type throws here.
            SetVisible((bool)_PropertyDictionary["visible"]);

            SetMipMapBias(m_GameObject);
        }
        else
        {
            Destroy(m_GameObject);
            m_GameObject = null;
        }
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        SetVisibilityOfAssetObjects(visible);
    }
    
    private void SetVisibilityOfAssetObjects(bool visible)
	{
        Transform[] ts = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts)
        {
            // The module's own object stays active, so its components keep running while only the
            // descendants are switched.
            if (t != transform)
            {
                t.gameObject.SetActive(visible);
            }
        }
    }

    /// <summary>
    /// Returns null when nothing has been loaded yet or the instance has no renderer.
    /// </summary>
    public override Material GetMaterial()
    {
        if (m_GameObject == null)
            return null;
        Material material = null;
        Renderer renderer = m_GameObject.GetComponentInChildren<Renderer>();
        if (renderer != null)
        {
            material = renderer.material;
        }
        return material;
    }

    public override Material GetMaterial(string sMaterial)
    {
        // Materials read through renderer.materials carry Unity's " (Instance)" suffix. For
        // example, "Wood" is searched as "Wood (Instance)".
        sMaterial = sMaterial + " (Instance)";
        Material material = null;
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        
        foreach (Renderer renderer in renderers)
        {
            // The break leaves only the inner loop, so a match on a later renderer overrides an
            // earlier one; the last matching renderer wins.
            foreach (Material mat in renderer.materials)
            {
                if (mat.name == sMaterial)
                {
                    material = mat;
                    break;
                }
            }
        }
        return material;
    }

    void OnEnable()
    {
        // OnEnable can run before the properties exist; in that case the content is hidden.
        if (_PropertyDictionary != null)
        {
            bool visible = (bool)_PropertyDictionary["visible"];
            SetVisibilityOfAssetObjects(visible);
        }
        else
        {
            SetVisibilityOfAssetObjects(false);
        }
    }
	
	/// <summary>
	/// Check if the asset objects are visible. The loaded objects are children of the modul,
	/// so we have to overwrite the standard, because the standard function only checks
	/// gameObject and this returns only the modul.
	/// </summary>
	/// <returns><c>true</c>, if paint visible was ised, <c>false</c> otherwise.</returns>
	public override bool IsPaintVisible()
	{
        // Only the first descendant found decides the result. With no descendants at all, the
        // method returns true.
        bool paintVisible = true;
		Transform [] ts = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts)
        {
            if (t != transform)
            {
                paintVisible = t.gameObject.activeSelf;
                break;
            }
        }
		
		return paintVisible;
	}
}
