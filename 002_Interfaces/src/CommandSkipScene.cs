/*
 * Asks the scene's PlayerBase to skip and finishes at once; the PlayerBase is found when the
 * command is initialized from XML and shared with copies made through Init(Command).
 */
using System;

public class CommandSkipScene : Command
{
    private PlayerBase _playerBase;

    public CommandSkipScene()
    {

    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        _playerBase = UnityEngine.Object.FindObjectOfType<PlayerBase>(); 
    }

    public override void Init(Command command)
    {
        base.Init(command);

        _playerBase = (command as CommandSkipScene)._playerBase;
    }

    protected override void OnExecute()
    {
        _playerBase.Skip();
        FinishCommand();
    }
}
