using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Base scene module: holds properties, media components, visibility, focus and access rights, and
/// saves and restores visibility through mementos.
/// </summary>
public class Module : MonoBehaviour, IMementoOrginator {

	// contains the module properties like resetOnStart, visibleOnStart etc. 
	protected Dictionary<string, object> _PropertyDictionary;
	
	// contains the media components of the module
	protected List<MediaComponent> _MediaComponentList;

	// contains the XmlNode if the module was defined outside a configuration (used by the editor)
	protected XmlNode _ModuleXmlNode;
	
	// used by showTime module
	private float _time;

	// every module knows by which scene he is enlisted
	public IScene _ReferingScene;

	// used for code optimization (the module does not always need to paint)
	protected bool _paintVisible; // whether or not to paint this element on the screen	
	
	// To which Line of the configuration this belongs
	protected int _LineNumber;

	/// <summary>
	/// Set by SetFocus and cleared by RemoveFocus.
	/// </summary>
	protected bool _hasFocus;

    public string RightType { get; set; }

	protected Vector3 StartScale = Vector3.one;
	
	// Continuously active modules (e.g., loadScene) need to remain focused at all times, 
	// to handle inputs, even if the scene does not show a blue rectangle containing the module
	protected bool _isActive;
	protected bool _rememberFocus;

    /// <summary>
    /// Kept by Init(XMLNode) for later use by subclasses.
    /// </summary>
    protected XMLNode _node;
	
	// all the available commands that control the module can be read from the properties dictionary
	public virtual void Init(IScene scene)
	{
		// create the dictionary
		_PropertyDictionary = new Dictionary<string, object>();
		// add the components list
		_MediaComponentList = new List<MediaComponent>();
		
		// add the standard properties of a module
		// layer: z position of the module on the scene
		_PropertyDictionary.Add("layer", 0);
		
		// each scene has an onLoad structure which is used to send commands when the scene is switched.
		// if resetOnSceneStart is true, it means that the module will be visible and active all the time
        // only when the conditions of the module are fulfilled will the module be deactivated
        // e.g. if the condition is that a module is playing and the module is playing this will always be true 
		_PropertyDictionary.Add("resetOnSceneStart", true);  
		
		// Default visible is true here, but false in Init(XMLNode) when the tag is missing.
		_PropertyDictionary.Add("visible", true);

		// Must be set before PostInit, since CreateComponent reads the scene name.
		_ReferingScene = scene;
	}
	
	/// <summary>
	/// Builds a fresh dictionary, so calling Init twice discards earlier properties; Dictionary.Add
	/// would throw on duplicate keys otherwise.
	/// </summary>
	public virtual void Init(XMLNode node)
	{
        _node = node;
		// remember the position in the config file
		_LineNumber = node.LineNumber;

		// create the dictionary
		_PropertyDictionary = new Dictionary<string, object>();
		
		// add the components list
		_MediaComponentList = new List<MediaComponent>();
		
        // READ PROPERTIES (LAYER) /////////////////////////////////////////////////////////////
        InitializeLayer(node);
        // Defaults to true when the tag is absent.
        InitializeResetOnSceneStart(node);
        InitializeVisible(node);
    }

    private void InitializeLayer(XMLNode node)
    {
        // add the standard properties of a module
        // layer: z position of the module on the scene
        int layer = 0;
        if (XMLPropertyManager.getInstance.hasTag(node, "layer"))
        {
            layer = XMLPropertyManager.getInstance.GetInt(node, "layer");
        }
        _PropertyDictionary.Add("layer", layer);
    }

    private void InitializeResetOnSceneStart(XMLNode node)
    {
        // each scene has an onLoad structure which is send when the scene is switched.
        // if resetOnSceneStart is true, it means that the module will be visible and active all the time
        bool resetOnSceneStart = true;
        if (XMLPropertyManager.getInstance.hasTag(node, "resetOnSceneStart"))
        {
            resetOnSceneStart = XMLPropertyManager.getInstance.GetBool(node, "resetOnSceneStart");
        }
        _PropertyDictionary.Add("resetOnSceneStart", resetOnSceneStart);
    }

    private void InitializeVisible(XMLNode node)
    {
        // A module from XML stays hidden unless the XML says visible.
        bool visible = false;
        if (XMLPropertyManager.getInstance.hasTag(node, "visible"))
        {
            visible = XMLPropertyManager.getInstance.GetBool(node, "visible");
        }
        _PropertyDictionary.Add("visible", visible);
    }

    public virtual void InitByRepository(IModuleRepository repo)
    {
        this._ReferingScene = repo.SceneRepository.Scene;
        // Scene and parent are set before Init because component creation needs the scene name.
        this.gameObject.transform.parent = _ReferingScene.GameObject.transform;
        Init(repo.Node);
    }

    // commands for the components in the children nodes of the module tag (e.g. scenes)
    public virtual void PostInit(XMLNode node)
	{
		// INPUTS //////////////////////////////////////////////////////////////////////////////
		XMLPropertyManager xmlProperties = XMLPropertyManager.getInstance;

        // READ COMPONENTS /////////////////////////////////////////////////////////////////////
        if (xmlProperties.hasTag(node, "components"))
		{
            // see what kind of components the module has and add them to the list of components,
            // the module contains all the commands of their components. e.g. if the component is a 
            // model, a model module is created and the commands show(model) or show(modulename) 
            // can be used. the commands are either passed from the module to the components or 
            // stay within the module (e.g. setParent or setFocus)
            XMLNode componentsNode = xmlProperties.GetNode(node, "components");
			// Only child elements named "object" become components.
			XMLNodeList componentNodeList = componentsNode.GetNodeList("object");
			if (componentNodeList != null)
			{
                // Tag order in this list is the priority order when several tags share one name.
                List<string> mediaTagList = ConfigManager.Instance.GetStringListBySeparator("MediaTag", ';');

                // We need to group modules with same name to react to several dynamic tags
                Dictionary<string, Dictionary<string, XMLNode>> dictOfMedias = new Dictionary<string, Dictionary<string, XMLNode>>();

				foreach (XMLNode objNode in componentNodeList)
				{
                    XMLPropertyAttributes singleComponentAttributes = xmlProperties.GetAttributes(objNode);
                    if (!singleComponentAttributes.HasAttribute("type"))
                    {
                        // Every component needs a type; missing types stop the whole load.
                        throw new ComponentException("Type not defined. Line: " + objNode.LineNumber);
                    }
                    string sType = singleComponentAttributes.GetString("type"); // Components may need this info

                    // Group all medias with same name
                    if (singleComponentAttributes.HasAttribute("name") &&
                        singleComponentAttributes.HasAttribute("tag"))
                    {
                        string name = singleComponentAttributes.GetString("name");
                        string tag = singleComponentAttributes.GetString("tag");

                        if (dictOfMedias.ContainsKey(name))
                        {
                            // A second object with the same name and tag throws, because
                            // Dictionary.Add rejects duplicate keys.
                            dictOfMedias[name].Add(tag, objNode);
                        }
                        else
                        {
                            // If not created yet for the name then create dictionary for the name and insert the media
                            dictOfMedias.Add(name, new Dictionary<string, XMLNode>());
                            dictOfMedias[name].Add(tag, objNode);
                        }
                    } else
                    {
                        // Objects lacking a name or tag each become their own component.
                        CreateComponent(sType, objNode);
                    }
                }

                // We need to iterate over the modules that have the same name and create a single media component for that name reacting for all the different tags
                foreach(var dict in dictOfMedias)
                {
                    // Go over all tags 
                    for( int i = 0; i < mediaTagList.Count; i++)
                    {
                        // The first tag in MediaTag order that is present wins, and one component
                        // is made per name. If none of a name's tags are in the list, no component
                        // is made for that name.
                        if ( dict.Value.ContainsKey(mediaTagList[i]))
                        {
                            XMLNode objNode = dict.Value[mediaTagList[i]];
                            XMLPropertyAttributes Attributes = xmlProperties.GetAttributes(objNode);
                            string sType = Attributes.GetString("type");
                            CreateComponent(sType, objNode, dict.Value);
                            break;
                        }
                    }
                }
			}
		}
	}
	
	public virtual void OnSceneLoaded()
	{
	}
	
	/// <summary>
	/// Always false, so the preload branch in CreateComponent never runs.
	/// </summary>
	private bool CheckEditorMode()
	{
		return false;
	}
	
	private void CreateComponent(string sType, XMLNode objNode)
	{
		// Create Object of channel type
		System.Type cType = System.Type.GetType(sType);
		// An unresolved type name makes GetType return null; the cast leaves comp null for types
		// that are not MediaComponent.
		MediaComponent comp = gameObject.AddComponent(cType) as MediaComponent;
		if (comp == null)
		{
			throw new ComponentException("Type " + sType + " unknown. Line: " + objNode.LineNumber);
		} // if
		comp.Init(objNode, _ReferingScene.Name);
		// Add component to list
		_MediaComponentList.Add(comp);
	}

    // Variation of new media component init. Passes the dictionary of media sources to the component
    private void CreateComponent(string sType, XMLNode objNode, Dictionary<string, XMLNode> mediaSourceDictionary)
    {
        // Create Object of channel type
        System.Type cType = System.Type.GetType(sType);
        MediaComponent comp = gameObject.AddComponent(cType) as MediaComponent;
        if (comp == null)
        {
            throw new ComponentException("Type " + sType + " unknown. Line: " + objNode.LineNumber);
        } // if
        // Init gets the single chosen node; the full tag dictionary is passed on only in editor
        // mode.
        comp.Init(objNode, _ReferingScene.Name);

        // If editormode is active then preload all medias to get some media data in editor mode
        if (CheckEditorMode() && mediaSourceDictionary != null)
        {
            comp.LoadAllMediaSources(mediaSourceDictionary);
        }

        // Add component to list
        _MediaComponentList.Add(comp);

    }

    public virtual void Start()
	{
	}
	
	public virtual void Paint(LayoutEngine layout)
	{
	}
	
	// Module does not support SubPrograms! This function should be overridden by subclasses.
	protected virtual void OnKey(string input)
	{
		Debug.LogWarning("Module does not support SubPrograms!");
	}

	/// <summary>
    /// Sets the visible property of the module
    /// </summary>
    /// <param name="visible"></param>
	public virtual void SetVisible(bool visible)
	{
		// SetVisible and SetVisibleProperty set both the stored visible value and the paint flag.
		_PropertyDictionary["visible"] = visible;
		_paintVisible = visible;
	}

	public virtual void SetPaintVisible(bool visible)
	{	
		// Changes only painting; IsVisible and saved state keep the stored value.
		_paintVisible = visible;
	}

	/// <summary>
	/// Sets the visible property of the module
	/// </summary>
	/// <param name="visible"></param>
	public virtual void SetVisibleProperty(bool visible)
	{
		_PropertyDictionary["visible"] = visible;
		_paintVisible = visible;
	}

	// paintVisible can change even if the visible does not
	public virtual bool IsPaintVisible()
	{
		return _paintVisible;
	}
	
	// whether the module was shown or not
	public virtual bool IsVisible()
	{
        // Throws if Init has not added "visible".
        return (bool)_PropertyDictionary["visible"];
	}
	
	public virtual void OnPause()
	{
	}
	
	public virtual void OnResume()
	{
	}
	
	public virtual Material GetMaterial()
	{
		return null;
	}
	
	public virtual Material GetMaterial(string sMaterial)
	{
		return null;
	}
	
	public virtual void SetTexture(Texture tex, int id = 0)
	{
	}
	
	public virtual void SetStereoMode(bool b, StereoTypeEnum stereoType = StereoTypeEnum.SideBySide)
	{
	}
	
	public virtual void SetAlpha(float alpha)
	{
	}

	public virtual float GetAlpha()
	{
		// -1 means this module has no alpha.
		return -1f;
	}

	public virtual Vector3 GetStartScale()
	{
		return StartScale;
	}

	// Specify the actions to perform when input is received
	public virtual void ReceiveInput(object inputData, string identifier)
	{
		print("Received input data " + inputData);
	}
	
	// Send input to receiver
	public virtual void SendInput(object inputData, string identifier)
	{
		// Sends to every InputSender on this GameObject in the order they are returned.
		InputSender[] senders = gameObject.GetComponents<InputSender>();
		foreach (InputSender sender in senders)
			sender.Send(inputData, identifier);		
	}
	
	public virtual void SendInput(object inputData)
	{
		InputSender[] senders = gameObject.GetComponents<InputSender>();
		foreach (InputSender sender in senders)
			sender.Send(inputData, null);		
	}

	
	public virtual void FinishedConditionReached()
	{
        string sModuleName = this.gameObject.name;
        string sSceneName = _ReferingScene.Name;
        ModuleTriggerMessage triggerMsg = new ModuleTriggerMessage(sModuleName, sSceneName);
        EventAggregator.Instance.Publish<ModuleTriggerMessage>(triggerMsg);
    }
	//	Implementation of IMementoOrginator

	public IMemento GetState()
	{
		// Derived classes supply their memento type, then the base fills in its fields.
		IMemento memento = CreateState(); // to be overridden by derived classes.
		GetStateInternal(memento);
		return memento;
	}

	// returns the previous state of module
	public IMemento SetState(IMemento memento)
	{
		// The state is captured before it is applied, so callers can restore the previous one.
		IMemento previousState = GetState();
		SetStateInternal(memento);
		return previousState;
	}

	// Create new memento of correct type for derived class.
	protected virtual IMemento CreateState()
	{
		return new ModuleMemento();
	}
	
	// Read memento data to variables. Gets called from derived class.
	protected virtual void SetStateInternal(IMemento memento)
	{
		ModuleMemento moduleMemento = memento as ModuleMemento;
		// Mementos of another type are ignored and leave this module unchanged.
		if (moduleMemento == null) return;
        // Sets only the stored value; the paint flag is not updated here.
        _PropertyDictionary["visible"] = moduleMemento.Visible;
    }

	// Create memento from items' current state.
	protected virtual void GetStateInternal(IMemento memento) 
    { 
        ModuleMemento moduleMemento = memento as ModuleMemento;
        if (moduleMemento == null) return;
        moduleMemento.Visible = (bool)_PropertyDictionary["visible"];
    }

    public virtual IModuleRepository CreateRepository()
    {
        return new ModuleRepository();
    }

	// if every new scene resets the state of the module
	public bool GetsReset()
	{
		// False when the property was never set.
		bool resetOnSceneStart = false;
		if (_PropertyDictionary.ContainsKey("resetOnSceneStart"))
		{
			resetOnSceneStart = (bool)_PropertyDictionary["resetOnSceneStart"];
		}
		return resetOnSceneStart;
	}

	// get the scene by which the module is edited
	public IScene GetReferingScene()
	{
		return _ReferingScene;
	}

	/// <summary>
	/// Set focus status to true.
	/// </summary>
	public virtual void SetFocus()
	{
		_hasFocus = true;
		// Only focus is recorded on the scene; other modules are not cleared here.
		this._ReferingScene.ModuleInFocus = this.gameObject.name;
	}

	/// <summary>
	/// Set focus status to false.
	/// </summary>
	public virtual void RemoveFocus()
	{
		_hasFocus = false;
	}

	public bool HasFocus()
	{
		return _hasFocus;
	}

	/// <summary>
	/// Set whether the module should remember its focus status when the scene gets reloaded.
	/// </summary>
	/// <param name="remember"></param>
	public virtual void SetRememberFocus(bool remember)
	{
		_rememberFocus = remember;
	}

	public virtual bool GetRememberFocus()
	{
		return _rememberFocus;
	}

	public bool HasRight()
	{
		// No right type means no restriction.
		if (string.IsNullOrEmpty(RightType)) return true;
		
		string role = RightsManager.getInstance.UserRole;
		return RightsManager.getInstance.HasRight(RightType, role);
	}

//---------------------PlayerCommands-------------------

	/// <summary>
	/// Sets the property defined by propertyName to propertyValue. 
	/// </summary>
	/// <param name="propertyName">The name of the property that should be modified.</param>
	/// <param name="propertyValue">The value to which the property should be set.</param>
	public void SetProperty(string propertyName, object propertyValue)
	{		
		_PropertyDictionary[propertyName] = propertyValue;
		// Every property change triggers SetupModule, so setting several properties reruns it each
		// time.
		SetupModule();
	}	
	
	public T GetProperty<T>(string parameterName)
	{
		T returnValue = default(T);
		if (_PropertyDictionary.ContainsKey(parameterName))
		{
			// Missing keys give default(T); values that cannot be converted make ChangeType throw.
			returnValue = (T)System.Convert.ChangeType(_PropertyDictionary[parameterName], typeof(T));
		}
		return returnValue;
	}
	
	public Dictionary<string, object> GetPropertyDictionary()
	{
		// Returns the live dictionary, so caller edits change the module.
		return _PropertyDictionary;
	}
	
	/// <summary>
	/// Returns the media component list
	/// </summary>
	/// <returns>The media component list.</returns>
	public List<MediaComponent> GetMediaComponentList()
	{
		return _MediaComponentList;
	}

	/// <summary>
	/// Changes the media component of the current module.
	/// </summary>
	/// <param name="component">New component.</param>
	public void ChangeComponent(MediaComponent component)
	{
		for (int i = 0; i < _MediaComponentList.Count; i++)
		{
			// Every entry with a matching name is replaced, not just the first.
			if (_MediaComponentList[i].MediaName == component.MediaName)
			{
				_MediaComponentList[i] = component;
			}
		}
	}

	/// <summary>
	/// Adds media component to the current module.
	/// </summary>
	/// <param name="component">Component to add.</param>
	public void AddComponent(MediaComponent component)
	{
		_MediaComponentList.Add(component);
	}
	
	public virtual void RemoveComponent(string componentName)
	{
		foreach (MediaComponent comp in _MediaComponentList)
		{
			if (comp.MediaName == componentName)
			{
				Destroy(comp);
				// Break is needed because removing during foreach would throw on the next step.
				_MediaComponentList.Remove(comp);
				break;
			}
		}	
	}

	/// <summary>
	/// Changes properties whose value differs from the default value to match them with the current value.
	/// </summary>
	protected virtual void SetupModule()
	{		
	}

	public virtual System.Xml.XmlNode GenerateXmlNode(System.Xml.XmlDocument document)
	{
		// Only modules built from an XmlNode can serialize.
		if (_ModuleXmlNode == null)
			return null;

		// Layer
		if (_PropertyDictionary.ContainsKey("layer") == true)
		{
			// Appends to the stored node, so each call adds the children again.
			_ModuleXmlNode.AppendChild(CreateLayerNode(document));
		} // if

		// resetOnSceneStart
		if (_PropertyDictionary.ContainsKey("resetOnSceneStart") == true)
		{
			_ModuleXmlNode.AppendChild(CreateResetOnSceneStartNode(document));
		} // if

		// Media components
		if (_MediaComponentList.Count > 0)
		{
			_ModuleXmlNode.AppendChild(CreateComponentsNode(document));
		} // if


		return _ModuleXmlNode;
	} // GenerateXmlNode

	private System.Xml.XmlNode CreateLayerNode(System.Xml.XmlDocument document)
	{
		// Throws if "layer" holds something other than a boxed int.
		int layer = (int)(_PropertyDictionary["layer"]);
		System.Xml.XmlNode node = document.CreateElement("layer");
		node.InnerText = layer.ToString();

		return node;
	} // CreateLayerNode
	
	private System.Xml.XmlNode CreateResetOnSceneStartNode(System.Xml.XmlDocument document)
	{
		bool reset = (bool)(_PropertyDictionary["resetOnSceneStart"]);
		System.Xml.XmlNode node = document.CreateElement("resetOnSceneStart");
		node.InnerText = reset.ToString();
		
		return node;
	} // CreateResetOnSceneStartNode

	private System.Xml.XmlNode CreateComponentsNode(System.Xml.XmlDocument document)
	{
		System.Xml.XmlNode componentsNode = document.CreateElement("components");
		
		foreach (MediaComponent mediaComp in _MediaComponentList)
		{
			// A component may yield several nodes; all go under one components element.
			System.Xml.XmlNode[] compNode = mediaComp.GenerateXmlNode(document, componentsNode);
			foreach (System.Xml.XmlNode value in compNode)
			{
				componentsNode.AppendChild(value);
			}
		} // foreach

		return componentsNode;
	} // CreateComponentsNode


	/// <summary>
	/// Switches the editor mode.
	/// </summary>
	/// <param name="editorMode">If set to <c>true</c> editor mode.</param>
	public virtual void SetEditorMode(bool editorMode)
	{
		if (editorMode == true)
		{
			// Editor mode always paints, and leaving it restores the stored visible value.
			_paintVisible = true;
		}
		else
		{
			_paintVisible = (bool)_PropertyDictionary["visible"];
		}
	} // SetEditorMode



	public virtual void Activate()
	{
		_isActive = true;
		// Active modules hold the focus manager in module mode; Deactivate clears it for everyone.
		FocusManager.getInstance.InModule = true; // To ensure there are no popups in the focus stack
	}

	public virtual void Deactivate()
	{
		_isActive = false;
		FocusManager.getInstance.InModule = false;
	}

	public bool IsActive()
	{
		return _isActive;
	}

    public virtual void OnScreenSizeChanged()
    {
    }

}
