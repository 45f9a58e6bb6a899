using UnityEngine;

/// <summary>
/// Implementation of <see cref="ICommand"/>
/// </summary>
public class CommandRotate : Command
{
    #region _Private data
    private Vector3 _rotateEnd;
    private Vector3 _rotateStart;
    private iTween.EaseType _easeType;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandRotate"/> class.
    /// </summary>
    public CommandRotate()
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

        this.IsStartDefined = pm.hasTag(commandNode, "start");
        if (this.IsStartDefined == true)
        {
            this._rotateStart = pm.GetVector3(commandNode, "start");
        }

        this._rotateEnd = pm.GetVector3(commandNode, "end");

        if (pm.hasTag(commandNode, "easeType") == true)
        {
            this._easeType = pm.GetEaseType(commandNode, "easeType");
        }
        else
        {
            this._easeType = iTween.EaseType.linear;
        }
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    public override void Init(Command command)
    {
        base.Init(command);

        CommandRotate theCommand = command as CommandRotate;
        this._rotateEnd = theCommand._rotateEnd;
        this._rotateStart = theCommand._rotateStart;
        this._easeType = theCommand._easeType;
    }

    /// <summary>
    /// <see cref="Command.OnExecute"/>
    /// </summary>
    protected override void OnExecute()
    {
        if (this.IsStartDefined == true)
        {
            // Rotate adds the start angles to the current rotation rather than setting it, so
            // repeated runs start from different orientations.
            gameObject.transform.Rotate(_rotateStart);
        }
        
        // Named after the command so OnDisable can stop this tween.
        iTween.RotateTo(gameObject, iTween.Hash(
            "name", CommandName,
            "rotation", _rotateEnd,
            "time", Duration,
            "easetype", _easeType,
            "oncomplete", "OnCommandEndRotate",
            "oncompletetarget", gameObject,
            "oncompleteparams", CommandName
            ));
    }

    /// <summary>
    /// This method will be called from iTween once the Rotate is complete.
    /// This is necessary to set the Command to completed.
    /// </summary>
    private void OnCommandEndRotate(string commandName)
    {
        // Completion comes only from the iTween callback.
        FinishCommand(commandName);
    }
    #endregion

    #region Overrides of Command
    /// <summary>
    /// <see cref="MonoBehaviour.OnDisable"/>
    /// </summary>
    private void OnDisable()
    {
        // Stops this command's tween when the component is disabled.
        iTween.StopByName(CommandName);

        this.enabled = false;
    }
    #endregion
}
