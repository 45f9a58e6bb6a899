/// <summary>
/// Class containing command to END CURRENT scene.
/// </summary>
public class CommandEndScene : Command
{

	#region Constructors

	/// <summary>
	///	CommandEndScene constructor.
	/// </summary>
	public CommandEndScene()
	{
	}

	#endregion Constructors


	/// <summary>
	/// Requests the end of the current scene.
	/// </summary>
	protected override void OnExecute()
	{
		// Flag the scene to go down.		
        ReferingScene.RequestEnd(true);
		// Finishes right after the request, without waiting for the scene to actually end.
		FinishCommand();
	}

}
