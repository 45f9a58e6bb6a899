/// <summary>
/// Message carrying the scene that was left, settable after construction.
/// </summary>
public class OnSceneLeftMessage
{
    public OnSceneLeftMessage(IScene scene)
    {
        Scene = scene;
    }

    public IScene Scene { get; set; }
}
