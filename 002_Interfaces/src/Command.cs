/*
 * Defines the abstract base for scene commands, each of which is a MonoBehaviour component. A
 * command is set up by one of the Init overloads: from its XML node, from a scene and names, or as
 * a copy of another command. Each overload starts from a fresh property dictionary. Execute starts
 * DeferredExecution, which waits Delay seconds, publishes a CommandStartMessage, calls the
 * subclass's OnExecute and enables the component so Update runs. The subclass later calls
 * FinishCommand, which disables the component and publishes a CommandEndMessage, while OnReset
 * cancels a pending execution and clears the finished state.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;



/// <summary>
/// represents a command. Provides the base for all possible commands in the Exhibit System.
/// 
/// Events are generated, when the command is performing the corresponding action.
/// 
/// Use [duration] attribute to set the length time in seconds in which the command should finish it's execution
/// </summary>
public abstract class Command : MonoBehaviour
{

    #region Member

    /// <summary>
    /// Generic property store read by GetProperty and written by SetProperty. Only Init(IScene,
    /// ...) seeds it, with "duration" and "delay" as int 0.
    /// </summary>
    protected Dictionary<string, object> _PropertyDictionary;
    protected XmlNode _CmdXmlNode;

    private string _name;

    protected float Duration;
    protected float Delay;

    protected bool IsStartDefined;
    protected AudioClip StartSound;
    protected bool HasSound;

    /// <summary>
    /// Taken from the XML node and used in error texts built by subclasses.
    /// </summary>
    protected int _CommandLineNumber;

    private string _moduleName;

    #endregion

    #region Properties

    public string CommandName
    {
        get { return _name; }
        set { _name = value; }
    }


    public string ModuleName
    {
        get { return _moduleName; }
    }

    /// <summary>
    /// Set by FinishCommand and cleared by OnReset.
    /// </summary>
    public bool IsFinished { get; set; }

    public bool IsGlobal = false;
    #endregion

    #region Public

    protected XMLNode _node;
    protected bool _isModuleNameVariable;
    protected bool _searchModuleInActiveSubscene;
    /// <summary>
    /// Assigned only by GetMediaFiles in subscene mode. Once it is set, that object's children
    /// replace this object's own media components.
    /// </summary>
    protected GameObject _ownerObject;

    public IScene ReferingScene { get; set; }

    /// <summary>
    /// initialize the command with the required variables
    /// </summary> 
    public virtual void Init(IScene scene, string commandName = null, string moduleName = null)
    {
        _PropertyDictionary = new Dictionary<string, object>();
        _PropertyDictionary.Add("duration", 0);
        _PropertyDictionary.Add("delay", 0);
        _name = commandName;
        _moduleName = moduleName;
        ReferingScene = scene;
    }

    /// <summary>
    /// initialize the command with the required variables
    /// </summary>
    public virtual void Init(XMLNode commandNode)
    {
        _node = commandNode;
        _PropertyDictionary = new Dictionary<string, object>();
        _name = commandNode.GetValue("@name");
        _CommandLineNumber = commandNode.LineNumber;
        // True only when a <module> child exists and its isvariable attribute reads true. Because
        // && short-circuits, GetNode and GetAttributes run only once hasTag has succeeded.
        _isModuleNameVariable = XMLPropertyManager.getInstance.hasTag(commandNode, "module") && XMLPropertyManager.getInstance.GetAttributes(XMLPropertyManager.getInstance.GetNode(commandNode, "module")).HasAttribute("isvariable") && XMLPropertyManager.getInstance.GetAttributes(XMLPropertyManager.getInstance.GetNode(commandNode, "module")).GetBool("isvariable") == true;
        _searchModuleInActiveSubscene = XMLPropertyManager.getInstance.hasTag(commandNode, "module") && XMLPropertyManager.getInstance.GetAttributes(XMLPropertyManager.getInstance.GetNode(commandNode, "module")).HasAttribute("subscenemodule") && XMLPropertyManager.getInstance.GetAttributes(XMLPropertyManager.getInstance.GetNode(commandNode, "module")).GetBool("subscenemodule") == true;
        // The module name defaults to this GameObject's name and is replaced by the <module> text
        // only when subscene search is on.
        _moduleName = this.transform.name;
        if (_searchModuleInActiveSubscene == true)
        {
            _moduleName = XMLPropertyManager.getInstance.GetNode(commandNode, "module").GetValue("_text");
        }

        // OnReset runs before the timing fields are read. It clears IsFinished, disables the
        // component so Update stays idle and stops any pending DeferredExecution.
        OnReset();

        // A missing <duration> or <delay> tag gives 0, so the command runs without waiting.
        Duration = XMLPropertyManager.getInstance.hasTag(commandNode, "duration") ? XMLPropertyManager.getInstance.GetFloat(commandNode, "duration") : 0;
        Delay = XMLPropertyManager.getInstance.hasTag(commandNode, "delay") ? XMLPropertyManager.getInstance.GetFloat(commandNode, "delay") : 0;
        HasSound = XMLPropertyManager.getInstance.hasTag(commandNode, "sound");

        // DeferredExecution plays StartSound through GetComponent<AudioSource>, and this component
        // is what it finds.
        if (HasSound == true)
        {
            gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Creates a new Command with the same values as the passed command.
    /// </summary>
    public virtual void Init(Command command)
    {
        // Properties are not copied, so the copy starts with an empty dictionary.
        _PropertyDictionary = new Dictionary<string, object>();
        this.IsGlobal = command.IsGlobal;
        _name = command.CommandName;
        // The module name comes from the copy's own object, not from the source command.
        _moduleName = transform.name;
        ReferingScene = command.ReferingScene;
        this.HasSound = command.HasSound;

        OnReset();
        try
        {
            Duration = command.Duration;
            Delay = command.Delay;
            if (command.HasSound == true)
            {
                gameObject.AddComponent<AudioSource>();
            }
        }
        catch (Exception e)
        {
            MonoBehaviour.print(e.Message);
        }
    }

    public virtual void InitByRepository(ICommandRepository repo)
    {
        // The component stays disabled until Execute runs it. The repository's XML node then goes
        // through the XML overload.
        this.enabled = false;
        this.Init(repo.Node);
    }

    /// <summary>
    /// Execute the command. It is called every time a scene is calling a command.
    /// </summary>
    public void Execute()
    {
        // Unity's overloaded == lets a destroyed component return here early.
        if (this == null)
        {
            return;
        }

		if (ReferingScene.IsActive() == false) { return; }

        // Only the command's own activeSelf is checked. The coroutine is started by string name so
        // that OnReset's StopCoroutine("DeferredExecution") can cancel it.
        if (this.gameObject.activeSelf == true)
        {
            StartCoroutine("DeferredExecution");
        }
    }

    public void Leave()
    {
        OnLeave();
    }

    public virtual void OnReset()
    {
        IsFinished = false;
        enabled = false;
        // Stopping by the same string cancels an execution still waiting out its Delay, so a reset
        // command does not fire later.
        StopCoroutine("DeferredExecution");
    }

    public virtual void OnLeave()
    {
    }


    public virtual void Update()
    {
    }
    #endregion


    #region Protected

    protected abstract void OnExecute();
    

    /// <summary>
    /// marks the command as finished and publishes its end message
    /// </summary>
    protected virtual void FinishCommand()
    {
        // This passes the command's own name, so the name check in the overload always passes.
        FinishCommand(this._name);
    }

    protected virtual void FinishCommand(string command)
    {
        // A finish request carrying another command's name is ignored.
        if (command != this.CommandName)
        {
            return;
        }

        IsFinished = true;
        // Disabling stops Update calls until the next execution enables the component again.
        enabled = false;

        EventAggregator.Instance.Publish<CommandEndMessage>(new CommandEndMessage(_name, ReferingScene.Name));
    }

    protected MediaComponent[] GetMediaFiles()
    {
        // By default, the media components are those under this command's own object.
        MediaComponent[] mediaComponents = GetComponentsInChildren<MediaComponent>();

        if (_searchModuleInActiveSubscene == true)
        {
            string moduleName = _moduleName;
            if (_isModuleNameVariable == true)
            {
                // When the module name is marked as a variable, _moduleName is used as a variable
                // name and its value in VariableDatabase is the actual module name.
                moduleName = VariableDatabase.getInstance.GetValue<string>(_moduleName);
            }
            // Runs on every call in subscene mode, so the owner follows whichever subscene is
            // active at that moment.
            _ownerObject = ReferingScene.GetActiveScene().GetModule(moduleName);
        }
        if (_ownerObject != null)
        {
            mediaComponents = _ownerObject.GetComponentsInChildren<MediaComponent>();
        }

        return mediaComponents;

    }

    #endregion

    #region Private

    /// <summary>
    /// delays the execution by the given amount of seconds
    /// </summary>
    private IEnumerator DeferredExecution()
    {
        // A Delay of 0 or less skips the wait, so OnExecute runs in the same frame as Execute.
        if (Delay > 0.0f)
        {
            yield return new WaitForSeconds(Delay);
        }

        EventAggregator.Instance.Publish<CommandStartMessage>(new CommandStartMessage(_name, ReferingScene.Name));
        OnExecute();

        // The component is enabled after OnExecute, so Update runs each frame from then on until
        // FinishCommand disables it.
        enabled = true;


        // UnityEngine.Object converts to false when it is null or destroyed, so no sound is played
        // then.
        if (StartSound)
        {
            GetComponent<AudioSource>().PlayOneShot(StartSound);

        }

    }
    #endregion


    public virtual ICommandRepository CreateRepository()
    {
        return new CommandRepository();
    }

    //Property Handler
    public T GetProperty<T>(string parameterName)
    {
        // A missing key gives default(T). ChangeType converts stored values, for example the
        // seeded int 0 for "duration" becomes 0f for GetProperty<float>.
        T returnValue = default(T);
        if (_PropertyDictionary.ContainsKey(parameterName))
        {
            returnValue = (T)Convert.ChangeType(_PropertyDictionary[parameterName], typeof(T));
        }
        return returnValue;
    }

    public Dictionary<string, object> GetPropertyDictionary()
    {
        // Returns the live dictionary, so a caller's edits take effect without triggering
        // SetupCommand.
        return _PropertyDictionary;
    }

    public void SetProperty(string propertyName, object propertyValue)
    {
        // Adds or overwrites the entry, then lets subclasses react through SetupCommand.
        _PropertyDictionary[propertyName] = propertyValue;
        SetupCommand();
    }

    public virtual XmlNode GenerateXmlNode(XmlDocument document)
    {
        return _CmdXmlNode;
    }

    protected virtual void SetupCommand()
    {
        return;
    }

    //Method should be overwritten by derived classes
    public virtual float GetDuration()
    {
        // Returns 0 regardless of the Duration field, while GetDelay does return the Delay field.
        return 0;
    }

    public virtual float GetDelay()
    {
        return Delay;
    }

    public virtual void OnScreenSizeChanged()
    {
    }
}
