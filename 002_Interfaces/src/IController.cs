/// <summary>
/// Drives the player: play, pause, stop and reload.
/// </summary>
public interface IController
{
}
