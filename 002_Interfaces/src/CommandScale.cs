using UnityEngine;

/// <summary>
/// Scales relative to the module's start scale: factors from XML multiply that base, e.g. base
/// (2,2,2) with end x=0.5 gives (1,2,2).
/// </summary>
public class CommandScale : Command
{
    #region _Private data
    private iTween.EaseType m_EaseType;
    private Vector3 _endScale;
    private Vector3 _startScale;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandScale"/> class.
    /// </summary>
    public CommandScale()
    {
    }

    #region ICommand implementation
    /// <summary>
    /// <see cref="ICommand.Init(XMLNode)"/>
    /// </summary>
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        XMLPropertyManager pm = XMLPropertyManager.getInstance;

        // Requires a Module component on the same object; otherwise the cast result is null and
        // this line throws.
        Vector3 defaultScale = ((Module) GetComponent(typeof(Module))).GetStartScale();

        bool hasNonUniformlyDefinedScale = false;

        // Set the start attribute if it exists
        this.IsStartDefined = pm.hasTag(commandNode, "start");
        if (this.IsStartDefined == true)
        {
            // The start must not be set to "(0,0,0)", cause this will result in 
            // invisible modules

            this._startScale = defaultScale;
            // Axes not given in the start node keep the default scale.
            XMLNode startNode = pm.GetNode(commandNode, "start");

            // Get start x, y and z scales

            if (pm.hasTag(startNode, "x"))
            {
                hasNonUniformlyDefinedScale = true;
                _startScale.x = defaultScale.x * pm.GetFloat(startNode, "x");
            }
            if (pm.hasTag(startNode, "y"))
            {
                hasNonUniformlyDefinedScale = true;
                _startScale.y = defaultScale.y * pm.GetFloat(startNode, "y");
            }
            if (pm.hasTag(startNode, "z"))
            {
                hasNonUniformlyDefinedScale = true;
                _startScale.z = defaultScale.z * pm.GetFloat(startNode, "z");
            }
            if (!hasNonUniformlyDefinedScale)
            {
                // Without per-axis tags the start tag is read as one uniform factor, e.g. 0.5
                // halves every axis.
                this._startScale = defaultScale * pm.GetFloat(commandNode, "start");
            }
        }

        // get the final scale
		XMLNode endNode = pm.GetNode(commandNode, "end");
		this._endScale = defaultScale;
		// Reset because the start block may have set it, which would skip the uniform end
		// fallback.
		hasNonUniformlyDefinedScale = false;

		// Get end x, y and z scales

		if (pm.hasTag(endNode, "x"))
		{
			hasNonUniformlyDefinedScale = true;
			_endScale.x = defaultScale.x *	pm.GetFloat(endNode, "x");
		}
		if (pm.hasTag(endNode, "y"))
		{
			hasNonUniformlyDefinedScale = true;
			_endScale.y = defaultScale.y *	pm.GetFloat(endNode, "y");
		}
		if (pm.hasTag(endNode, "z"))
		{
			hasNonUniformlyDefinedScale = true;
			_endScale.z = defaultScale.z * pm.GetFloat(endNode, "z");
		}
		if (!hasNonUniformlyDefinedScale)
		{ 
			// Uniform end factor; 1 restores the module's start scale.
			this._endScale = defaultScale * pm.GetFloat(commandNode, "end");
		}

		// Get the ease type
        if (pm.hasTag(commandNode, "easeType") == true)
        {
            this.m_EaseType = pm.GetEaseType(commandNode, "easeType");
        }
        else
        {
            this.m_EaseType = iTween.EaseType.linear;
        }
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    public override void Init(Command command)
    {
        base.Init(command);

        CommandScale theCommand = command as CommandScale;
        this._startScale = theCommand._startScale;
        this._endScale = theCommand._endScale;
        this.m_EaseType = theCommand.m_EaseType;
    }

    /// <summary>
    /// <see cref="Command.OnExecute"/>
    /// </summary>
    protected override void OnExecute()
    {
        if (this.IsStartDefined == true)
        {
            // Absolute scale, not relative to the current one, so repeated runs restart from the
            // same size.
            gameObject.transform.localScale = this._startScale;
        }
        
        iTween.ScaleTo(gameObject, iTween.Hash(
            "name", CommandName,
            "scale", _endScale,
            "time", Duration,
            "easetype", m_EaseType,
            "oncomplete", "OnCommandEndScale",
            "oncompletetarget", gameObject,
            "oncompleteparams", CommandName
            ));
    }

    /// <summary>
    /// This method will be called from iTween once the Scale is complete.
    /// This is necessary to set the Command to completed.
    /// </summary>
    private void OnCommandEndScale(string commandName)
    {
        FinishCommand(commandName);
    }

    #endregion

    #region Overrides of Command
    /// <summary>
    /// <see cref="MonoBehaviour.OnDisable"/>
    /// </summary>
    private void OnDisable()
    {
        iTween.StopByName(CommandName);

        this.enabled = false;
    }
    #endregion
}
