using UnityEngine;

/// <summary>
/// This Class represents a un-pause command.
/// </summary>
public class CommandPause : Command
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandPause"/> class.
    /// </summary>
    public CommandPause()
    {
    }
    #endregion

    #region Overrided Methods of ICommand
    /// <summary>
    /// Update->Waits for the F5 key and finishes the command.
    /// </summary>
    override public void Update()
    {
        // Only the F5 key ends the wait; FinishCommand also disables the component.
        if (Input.GetKeyDown(KeyCode.F5))
        {
            FinishCommand();
        }
    }

    /// <summary>
    /// When a Command is execute it executes the OnExecute() method. For a extra
    /// execute method part implement the OnExecute() method.
    /// </summary>
    /// <see cref="Command.OnExecute"/>
    override protected void OnExecute()
    {
    }
    #endregion
}
