using System.Collections;
using UnityEngine;

/// <summary>
/// This class closes the application via Commands
/// </summary>
/// <example>
/// Use
/// <code>
/// &lt;defCmd name="exit" type="Control" Module="Quit">
///     &lt;Action state="exit" failstate="stop">quit&lt;/Action>
///     &lt;Action state="no" failstate="stop">cancel&lt;/Action>
/// &lt;/defCmd>
///
/// &lt;Content name="Exit" type="Module2DConfirmationDialog" Trigger="Exit">
///     &lt;defCmd name="quit" type="QuitApplication" Module="Quit" ExecuteDelay="1000">
///     &lt;/defCmd>
///  &lt;/Content>
/// </code>
/// </example>
class CommandQuitApplication : Command
{
    #region Constructors

    public CommandQuitApplication()
    {
    }
    #endregion

    #region IConfigurableCommand methods

    public override void Init(IScene scene, string commandName, string moduleName)
    {
        base.Init(scene, commandName, moduleName);

        ReferingScene = scene;

        SetupCommand();
    }
    #endregion

    #region Overrided Methods of ICommand
    /// <summary>
    /// The quit is scheduled first and the command finishes at once, so command processing is not
    /// held up by the delay.
    /// </summary>
    protected override void OnExecute()
    {
        // delay the quit
        Coroutiner.Instance.StartNonMonoCoroutine(DelayedQuit());

        FinishCommand();

        enabled = false;
    }

    public IEnumerator DelayedQuit()
    {
        // Application.Quit is ignored in the editor.
        yield return new WaitForSeconds(2);

        Application.Quit();

        yield return null;
        
    }
    #endregion
}
