/// <summary>
/// Marks a state of the player or of a scene group.
/// </summary>
public interface IState
{
}
