using UnityEngine;

/// <summary>
/// Implementation of <see cref="ICommand"/>
/// </summary>
public class CommandRefreshProgramTable : Command {
    private string _moduleName;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandRefreshProgramTable"/> class.
    /// </summary>
    public CommandRefreshProgramTable() {
    }

    #region ICommand implementation

    public override void Init(XMLNode commandNode) {
        base.Init(commandNode);

        XMLPropertyManager pm = XMLPropertyManager.getInstance;

        if (pm.hasTag(commandNode, "module") == true) {
            this._moduleName = pm.GetString(commandNode, "module");
        }
        else {
            throw new TagNotFoundException("Tag missing: <variable> Line: " + commandNode.LineNumber);
        }
    }

    public override void Init(Command command) {
        base.Init(command);

        CommandRefreshProgramTable theCommand = command as CommandRefreshProgramTable;
        this._moduleName = theCommand._moduleName;
    }

    protected override void OnExecute() {
        Module2DProgramTable module = gameObject.GetComponent<Module2DProgramTable>();
		// GetCurrentProgram runs on the main thread, like the table's own rebuilds.
		// FinishCommand is never called here.
		module.GetCurrentProgram();
    }
    #endregion
}
