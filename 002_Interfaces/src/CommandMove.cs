using UnityEngine;

/// <summary>
/// Moves the object to an "end" local position with iTween over the command's Duration, optionally
/// jumping to a "start" position first.
/// </summary>
public class CommandMove : Command
{
    #region _Private data
    private iTween.EaseType _easeType;
    private Vector3 _posStart;
    private Vector3 _posEnd;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandMove"/> class.
    /// </summary>
    public CommandMove()
    {
    }

    #region ICommand implementation
    /// <summary>
    /// <see cref="ICommand.Init(XMLNode)"/>
    /// </summary>
    override public void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        XMLPropertyManager pm = XMLPropertyManager.getInstance;
        this.IsStartDefined = pm.hasTag(commandNode, "start");
        if (this.IsStartDefined == true)
        {
            this._posStart = pm.GetVector3(commandNode, "start");
        }
        // The "end" tag is read unconditionally, so a move without an end position is not
        // configurable here.
        this._posEnd = pm.GetVector3(commandNode, "end");

        if (pm.hasTag(commandNode, "easeType") == true)
        {
            this._easeType = pm.GetEaseType(commandNode, "easeType");
        }
        else
        {
            // With no easeType tag the motion runs at constant speed.
            this._easeType = iTween.EaseType.linear;
        }
    }

    /// <summary>
    /// <see cref="ICommand.Init(Command)"/>
    /// </summary>
    /// <param name="command"></param>
    override public void Init(Command command)
    {
        base.Init(command);
        // Assumes the source is a CommandMove; any other type makes theCommand null and the next
        // line throws.
        CommandMove theCommand = command as CommandMove;

        this._easeType = theCommand._easeType;
        this._posStart = theCommand._posStart;
        this._posEnd = theCommand._posEnd;
    }

    /// <summary>
    /// <see cref="Command.OnExecute"/>
    /// </summary>
    override protected void OnExecute()
    {
        if (this.IsStartDefined == true)
        {
            // Snapping to the start happens before the tween so iTween animates from start to end
            // instead of from wherever the object currently is.
            gameObject.transform.localPosition = this._posStart;
        }

        // The tween is named after the command so OnDisable can stop exactly this tween by name.
        iTween.MoveTo(gameObject, iTween.Hash(
            "name", CommandName,
            "position", _posEnd,
            "time", Duration,
            "easetype", _easeType,
            "oncomplete", "OnCommandEndMove",
            "oncompletetarget", gameObject,
            "oncompleteparams", CommandName
            ));
    }

    /// <summary>
    /// This method will be called from iTween once the Move is complete.
    /// This is necessary to set the Command to completed.
    /// </summary>
    private void OnCommandEndMove(string commandName)
    {
        // Completion is reported only from the iTween callback, so a tween that is stopped early
        // never finishes the command.
        FinishCommand(commandName);
    }

    #endregion

    #region Overrides of Command
    /// <summary>
    /// <see cref="MonoBehaviour.OnDisable"/>
    /// </summary>
    private void OnDisable()
    {
        // Stops the running tween so a disabled command does not keep moving the object.
        iTween.StopByName(CommandName);

        this.enabled = false;
    }

    #endregion
}
