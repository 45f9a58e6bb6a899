/// <summary>
/// Adds no members of its own; the type alone identifies the message.
/// </summary>
public class EndReloadScenesMessage : SceneMessage
{
}
