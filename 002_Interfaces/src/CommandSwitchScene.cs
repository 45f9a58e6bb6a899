/*
 * Starts another scene through PlayerBase. The name is either the <scene> text itself or, with
 * isvariable="true", read from VariableDatabase at execution. Init(XMLNode) parses and checks the
 * tag, and Init(Command) copies the player reference, the name and the flag. FinishCommand is
 * called right after the scene coroutine starts, not after the scene has loaded.
 */
using System;


public class CommandSwitchScene : Command
{
    private PlayerBase _playerBase;

    public CommandSwitchScene()
    {

    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        _playerBase = UnityEngine.Object.FindObjectOfType<PlayerBase>();

        InitializeScene(commandNode);
    }

    private string _sceneName;
    private bool _isVariable;
    private void InitializeScene(XMLNode commandNode)
    {
        XMLNode sceneNode = commandNode.GetNode("scene>0");
        if(sceneNode == null)
        {
            string errorMessage = "SwtichScene command error: No <scene>-Tag found. Line: " + _CommandLineNumber;
            throw new CommandParsingException(errorMessage);
        }

        string isVariableString = sceneNode.GetValue("@isvariable");
        // A missing attribute leaves _isVariable false. Convert.ToBoolean accepts "true" or
        // "false" in any case, while something like "yes" throws and is turned into
        // CommandParsingException.
        if (!string.IsNullOrEmpty(isVariableString))
        {
            try
            {
                _isVariable = Convert.ToBoolean(isVariableString);
            }
            catch(Exception)
            {
                string errorMessage = "SwitchScene command error: Coudn't convert Attribute-Value from 'isvariable' to boolean. Value: " + isVariableString + " Line: " + _CommandLineNumber;
                throw new CommandParsingException(errorMessage);
            }

        }

        // This text is the scene name, or the variable name when _isVariable is true.
        _sceneName = sceneNode.GetValue("_text");
    }

    public override void Init(Command command)
    {
        base.Init(command);

        var copyCmd = command as CommandSwitchScene;
        _playerBase = copyCmd._playerBase;
        _sceneName = copyCmd._sceneName;
        _isVariable = copyCmd._isVariable;
    }

    protected override void OnExecute()
    {
        if (!_isVariable)
            this.StartScene();
        else
            this.StartSceneFromVariable();

        FinishCommand();
    }

    private void StartScene()
    {
        this.StartCoroutine(_playerBase.StartScene(_sceneName));
    }

    private void StartSceneFromVariable()
    {
        // The variable is read at execution, so whatever it holds at that moment is used.
        string scenename = VariableDatabase.getInstance.GetValue<string>(_sceneName);
        StartCoroutine(_playerBase.StartScene(scenename));
    }
}
