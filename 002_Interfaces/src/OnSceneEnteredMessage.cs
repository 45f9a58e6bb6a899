/// <summary>
/// Message carrying the scene that was entered, settable after construction.
/// </summary>
public class OnSceneEnteredMessage
{
    public OnSceneEnteredMessage(IScene scene)
    {
        Scene = scene;
    }

    public IScene Scene { get; set; }
}
